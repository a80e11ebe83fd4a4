/*
 * Base for caches that can produce values for keys on demand; subclasses must implement Get and
 * Refresh, and GetAll is built on Get.
 */
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Caching
{
    public abstract class AbstractLoadingCache<TKey, TValue> : AbstractCache<TKey, TValue>, ILoadingCache<TKey, TValue>
    {
        public abstract override TValue Get(TKey key);
        public abstract void Refresh(TKey key);

        /// <summary>
        /// Unlike GetAllPresent, this calls Get for each key, so every key yields a value or the
        /// first failure throws. The result has one entry per key, in input order.
        /// </summary>
        public IEnumerable<TValue> GetAll(params TKey[] keys)
        {
            LinkedList<TValue> values = new LinkedList<TValue>();
            foreach (TKey key in keys) values.AddLast(Get(key));
            return values;
        }
    }
}
