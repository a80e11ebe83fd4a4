/*
 * Holds child objects and keeps each child's `Parent` pointing to the owning parent while it is in
 * the collection. Storage is an `ObservableCollection`, whose change handler sets `Parent` on
 * added items and clears it on removed ones. Null items are rejected by `Add`, `Contains` and
 * `Remove`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Peldevio.Infrastructure.Collections
{
    public sealed class ParentBoundCollection<TChild, TParent> : ICollection<TChild>
        where TChild : class, IChild<TParent>
        where TParent : class, IParent<TChild>
    {
        public ParentBoundCollection(TParent parent)
        {
            Parent = parent;
            _nodes.CollectionChanged += OnCollectionChanged;
        }

        /// <summary>
        /// Setting this later does not touch children already held; only children added afterwards
        /// get the new parent.
        /// </summary>
        public TParent Parent { get; set; }

        /// <summary>
        /// Only Add and Remove notifications are handled; `Clear`'s Reset notification is covered
        /// by `Clear` itself.
        /// </summary>
        private void OnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Update the parents when adding.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var newItem in e.NewItems.Cast<IChild<TParent>>())
                {
                    if (newItem != null)
                        newItem.Parent = Parent;
                }
            }

            // Clear the parents when removing.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var oldItem in e.OldItems.Cast<IChild<TParent>>())
                {
                    if (oldItem != null)
                        oldItem.Parent = null;
                }
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this instance already exists when
        /// the constructor subscribes to it.
        /// </summary>
        private readonly ObservableCollection<TChild> _nodes = new ObservableCollection<TChild>();

        #region ICollection<TChild> Members

        public IEnumerator<TChild> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TChild item)
        {
            if (item == null) throw new ArgumentNullException("item");

            _nodes.Add(item);
        }

        public void Clear()
        {
            // Reset carries no old items, so the parents are cleared here.
            foreach (var node in _nodes) node.Parent = null;
            _nodes.Clear();
        }

        public Boolean Contains(TChild item)
        {
            if (item == null) throw new ArgumentNullException("item");

            return _nodes.Contains(item);
        }

        public void CopyTo(TChild[] array, Int32 arrayIndex)
        {
            if (array == null) throw new ArgumentNullException("array");

            _nodes.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// An item that is not held returns false, raises no notification and keeps its `Parent`.
        /// </summary>
        public Boolean Remove(TChild item)
        {
            if (item == null) throw new ArgumentNullException("item");

            return _nodes.Remove(item);
        }

        public Int32 Count
        {
            get { return _nodes.Count; }
        }

        public Boolean IsReadOnly
        {
            get { return false; }
        }

        #endregion
    }
}
