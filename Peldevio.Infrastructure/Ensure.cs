/*
 * Argument checks that throw `ArgumentException` or `ArgumentOutOfRangeException` when a condition
 * fails. Every method is marked `Conditional("DEBUG")`, so calls to it, and the evaluation of
 * their arguments, are left out of builds that do not define `DEBUG`.
 */
using System;
using System.Diagnostics;

namespace Peldevio.Infrastructure
{
    public static class Ensure
    {
        #region Does the object exist?

        [Conditional("DEBUG")]
        public static void NotNull(Object @object)
        {
            if (@object == null)
                throw new ArgumentException("The object should not be null.");
        }

        /// <summary>
        /// Throws when the object is not null.
        /// </summary>
        [Conditional("DEBUG")]
        public static void IsNull(Object @object)
        {
            if (@object != null)
                throw new ArgumentException("The object should be null.");
        }

        #endregion

        #region Does the string contains a value?

        [Conditional("DEBUG")]
        public static void NotNullOrEmpty(String @string)
        {
            if (String.IsNullOrEmpty(@string))
                throw new ArgumentException("The string should not be null or empty.");
        }

        [Conditional("DEBUG")]
        public static void NotNullOrWhiteSpace(String @string)
        {
            // Whitespace-only strings such as "  " fail here but pass `NotNullOrEmpty`.
            if (String.IsNullOrWhiteSpace(@string))
                throw new ArgumentException("The string should not be null, white space or empty.");
        }

        #endregion

        #region Is the number within / outside zero?

        /// <summary>
        /// "Inclusive" accepts zero and "Exclusive" rejects it: `PositiveInclusive(0)` passes,
        /// while `PositiveExclusive(0)` throws.
        /// </summary>
        [Conditional("DEBUG")]
        public static void PositiveInclusive(Int64 value)
        {
            // The exception is created without a parameter name or message.
            if (value < 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void PositiveExclusive(Int64 value)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void NegativeInclusive(Int64 value)
        {
            if (value > 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void NegativeExclusive(Int64 value)
        {
            if (value >= 0)
                throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Every comparison with NaN is false, so NaN passes all the `Double` checks, including the
        /// range checks below.
        /// </summary>
        [Conditional("DEBUG")]
        public static void PositiveInclusive(Double value)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void PositiveExclusive(Double value)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void NegativeInclusive(Double value)
        {
            if (value > 0)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void NegativeExclusive(Double value)
        {
            if (value >= 0)
                throw new ArgumentOutOfRangeException();
        }

        #endregion

        #region Generic check

        /// <summary>
        /// Checks min &lt;= value &lt;= max: `(0, 5, 5)` passes here but throws in
        /// `WithinRangeExclusive`; if min is greater than max, every value fails.
        /// </summary>
        [Conditional("DEBUG")]
        public static void WithinRangeInclusive(Int64 min, Int64 value, Int64 max)
        {
            if (value < min || value > max)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void WithinRangeExclusive(Int64 min, Int64 value, Int64 max)
        {
            if (value <= min || value >= max)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void WithinRangeInclusive(Double min, Double value, Double max)
        {
            if (value < min || value > max)
                throw new ArgumentOutOfRangeException();
        }

        [Conditional("DEBUG")]
        public static void WithinRangeExclusive(Double min, Double value, Double max)
        {
            if (value <= min || value >= max)
                throw new ArgumentOutOfRangeException();
        }

        #endregion

        #region Custom checks

        [Conditional("DEBUG")]
        public static void That(Boolean condition)
        {
            if (!condition)
                throw new ArgumentException();
        }

        /// <summary>
        /// The message is passed unchanged to the `ArgumentException`.
        /// </summary>
        [Conditional("DEBUG")]
        public static void That(Boolean condition, String message)
        {
            if (!condition)
                throw new ArgumentException(message);
        }

        #endregion
    }
}
