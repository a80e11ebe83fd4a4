/*
 * Defines the shared base for caches: subclasses supply storage, counting, enumeration and
 * invalidation, and this class builds the convenience operations on top of those primitives.
 * Factory-based Add, Get and GetAllPresent all go through the abstract Add and GetIfPresent, so a
 * subclass only needs correct primitives to get consistent behaviour. Statistics are read from a
 * subclass-provided counter source and copied into a fresh value on each access. The nested
 * AtomicStatisticsLoader is a thread-safe counter set that subclasses can use as that source.
 * Pruning is routed to InvalidateByPolicy, so a registered cache drops whatever its policy reports
 * as expired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Caching
{
    public abstract class AbstractCache<TKey, TValue> : AbstractDisposable, ICache<TKey, TValue>
    {
        protected abstract ICacheStatisticsProvider StatisticsProvider { get; }

        public abstract IEnumerator<ICacheReference<TKey, TValue>> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

        public abstract long Count { get; }

        /// <summary>
        /// Each read builds a new snapshot from the provider, so later cache activity does not
        /// change a value that was already returned.
        /// </summary>
        public CacheStatistics Statistics { get { return new CacheStatistics(StatisticsProvider); } }

        public abstract ICachePolicy Policy { get; }

        public abstract bool Contains(TKey key);

        public abstract void Add(TKey key, TValue value);
        /// <summary>
        /// The call to Add is also inside the try. Any exception from storing the value, such as a
        /// duplicate key, is wrapped as CacheLoaderException along with factory failures.
        /// </summary>
        public void Add(TKey key, Func<TValue> valueFactory)
        {
            try
            {
                Add(key, valueFactory());
            }
            catch (Exception exception)
            {
                throw new CacheLoaderException(exception);
            }
        }

        public abstract TValue GetIfPresent(TKey key);
        public virtual TValue Get(TKey key)
        {
            // Don't link with CacheLoaderException because the exception here isn't thrown by a loader.
            TValue cached = GetIfPresent(key);
            // A null from GetIfPresent is treated as a miss, so a stored null reference cannot be
            // told apart from an absent key. For non-nullable value types this comparison is never
            // true.
            if (cached == null) throw new UnmappedKeyException("An unmapped cached item was requested. Key: " + key);

            return cached;
        }
        /// <summary>
        /// Missing keys are skipped, so the result can be shorter than the input. Values keep the
        /// order of the keys that were found, and each lookup counts as a hit or a miss.
        /// </summary>
        public virtual IEnumerable<TValue> GetAllPresent(params TKey[] keys)
        {
            LinkedList<TValue> values = new LinkedList<TValue>();
            foreach (TKey key in keys)
            {
                TValue cached = GetIfPresent(key);
                if (cached != null) values.AddLast(cached);
            }
            return values;
        }

        public abstract void Invalidate(TKey key);

        public virtual void Invalidate(params TKey[] keys)
        {
            // Keys are invalidated one at a time. If one call throws, the keys after it are not
            // processed and the keys before it stay invalidated.
            foreach (TKey key in keys) Invalidate(key);
        }

        public abstract void InvalidateAll();
        public abstract void InvalidateByPolicy();

        /// <summary>
        /// Explicit implementation: the scheduled pruner reaches the cache only through this
        /// interface and uses the policy to decide what gets evicted.
        /// </summary>
        void AutomaticPruner.IPruneable.Prune()
        {
            this.InvalidateByPolicy();
        }

        #region Statistics loaders

        protected interface IStatisticsLoader : ICacheStatisticsProvider
        {
            void RecordHits(long hits);
            void RecordMisses(long misses);
            void RecordLoadSuccesses(long successes, TimeSpan loadTime);
            void RecordLoadExceptions(long exceptions, TimeSpan loadTime);
            void RecordEvictions(long evictions);
        }

        /// <summary>
        /// Each counter is updated atomically on its own, but a read of several properties is not a
        /// consistent snapshot across all of them.
        /// </summary>
        protected sealed class AtomicStatisticsLoader : IStatisticsLoader
        {
            private long _hitCount;
            public long HitCount { get { return _hitCount; } }

            private long _missCount;
            public long MissCount { get { return _missCount; } }

            private long _loadSuccessCount;
            public long LoadSuccessCount { get { return _loadSuccessCount; } }

            private long _loadExceptionCount;
            public long LoadExceptionCount { get { return _loadExceptionCount; } }

            private long _totalLoadTimeMs;
            public TimeSpan TotalLoadTime { get { return _totalLoadTimeMs.Milliseconds(); } }

            private long _evictionCount;
            public long EvictionCount { get { return _evictionCount; } }

            public void RecordHits(long hits)
            {
                System.Threading.Interlocked.Add(ref _hitCount, hits);
            }

            public void RecordMisses(long misses)
            {
                System.Threading.Interlocked.Add(ref _missCount, misses);
            }

            public void RecordLoadSuccesses(long successes, TimeSpan loadTime)
            {
                System.Threading.Interlocked.Add(ref _loadSuccessCount, successes);
                // Fractional milliseconds are truncated; for example, a load time of 2.7 ms adds 2
                // to the total.
                System.Threading.Interlocked.Add(ref _totalLoadTimeMs, (long) loadTime.TotalMilliseconds);
            }

            public void RecordLoadExceptions(long exceptions, TimeSpan loadTime)
            {
                System.Threading.Interlocked.Add(ref _loadExceptionCount, exceptions);
                // Failed loads add their time to the same total as successful ones, so average
                // load penalty covers both.
                System.Threading.Interlocked.Add(ref _totalLoadTimeMs, (long) loadTime.TotalMilliseconds);
            }

            public void RecordEvictions(long evictions)
            {
                System.Threading.Interlocked.Add(ref _evictionCount, evictions);
            }
        }

        #endregion
    }
}
