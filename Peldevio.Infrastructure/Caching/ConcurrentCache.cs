/*
 * Stores cache entries in a concurrent dictionary and counts hits, misses and evictions with an
 * atomic loader that InvalidateAll replaces. Each public operation first checks that the cache is
 * not disposed. Add, Invalidate and InvalidateAll notify the policy so it can track entry ages.
 * InvalidateByPolicy asks the policy about each key and removes the expired ones through
 * Invalidate. Both Add and Invalidate throw rather than silently ignoring a duplicate or missing
 * key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Caching
{
    public class ConcurrentCache<TKey, TValue> : AbstractCache<TKey, TValue>
    {
        public ConcurrentCache(IEqualityComparer<TKey> keyComparer = null)
            : this(CachePolicies.Null, keyComparer)
        { }

        public ConcurrentCache(ICachePolicy policy, IEqualityComparer<TKey> keyComparer = null)
        {
            _policy = policy;
            if (keyComparer != null) _items = new ConcurrentDictionary<TKey, TValue>(keyComparer);
            else _items = new ConcurrentDictionary<TKey, TValue>();
        }

        protected readonly ConcurrentDictionary<TKey, TValue> _items;
        protected readonly ICachePolicy _policy;

        /// <summary>
        /// Replaced with a fresh instance by InvalidateAll, so statistics read afterwards start
        /// from zero. Counts recorded by other threads during the swap may go to the old instance.
        /// </summary>
        protected IStatisticsLoader _statistics = new AtomicStatisticsLoader();
        protected sealed override ICacheStatisticsProvider StatisticsProvider { get { return _statistics; } }

        public sealed override long Count { get { return _items.Count; } }
        public override ICachePolicy Policy { get { return _policy; } }

        /// <summary>
        /// Only clears entries. The policy is not notified, so its recorded timestamps remain.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            if (managed) _items.Clear();
        }

        public sealed override IEnumerator<ICacheReference<TKey, TValue>> GetEnumerator()
        {
            // Need to return deferred because EnsureNotDisposed() would not be deferred.
            this.EnsureNotDisposed();

            // Always enumerate a snapshot.
            foreach (var kvp in _items.ToArray()) yield return new CacheReference(this, kvp);
        }

        public override bool Contains(TKey key) { return _items.ContainsKey(key); }

        public sealed override void Add(TKey key, TValue value)
        {
            this.EnsureNotDisposed();

            // On a duplicate key the existing value is kept and the policy is not told; only a
            // successful add records a timestamp.
            if (!_items.TryAdd(key, value)) throw new AlreadyExistsException("The specified key is already mapped in the cache: " + key);
            _policy.OnRefreshed(key, value);
        }

        public sealed override TValue GetIfPresent(TKey key)
        {
            this.EnsureNotDisposed();

            TValue value = default(TValue);
            // If the key is removed between the two calls, TryGetValue fails, value stays default,
            // and the lookup counts as a miss.
            bool cached = _items.ContainsKey(key) && _items.TryGetValue(key, out value);

            if (cached)
            {
                _statistics.RecordHits(1);
                return value;
            }
            else
            {
                _statistics.RecordMisses(1);
                return default(TValue);
            }
        }

        public sealed override void Invalidate(TKey key)
        {
            this.EnsureNotDisposed();

            TValue value;
            // A missing key throws before the eviction count or the policy is touched.
            if (!_items.TryRemove(key, out value)) throw new UnmappedKeyException("The specified key is unmapped in the cache: " + key);
            _statistics.RecordEvictions(1);
            _policy.OnInvalidated(key, value);
        }

        public sealed override void InvalidateAll()
        {
            this.EnsureNotDisposed();

            // Evictions are not recorded for entries cleared here; the counters are reset instead.
            _statistics = new AtomicStatisticsLoader();
            _items.Clear();
            _policy.OnInvalidatedAll();
        }

        public override void InvalidateByPolicy()
        {
            this.EnsureNotDisposed();

            // The dictionary's Keys property returns a copy, so removing entries inside the loop
            // does not affect the enumeration.
            foreach (var key in _items.Keys)
            {
                var keyCopy = key;
                // The provider reads the current value lazily and returns default if the key is
                // already gone. The copied key keeps the closure bound to this iteration's key.
                if (_policy.IsExpired(key, () => { TValue value; _items.TryGetValue(keyCopy, out value); return value; }))
                    this.Invalidate(key);
            }
        }

        /// <summary>
        /// Unlike the base Get, a stored null is returned as a hit, and a missing key is counted as
        /// a miss before throwing.
        /// </summary>
        public override TValue Get(TKey key)
        {
            this.EnsureNotDisposed();

            TValue value;
            bool cached = _items.TryGetValue(key, out value);

            if (cached)
            {
                _statistics.RecordHits(1);
                return value;
            }
            else
            {
                _statistics.RecordMisses(1);
                throw new UnmappedKeyException("The specified key is unmapped in the cache: " + key);
            }
        }

        #region CacheReference

        /// <summary>
        /// Captures the key and value as they were when the snapshot was taken, so Value can differ
        /// from what the cache now holds. Invalidate goes through the parent and throws if the key
        /// has since been removed.
        /// </summary>
        private sealed class CacheReference : ICacheReference<TKey, TValue>
        {
            public CacheReference(ICache<TKey, TValue> parent, KeyValuePair<TKey, TValue> kvp)
            {
                _parent = parent;
                _kvp = kvp;
            }

            private readonly ICache<TKey, TValue> _parent;
            private readonly KeyValuePair<TKey, TValue> _kvp;

            public TKey Key { get { return _kvp.Key; } }
            public TValue Value { get { return _kvp.Value; } }
            public void Invalidate() { _parent.Invalidate(_kvp.Key); }
        }

        #endregion
    }
}
