/*
 * Provides cache expiry policies that caches notify when entries are added, removed or cleared,
 * and then ask whether an entry is expired. Null never expires anything. ExpireAfter records a
 * timestamp for each key when the entry is refreshed and reports the entry as expired once more
 * than the interval has passed. Keys arrive as object and are cast to TKey, so a policy must be
 * paired with a cache whose key type matches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Caching
{
    public static class CachePolicies
    {
        public static readonly ICachePolicy Null = new NullCachePolicy();
        private sealed class NullCachePolicy : ICachePolicy
        {
            public void OnRefreshed(object key, object value) { }
            public void OnInvalidated(object key, object value) { }
            public void OnInvalidatedAll() { }

            /// <summary>
            /// Always false, so InvalidateByPolicy on a cache using this policy removes nothing.
            /// </summary>
            public bool IsExpired(object key, Func<object> valueProvider) { return false; }
        }

        public static ICachePolicy ExpireAfter<TKey>(TimeSpan interval, IEqualityComparer<TKey> keyComparer = null)
        {
            return new ExpiringCachePolicy<TKey>(interval, keyComparer);
        }
        private sealed class ExpiringCachePolicy<TKey> : ICachePolicy
        {
            public ExpiringCachePolicy(TimeSpan expirationInterval, IEqualityComparer<TKey> keyComparer = null)
            {
                _expirationInterval = expirationInterval;

                // The comparer should match the cache's comparer; otherwise keys the cache treats
                // as equal could have separate timestamps here.
                if (keyComparer != null) _creationTimes = new ConcurrentDictionary<TKey, DateTime>(keyComparer);
                else _creationTimes = new ConcurrentDictionary<TKey, DateTime>();
            }

            private readonly ConcurrentDictionary<TKey, DateTime> _creationTimes;
            private readonly TimeSpan _expirationInterval;

            /// <summary>
            /// Re-adding a key resets its timestamp to the current local time.
            /// </summary>
            public void OnRefreshed(object key, object value) { _creationTimes[(TKey) key] = DateTime.Now; }
            public void OnInvalidated(object key, object value) { DateTime dummy; _creationTimes.TryRemove((TKey) key, out dummy); }
            public void OnInvalidatedAll() { _creationTimes.Clear(); }

            public bool IsExpired(object key, Func<object> valueProvider)
            {
                DateTime creationTime;
                // A key with no recorded time is never expired. With a 5 minute interval, an entry
                // refreshed at time t is reported as expired only when checked after t+5 minutes;
                // at exactly 5 minutes it is not. The value provider is not consulted.
                return _creationTimes.TryGetValue((TKey) key, out creationTime) && (DateTime.Now - creationTime > _expirationInterval);
            }
        }
    }
}
