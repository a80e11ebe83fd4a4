/*
 * Presents a collection of base type `TInner` as a collection of derived type `TSelf`. Adds,
 * lookups and removals pass items straight to the inner collection, since each `TSelf` is a
 * `TInner`. Enumeration casts each element back to `TSelf`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Peldevio.Infrastructure.Collections
{
    public sealed class DelegatingCollection<TSelf, TInner> : ICollection<TSelf>
        where TSelf : TInner
    {
        private readonly ICollection<TInner> _innerCollection;

        public DelegatingCollection(ICollection<TInner> innerCollection)
        {
            _innerCollection = innerCollection;
        }

        public IEnumerator<TSelf> GetEnumerator()
        {
            // The cast happens lazily: an inner element that is not a `TSelf` throws
            // `InvalidCastException` only when enumeration reaches it.
            return _innerCollection.Cast<TSelf>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TSelf item)
        {
            _innerCollection.Add(item);
        }

        public void Clear()
        {
            _innerCollection.Clear();
        }

        public bool Contains(TSelf item)
        {
            return _innerCollection.Contains(item);
        }

        public void CopyTo(TSelf[] array, int arrayIndex)
        {
            // Copies through enumeration with no size check beforehand; if the array is too short,
            // the slots already written stay written when the index runs past the end.
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public bool Remove(TSelf item)
        {
            return _innerCollection.Remove(item);
        }

        public int Count
        {
            get { return _innerCollection.Count; }
        }

        public bool IsReadOnly
        {
            get { return _innerCollection.IsReadOnly; }
        }
    }
}
