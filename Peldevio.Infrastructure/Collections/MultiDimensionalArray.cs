/*
 * Stores an N-dimensional grid in one flat array in row-major order, with the last index varying
 * fastest. The constructor computes a stride per dimension, and indices are turned into an offset
 * by summing index times stride. For example, dimensions (2,3,4) give strides (12,4,1) and 24
 * elements, and [1,2,3] maps to 12+8+3 = 23.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Collections
{
    public class MultiDimensionalArray<TData> : IEnumerable<TData>
    {
        private readonly int[] _dimensions;
        private readonly int[] _factors;

        protected TData[] Data;

        public MultiDimensionalArray(params int[] dimensions)
        {
            _dimensions = new int[dimensions.Length];
            _factors = new int[dimensions.Length];

            Int32 total = 1;
            // Walks from the last dimension backwards, so each stride is the product of all later
            // dimension sizes; with no dimensions the total stays 1.
            for (Int32 i = dimensions.Length-1; i >= 0; i--)
            {
                _dimensions[i] = dimensions[i];
                _factors[i] = total;
                total *= _dimensions[i];
            }
            Data = new TData[total];
        }

        private Int32 GetOffset(Int32[] indices)
        {
            Int32 offset = 0;
            for (Int32 i = 0; i < _dimensions.Length; i++)
            {
                // Each index is checked against its own dimension; indices beyond the dimension
                // count are ignored, and too few indices throw when `indices[i]` is read.
                if (indices[i] >= _dimensions[i] || indices[i] < 0)
                    throw new IndexOutOfRangeException();
                offset += _factors[i] * indices[i];
            }
            return offset;
        }

        public TData this[params Int32[] indices]
        {
            get { return Data[GetOffset(indices)]; }
            set { Data[GetOffset(indices)] = value; }
        }

        /// <summary>
        /// A single `int` argument binds to this indexer, not the `params` one, so it addresses the
        /// flat array directly and only the array bounds apply.
        /// </summary>
        public TData this[Int32 flatIndex]
        {
            get { return Data[flatIndex]; }
            set { Data[flatIndex] = value; }
        }

        public Int64 Length
        {
            get { return Data.Length; }
        }

        #region IEnumerable<TData> Members

        public virtual IEnumerator<TData> GetEnumerator()
        {
            for (int i = 0; i < Length; i++)
                yield return Data[i];
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
