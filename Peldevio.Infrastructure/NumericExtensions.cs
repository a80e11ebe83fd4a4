/*
 * Turns integer counts into TimeSpan values through the TimeSpan.From methods, so 30.Seconds() or
 * 250.Milliseconds() reads as a duration. SocketConnection uses Milliseconds to convert socket
 * timeouts. Values outside TimeSpan's range make those methods throw OverflowException.
 */
namespace Peldevio.Infrastructure
{
    using System;

    /// <summary>
    /// Provides extension methods for <see cref="System.Int32"/> and <see cref="System.Int64"/>.
    /// </summary>
    public static class NumericExtensions
    {
        /// <summary>
        /// Exact conversion: one tick is 100 nanoseconds, so 10000 ticks make one millisecond.
        /// </summary>
        public static TimeSpan Ticks(this Int64 ticks)
        {
            return TimeSpan.FromTicks(ticks);
        }

        public static TimeSpan Milliseconds(this Int32 milliseconds)
        {
            return TimeSpan.FromMilliseconds(milliseconds);
        }

        public static TimeSpan Seconds(this Int32 seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static TimeSpan Minutes(this Int32 minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static TimeSpan Hours(this Int32 hours)
        {
            return TimeSpan.FromHours(hours);
        }

        public static TimeSpan Days(this Int32 days)
        {
            return TimeSpan.FromDays(days);
        }

        /// <summary>
        /// The Int64 overloads pass through a double, so counts beyond 2^53 can lose precision
        /// before TimeSpan checks its range.
        /// </summary>
        public static TimeSpan Milliseconds(this Int64 milliseconds)
        {
            return TimeSpan.FromMilliseconds(milliseconds);
        }

        public static TimeSpan Seconds(this Int64 seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static TimeSpan Minutes(this Int64 minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static TimeSpan Hours(this Int64 hours)
        {
            return TimeSpan.FromHours(hours);
        }

        public static TimeSpan Days(this Int64 days)
        {
            return TimeSpan.FromDays(days);
        }
    }
}
