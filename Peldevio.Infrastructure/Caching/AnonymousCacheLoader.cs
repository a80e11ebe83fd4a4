/*
 * Adapts a delegate into a cache loader, so the base class's exception wrapping and batch loading
 * apply to a plain function.
 */
using System;

namespace Peldevio.Infrastructure.Caching
{
    public sealed class AnonymousCacheLoader<TKey, TValue> : AbstractCacheLoader<TKey, TValue>
    {
        public AnonymousCacheLoader(Func<TKey, TValue> loadDelegate)
        {
            _loadDelegate = loadDelegate;
        }
        
        private readonly Func<TKey, TValue> _loadDelegate;

        protected override TValue Load(TKey key) { return _loadDelegate(key); }
    }
}
