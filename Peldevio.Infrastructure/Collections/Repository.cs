/*
 * Tracks disposable objects in a set and forgets each one when it raises `Disposed`. All changes
 * to the set happen under a lock on the set itself. Enumeration works on a snapshot taken under
 * that lock. `Track` and `Forget` return the repository so calls can be chained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Collections
{
    public sealed class Repository<T> : IRepository<T>
        where T : class, INotifyDisposed
    {
        private readonly HashSet<T> _elements = new HashSet<T>();

        public Int32 Count
        {
            get { return _elements.Count; }
        }

        private void OnObjectDisposed(Object sender, EventArgs e)
        {
            var removedObject = (T)sender;

            // The cast above succeeds for a null sender, so this check is what skips the removal.
            if (sender != null)
                lock (_elements)
                {
                    _elements.Remove(removedObject);
                }
        }

        public IRepository<T> Track(T element)
        {
            lock (_elements)
            {
                // Subscribes only when the element is newly added, so tracking it twice attaches
                // one handler.
                if (_elements.Add(element))
                    element.Disposed += OnObjectDisposed;
            }

            return this;
        }

        public IRepository<T> Forget(T element)
        {
            lock (_elements)
            {
                if (_elements.Remove(element))
                    element.Disposed -= OnObjectDisposed;
            }

            return this;
        }

        public void Clear()
        {
            lock (_elements)
            {
                foreach (var element in _elements)
                    element.Disposed -= OnObjectDisposed;

                _elements.Clear();
            }
        }

        /// <summary>
        /// Each element is unsubscribed before disposal, so a `Disposed` callback cannot remove
        /// from the set while this loop enumerates it.
        /// </summary>
        public void DisposeAndClear()
        {
            lock (_elements)
            {
                foreach (var element in _elements)
                {
                    element.Disposed -= OnObjectDisposed;
                    element.SafeDispose();
                }

                _elements.Clear();
            }
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Callers iterate without holding the lock; changes made after the snapshot are not seen.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            List<T> snapshot;

            lock (_elements)
            {
                snapshot = _elements.ToList();
            }

            return snapshot.GetEnumerator();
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
