/*
 * Holds an immutable snapshot of cache counters and derives rates and averages from them. A
 * snapshot is either copied from a statistics provider or given its values directly. Derived
 * values are computed on each read, and each one has a fixed fallback when its denominator is
 * zero, so the struct never divides by zero.
 */
using System;
using System.Text;

namespace Peldevio.Infrastructure.Caching
{
    public struct CacheStatistics
    {
        /// <summary>
        /// Reads each provider property once, one after another. With a concurrently updated
        /// provider, the values may not come from a single instant.
        /// </summary>
        public CacheStatistics(ICacheStatisticsProvider provider)
            : this(provider.HitCount, provider.MissCount, provider.LoadSuccessCount, provider.LoadExceptionCount, provider.TotalLoadTime, provider.EvictionCount)
        { }
        public CacheStatistics(long hitCount, long missCount, long loadSuccessCount, long loadExceptionCount, TimeSpan totalLoadTime, long evictionCount)
        {
            _hitCount = hitCount;
            _missCount = missCount;
            _loadSuccessCount = loadSuccessCount;
            _loadExceptionCount = loadExceptionCount;
            _totalLoadTime = totalLoadTime;
            _evictionCount = evictionCount;
        }

        private readonly long _hitCount;
        private readonly long _missCount;
        private readonly long _loadSuccessCount;
        private readonly long _loadExceptionCount;
        private readonly TimeSpan _totalLoadTime;
        private readonly long _evictionCount;

        public long TotalRequestCount { get { return this.HitCount + this.MissCount; } }
        public long HitCount { get { return _hitCount; } }
        public long MissCount { get { return _missCount; } }
        /// <summary>
        /// With no requests yet, the hit rate is reported as 1 and the miss rate as 0. With 3 hits
        /// and 1 miss, the hit rate is 3/4 = 0.75.
        /// </summary>
        public double HitRate { get { return (this.TotalRequestCount != 0) ? (double) this.HitCount / (double) this.TotalRequestCount : 1; } }
        public double MissRate { get { return (this.TotalRequestCount != 0) ? (double) this.MissCount / (double) this.TotalRequestCount : 0; } }

        public long TotalLoadCount { get { return this.LoadSuccessCount + this.LoadExceptionCount; } }
        public long LoadSuccessCount { get { return _loadSuccessCount; } }
        public long LoadExceptionCount { get { return _loadExceptionCount; } }
        /// <summary>
        /// For example, 1 exception out of 4 loads gives a rate of 0.25. With no loads, the rate is
        /// 0.
        /// </summary>
        public double LoadExceptionRate { get { return (this.TotalLoadCount != 0) ? (double) this.LoadExceptionCount / (double) this.TotalLoadCount : 0; } }
        /// <summary>
        /// Averages in milliseconds over all loads, failed ones included. For example, 1000 ms
        /// across 4 loads gives 250. With no loads, the average is 0.
        /// </summary>
        public double AverageLoadPenalty { get { return (this.TotalLoadCount != 0) ? ((double) this.TotalLoadTime.TotalMilliseconds / this.TotalLoadCount) : 0; } }
        public TimeSpan TotalLoadTime { get { return _totalLoadTime; } }

        public long EvictionCount { get { return _evictionCount; } }

        /// <summary>
        /// Produces one labelled line per statistic. The last line has no trailing newline.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("Hit Request Count: " + this.HitCount);
            builder.AppendLine("Missed Request Count: " + this.MissCount);
            builder.AppendLine("Total Request Count: " + this.TotalRequestCount);
            builder.AppendLine("Hit Request Rate: " + this.HitRate);
            builder.AppendLine("Miss Request Rate: " + this.MissRate);

            builder.AppendLine("Load Success Count: " + this.LoadSuccessCount);
            builder.AppendLine("Load Exception Count: " + this.LoadExceptionCount);
            builder.AppendLine("Total Load Count: " + this.TotalLoadCount);
            builder.AppendLine("Load Exception Rate: " + this.LoadExceptionRate);
            builder.AppendLine("Average Load Penalty: " + this.AverageLoadPenalty + "ms");
            builder.AppendLine("Total Load Time: " + this.TotalLoadTime);

            builder.Append("Eviction Count: " + this.EvictionCount);

            return builder.ToString();
        }
    }
}
