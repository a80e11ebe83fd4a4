/*
 * Shrinks a byte `ArraySegment` from either end without copying, or copies its bytes into a new
 * array. For example, offset 4 with count 10, reduced from the start by 3, becomes offset 7 with
 * count 7, over the same array.
 */
using System;

namespace Peldevio.Infrastructure.IO
{
    /// <summary>
    /// Extension methods for ArraySegments.
    /// </summary>
    public static class ArraySegmentExtensions
    {
        public static ArraySegment<byte> ReduceFromStart(this ArraySegment<byte> segment, Int32 reduction)
        {
            // A reduction larger than `Count` gives a negative count, which the `ArraySegment`
            // constructor rejects by throwing.
            return new ArraySegment<byte>(segment.Array, segment.Offset + reduction, segment.Count - reduction);
        }

        public static ArraySegment<byte> ReduceFromEnd(this ArraySegment<byte> segment, Int32 reduction)
        {
            return new ArraySegment<byte>(segment.Array, segment.Offset, segment.Count - reduction);
        }

        public static ArraySegment<byte> Duplicate(this ArraySegment<byte> segment)
        {
            var copy = new byte[segment.Count];
            Buffer.BlockCopy(segment.Array, segment.Offset, copy, 0, copy.Length);

            // The copy is a separate array whose segment starts at offset 0.
            return new ArraySegment<byte>(copy);
        }
    }
}
