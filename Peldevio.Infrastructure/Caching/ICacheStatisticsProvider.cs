using System;

namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// Provides consumable statistics on a <see cref="ICache{TKey,TValue}"/>.
    /// </summary>
    public interface ICacheStatisticsProvider
    {
        /// <summary>
        /// Gets the number of times cache lookup methods have returned a cached value.
        /// </summary>
        /// <value>The hit count.</value>
        long HitCount { get; }

        /// <summary>
        /// Gets the number of times cache lookups have not returned a cached value.
        /// This is defined as <c>RequestCount - HitCount</c>.
        /// </summary>
        /// <value>The miss count.</value>
        long MissCount { get; }

        /// <summary>
        /// Gets the number of times an item has been loaded from the cache with success.
        /// </summary>
        /// <value>The load success count.</value>
        long LoadSuccessCount { get; }

        /// <summary>
        /// Gets the number of times an exception has been thrown whilst attempting a cache load.
        /// </summary>
        /// <value>The load exception count.</value>
        long LoadExceptionCount { get; }

        /// <summary>
        /// Gets the total time spent fetching all values.
        /// </summary>
        /// <value>The total load time.</value>
        TimeSpan TotalLoadTime { get; }

        /// <summary>
        /// Gets the number of times items have been removed.
        /// </summary>
        /// <value>The eviction count.</value>
        long EvictionCount { get; }
    }
}
