/*
 * Defines the contract for a key-value cache whose entries can be enumerated as ICacheReference
 * items, which can be pruned through IPruneable, and which report their disposal through
 * INotifyDisposed. Each cache exposes its statistics and an ICachePolicy that receives the refresh
 * and invalidation callbacks and decides expiry per key. The documented rules: single-key and
 * multi-key Invalidate fail on keys that are not held, and InvalidateAll also clears the
 * statistics.
 */
using System;
using System.Collections.Generic;
using static Peldevio.Infrastructure.Caching.AutomaticPruner;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// Collection for storing key value pairs for fast access.
    /// </summary>
    /// <typeparam name="TKey">The type used to uniquely identify a value.</typeparam>
    public interface ICache<TKey, TValue> : IEnumerable<ICacheReference<TKey, TValue>>, IPruneable, INotifyDisposed
    {
        /// <summary>
        /// A long, so the contract allows more entries than an int count can represent.
        /// </summary>
        long Count { get; }
        CacheStatistics Statistics { get; }
        /// <summary>
        /// The policy receives OnRefreshed, OnInvalidated and OnInvalidatedAll callbacks, and its
        /// IsExpired takes a value provider so it can decide expiry per key.
        /// </summary>
        ICachePolicy Policy { get; }

        bool Contains(TKey key);
        void Add(TKey key, TValue value);
        /// <summary>
        /// The overload taking a factory lets the value be produced by a delegate instead of being
        /// supplied ready-made.
        /// </summary>
        void Add(TKey key, Func<TValue> valueFactory);

        /// <summary>
        /// Gets the value corresponding to the given key <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The key with which to identify an item within the cache.</param>
        TValue GetIfPresent(TKey key);

        /// <summary>
        /// Retrieves a cached item corresponding to the given key.
        /// </summary>
        /// <param name="key">The key for which to lookup.</param>
        /// <returns>The item for the given key.</returns>
        TValue Get(TKey key);

        /// <summary>
        /// Returns a set of values corresponding to the given keys.
        /// </summary>
        /// <param name="keys">The keys for which to query against.</param>
        /// <returns>A collection of values corresponding to the given input key set.</returns>
        IEnumerable<TValue> GetAllPresent(params TKey[] keys);

        /// <summary>
        /// Invalidates the item held at the supplied key.  An error will occur
        /// if the key does not exist within the cache.
        /// </summary>
        /// <param name="key">The key of the item to invalidate.</param>
        void Invalidate(TKey key);

        /// <summary>
        /// Invalidates the items held at the supplied set of keys.  An error will occur
        /// if any of the supplied keys do not exist within the cache.
        /// </summary>
        /// <param name="keys">The set of keys to invalidate.</param>
        void Invalidate(params TKey[] keys);

        /// <summary>
        /// Invalides all items held within the cache along with all related statistics.
        /// </summary>
        void InvalidateAll();

        /// <summary>
        /// Invalides all cached items by utilizing the current policy actions.
        /// </summary>
        void InvalidateByPolicy();
    }
}
