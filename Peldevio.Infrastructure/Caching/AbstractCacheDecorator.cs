/*
 * Forwards every cache operation to a wrapped cache so that subclasses can override only the
 * members they want to change. The wrapper has no state of its own beyond the inner cache
 * reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// All members are virtual and delegate directly. Disposing the decorator does not dispose the
    /// inner cache unless a subclass does so in its Dispose(bool).
    /// </summary>
    public abstract class AbstractCacheDecorator<TKey, TValue> : AbstractDisposable, ICache<TKey, TValue>
    {
        protected AbstractCacheDecorator(ICache<TKey, TValue> innerCache)
        {
            // The inner cache is stored without a null check, so a null argument only fails when
            // the first member is called.
            _innerCache = innerCache;
        }
        
        private readonly ICache<TKey, TValue> _innerCache;
        protected ICache<TKey, TValue> InnerCache { get { return _innerCache; } }

        public virtual IEnumerator<ICacheReference<TKey, TValue>> GetEnumerator() { return _innerCache.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

        public virtual long Count { get { return _innerCache.Count; } }

        public virtual CacheStatistics Statistics { get { return _innerCache.Statistics; } }

        public virtual ICachePolicy Policy { get { return _innerCache.Policy; } }

        public virtual bool Contains(TKey key) { return _innerCache.Contains(key); }

        public virtual void Add(TKey key, TValue value) { _innerCache.Add(key, value); }
        public virtual void Add(TKey key, Func<TValue> valueFactory) { _innerCache.Add(key, valueFactory); }

        public virtual TValue GetIfPresent(TKey key) { return _innerCache.GetIfPresent(key); }
        public virtual TValue Get(TKey key) { return _innerCache.Get(key); }
        public virtual IEnumerable<TValue> GetAllPresent(params TKey[] keys) { return _innerCache.GetAllPresent(keys); }

        public virtual void Invalidate(TKey key) { _innerCache.Invalidate(key); }
        public virtual void Invalidate(params TKey[] keys) { _innerCache.Invalidate(keys); }
        public virtual void InvalidateAll() { _innerCache.InvalidateAll(); }
        public virtual void InvalidateByPolicy() { _innerCache.InvalidateByPolicy(); }
        
        /// <summary>
        /// Prune is exposed publicly here, whereas AbstractCache implements it only explicitly.
        /// </summary>
        public virtual void Prune() { _innerCache.Prune(); }
    }
}
