/*
 * Represents a size in bytes as a single long, with kilobyte, megabyte and gigabyte views derived
 * from it by repeated multiplication or division by 1024. Factory methods build a value through
 * the matching setter. Arithmetic operators work on a copy of the left operand and return it.
 * Equality, ordering, hashing and text all rest on Bytes alone.
 */
using System;
using System.Diagnostics;

namespace Peldevio.Infrastructure.IO
{
    [DebuggerDisplay("(B: {Bytes}, KB: {Kilobytes}, MB: {Megabytes}, GB: {Gigabytes})")]
    public struct ByteMeasure
    {
        /// <summary>
        /// Zero is built once, while Infinite builds a fresh value of long.MaxValue bytes on each
        /// read.
        /// </summary>
        public static readonly ByteMeasure Zero = FromBytes(0);
        public static ByteMeasure Infinite { get { return ByteMeasure.FromBytes(long.MaxValue); } }

        public static ByteMeasure FromBytes(long bytes)
        {
            return new ByteMeasure { Bytes = bytes };
        }

        public static ByteMeasure FromKilobytes(long kilobytes)
        {
            return new ByteMeasure { Kilobytes = kilobytes };
        }

        public static ByteMeasure FromMegabytes(long megabytes)
        {
            return new ByteMeasure { Megabytes = megabytes };
        }

        /// <summary>
        /// The setters chain down to Bytes, so FromGigabytes(1) sets Megabytes to 1024, Kilobytes
        /// to 1048576 and Bytes to 1073741824.
        /// </summary>
        public static ByteMeasure FromGigabytes(long gigabytes)
        {
            return new ByteMeasure { Gigabytes = gigabytes };
        }

        public long Bytes { get; private set; }
        /// <summary>
        /// The getters truncate through integer division, so 1536 bytes reads as 1 kilobyte and 0
        /// megabytes.
        /// </summary>
        public long Kilobytes { get { return Bytes / 1024; } set { Bytes = value * 1024; } }
        public long Megabytes { get { return Kilobytes / 1024; } set { Kilobytes = value * 1024; } }
        public long Gigabytes { get { return Megabytes / 1024; } set { Megabytes = value * 1024; } }

        /// <summary>
        /// The struct arrives by value, so changing left alters only the local copy; the caller's
        /// operand stays the same and the result is the returned copy.
        /// </summary>
        public static ByteMeasure operator +(ByteMeasure left, long bytes)
        {
            left.Bytes += bytes;
            return left;
        }

        public static ByteMeasure operator -(ByteMeasure left, long bytes)
        {
            left.Bytes -= bytes;
            return left;
        }

        public static ByteMeasure operator *(ByteMeasure left, long bytes)
        {
            left.Bytes *= bytes;
            return left;
        }

        public static ByteMeasure operator /(ByteMeasure left, long bytes)
        {
            if (bytes == 0)
                throw new DivideByZeroException();
            left.Bytes /= bytes;
            return left;
        }

        public static ByteMeasure operator +(ByteMeasure left, ByteMeasure right)
        {
            left.Bytes += right.Bytes;
            return left;
        }

        public static ByteMeasure operator -(ByteMeasure left, ByteMeasure right)
        {
            left.Bytes -= right.Bytes;
            return left;
        }

        public static ByteMeasure operator *(ByteMeasure left, ByteMeasure right)
        {
            left.Bytes *= right.Bytes;
            return left;
        }

        public static ByteMeasure operator /(ByteMeasure left, ByteMeasure right)
        {
            if (right.Bytes == 0)
                throw new DivideByZeroException();
            left.Bytes /= right.Bytes;
            return left;
        }

        public static bool operator >(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes > right.Bytes;
        }

        public static bool operator >=(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes >= right.Bytes;
        }

        public static bool operator <(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes < right.Bytes;
        }

        public static bool operator <=(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes <= right.Bytes;
        }

        public static bool operator ==(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes == right.Bytes;
        }

        public static bool operator !=(ByteMeasure left, ByteMeasure right)
        {
            return left.Bytes != right.Bytes;
        }

        public bool Equals(ByteMeasure other)
        {
            return other.Bytes == Bytes;
        }

        /// <summary>
        /// Picks the largest unit whose truncated value is above zero: 1536 bytes gives "1 kb" and
        /// 512 gives "512 bytes". A negative count such as -2048 fails every test and prints as
        /// "-2048 bytes".
        /// </summary>
        public override string ToString()
        {
            if (Gigabytes > 0)
                return Gigabytes + " gb";
            if (Megabytes > 0)
                return Megabytes + " mb";
            if (Kilobytes > 0)
                return Kilobytes + " kb";
            return Bytes + " bytes";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only a boxed ByteMeasure can be equal; any other type returns false, even one
            // holding the same number.
            if (obj.GetType() != typeof(ByteMeasure)) return false;
            return Equals((ByteMeasure)obj);
        }

        public override int GetHashCode()
        {
            return Bytes.GetHashCode();
        }
    }
}
