/*
 * Keeps elements in insertion order and also indexes them by group key. It subscribes to each
 * element's `GroupChanged` event so the index moves an element when its group changes. A group
 * whose list becomes empty is dropped from the index. `Remove` and `Clear` unsubscribe, so
 * elements no longer in the collection stop calling back into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldevio.Infrastructure.Utilities;

namespace Peldevio.Infrastructure.Collections
{
    public sealed class GroupingCollection<TElement, TGroupKey> : ICollection<TElement>
        where TElement : IGroupable<TGroupKey>
    {
        /// <summary>
        /// `Add` does not check for duplicates: an element added twice appears twice here and in
        /// its group, and is subscribed twice.
        /// </summary>
        private readonly List<TElement> _items = new List<TElement>();
        private readonly Dictionary<TGroupKey, List<TElement>> _groups =
            new Dictionary<TGroupKey, List<TElement>>();

        /// <summary>
        /// The sender is the element itself, and the event's old and new keys say which group lists
        /// to move it between; if the old group is not indexed, the element is only added to the
        /// new one.
        /// </summary>
        private void OnGroupChanged(object sender, DeltaEventArgs<TGroupKey> e)
        {
            // Remove the element from the old group.
            if (_groups.ContainsKey(e.OldValue))
            {
                _groups[e.OldValue].Remove((TElement)sender);

                // Dropping empty groups keeps keys from piling up as elements change groups.
                if (_groups[e.OldValue].Count == 0)
                    _groups.Remove(e.OldValue);
            }

            // Add the element to the new group.
            if (_groups.ContainsKey(e.NewValue))
            {
                _groups[e.NewValue].Add((TElement)sender);
            }
            else
            {
                _groups.Add(e.NewValue, new List<TElement>());
                _groups[e.NewValue].Add((TElement)sender);
            }
        }

        #region Direct accessors

        /// <summary>
        /// Returns the internal list itself, not a copy, so it reflects later changes; an unknown
        /// key yields an empty sequence.
        /// </summary>
        public IEnumerable<TElement> EnumerateByGroupId(TGroupKey groupId)
        {
            return _groups.ContainsKey(groupId) ? _groups[groupId] : Enumerable.Empty<TElement>();
        }

        #endregion Direct accessors

        #region IEnumerable<TElement> Members

        public IEnumerator<TElement> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion IEnumerable<TElement> Members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        #region ICollection<TElement> Members

        public void Add(TElement item)
        {
            // `Dictionary` keys cannot be null, so an element whose `Group` is null throws from
            // the lookup below, after the handler is already attached.
            item.GroupChanged += OnGroupChanged;

            if (_groups.ContainsKey(item.Group))
            {
                _groups[item.Group].Add(item);
            }
            else
            {
                _groups.Add(item.Group, new List<TElement>());
                _groups[item.Group].Add(item);
            }

            _items.Add(item);
        }

        public void Clear()
        {
            // Unsubscribing first means a group change on a cleared element no longer touches the
            // index.
            foreach (var item in _items) item.GroupChanged -= OnGroupChanged;
            _groups.Clear();
            _items.Clear();
        }

        public bool Contains(TElement item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(TElement[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public bool Remove(TElement item)
        {
            // The lookup uses the element's current `Group`, which matches its index entry because
            // `OnGroupChanged` keeps the two in step.
            item.GroupChanged -= OnGroupChanged;

            if (_groups.ContainsKey(item.Group))
            {
                _groups[item.Group].Remove(item);

                if (_groups[item.Group].Count == 0)
                    _groups.Remove(item.Group);
            }

            return _items.Remove(item);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion ICollection<TElement> Members
    }
}
