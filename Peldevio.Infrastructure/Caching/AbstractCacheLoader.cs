/*
 * Base for cache loaders: subclasses implement the per-key Load, and this class derives batch and
 * reload behaviour from it. The interface members are implemented explicitly, and each wraps any
 * exception in CacheLoaderException, so callers see one exception type for loader failures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldevio.Infrastructure.Caching
{
    public abstract class AbstractCacheLoader<TKey, TValue> : ICacheLoader<TKey, TValue>
    {
        protected abstract TValue Load(TKey key);

        /// <summary>
        /// Loads keys one by one in input order. The first failing key stops the batch and discards
        /// the values already loaded.
        /// </summary>
        protected virtual IEnumerable<TValue> LoadAll(IEnumerable<TKey> keys)
        {
            LinkedList<TValue> values = new LinkedList<TValue>();
            foreach (TKey key in keys) values.AddLast(Load(key));
            return values;
        }

        protected virtual Task<TValue> Reload(TKey key, TValue currentValue)
        {
            // The Task constructor creates a task that is not started, so the caller must Start it
            // before awaiting. The current value is passed only as the task's AsyncState.
            return new Task<TValue>(_ => Load(key), currentValue);
        }

        TValue ICacheLoader<TKey, TValue>.Load(TKey key)
        {
            try
            {
                return Load(key);
            }
            catch (Exception exception)
            {
                throw new CacheLoaderException(exception);
            }
        }

        IEnumerable<TValue> ICacheLoader<TKey, TValue>.LoadAll(IEnumerable<TKey> keys)
        {
            try
            {
                // Only exceptions thrown before LoadAll returns are wrapped. The base version
                // builds its list eagerly, so all of its failures occur inside this try.
                return LoadAll(keys);
            }
            catch (Exception exception)
            {
                throw new CacheLoaderException(exception);
            }
        }

        Task<TValue> ICacheLoader<TKey, TValue>.Reload(TKey key, TValue currentValue)
        {
            try
            {
                // The wrapper covers creating the task, not running it. A failure inside the
                // returned task surfaces when the task is observed, and it is not wrapped.
                return Reload(key, currentValue);
            }
            catch (Exception exception)
            {
                throw new CacheLoaderException(exception);
            }
        }
    }
}
