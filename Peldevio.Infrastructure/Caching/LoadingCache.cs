/*
 * Serves values from a concurrent cache and fills in missing or expired entries by calling a
 * loader, working on the `_items` dictionary, `_policy` and `_statistics` it shares with
 * `ConcurrentCache`. `Get` records a hit or miss, drops an expired entry after telling the policy,
 * then loads on the calling thread, timing each load. A loader failure is wrapped in
 * `CacheLoaderException`. `Refresh` asks the loader for a reload task and attaches a continuation
 * that stores the new value only if the entry still holds the value seen before. It then starts
 * the task, and failures inside the task go to `UnhandledRefreshException` subscribers, not the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Peldevio.Infrastructure.Caching
{
    public class LoadingCache<TKey, TValue> : ConcurrentCache<TKey, TValue>, ILoadingCache<TKey, TValue>
    {
        private readonly ICacheLoader<TKey, TValue> _loader;
        /// <summary>
        /// Starts as a no-op delegate so it can be invoked without a null check; removing
        /// subscribers never removes this initial delegate, so it stays non-null.
        /// </summary>
        private Action<Exception> _unhandledRefreshException = a => { };

        public LoadingCache(ICacheLoader<TKey, TValue> loader, IEqualityComparer<TKey> keyComparer = null)
            : this(loader, CachePolicies.Null, keyComparer) { }

        public LoadingCache(ICacheLoader<TKey, TValue> loader, ICachePolicy policy, IEqualityComparer<TKey> keyComparer = null)
            : base(policy, keyComparer)
        {
            _loader = loader;
        }

        public event Action<Exception> UnhandledRefreshException
        {
            // Lock-free add: builds the combined delegate, swaps it in only if the field still
            // holds the value read, and retries with the newer value when another thread changed
            // it in between.
            add
            {
                Action<Exception> original = _unhandledRefreshException;
                Action<Exception> previous;

                do
                {
                    previous = original;
                    var newHandler = (Action<Exception>)Delegate.Combine(previous, value);
                    original = Interlocked.CompareExchange(
                        ref _unhandledRefreshException, newHandler, previous);
                }
                while (original != previous);
            }
            // Same compare-and-swap retry loop as add, using `Delegate.Remove`; removing a handler
            // that was never added leaves the field unchanged.
            remove
            {
                Action<Exception> original = _unhandledRefreshException;
                Action<Exception> previous;

                do
                {
                    previous = original;
                    var newHandler = (Action<Exception>)Delegate.Remove(previous, value);
                    original = Interlocked.CompareExchange(
                        ref _unhandledRefreshException, newHandler, previous);
                }
                while (original != previous);
            }
        }

        public override TValue Get(TKey key)
        {
            EnsureNotDisposed();

            // The return value is discarded; the value is read again from `_items` below.
            GetIfPresent(key); // Records the hit or the miss.
            TValue result;
            bool cached = _items.TryGetValue(key, out result);

            // `TryRemove` succeeds for only one of several threads seeing the same expired entry,
            // so only that one reports the invalidation and reloads.
            if (cached && _policy.IsExpired(key, () => result) && _items.TryRemove(key, out result))
            {
                _policy.OnInvalidated(key, result);
                cached = false;
            }

            if (!cached)
            {
                var startTime = DateTime.Now;

                try
                {
                    result = _loader.Load(key);

                    _statistics.RecordLoadSuccesses(1, DateTime.Now - startTime);
                }
                catch (Exception exception)
                {
                    _statistics.RecordLoadExceptions(1, DateTime.Now - startTime);

                    // Nothing is cached on failure; the next `Get` for this key calls the loader
                    // again.
                    throw new CacheLoaderException(exception);
                }

                // If another thread stored a value for this key first, `TryAdd` fails and this
                // caller returns its own loaded value while the other stays cached; `OnRefreshed`
                // fires only for the stored one.
                if (_items.TryAdd(key, result)) _policy.OnRefreshed(key, result);
            }

            return result;
        }

        /// <summary>
        /// Calls `Get` once per key in order, so duplicate keys are fetched twice; the first key
        /// whose load fails throws, and the values gathered so far are dropped.
        /// </summary>
        public IEnumerable<TValue> GetAll(params TKey[] keys)
        {
            var result = new LinkedList<TValue>();

            foreach (var key in keys)
            {
               result.AddLast(Get(key));
            }

            return result;
        }

        public void Refresh(TKey key)
        {
            EnsureNotDisposed();

            // The value read here is the compare value for the update in the continuation.
            TValue previousValue = GetIfPresent(key);
            var startTime = DateTime.Now;

            try
            {
                var reloadTask = _loader.Reload(key, previousValue);

                // The continuation runs after the reload task ends; reading `t.Result` rethrows a
                // failure of that task, which the catch below reports.
                reloadTask.ContinueWith(t =>
                {
                    var loadTime = DateTime.Now - startTime;

                    try
                    {
                        TValue result = t.Result;

                        // With no previous value the result is only added if the key is still
                        // absent; otherwise `TryUpdate` replaces the entry only while it still
                        // equals `previousValue`, so a value written during the reload is kept.
                        // Either way the load counts as a success.
                        if (previousValue == null)
                        {
                            if (_items.TryAdd(key, result))
                                _policy.OnRefreshed(key, result);
                        }
                        else if (_items.TryUpdate(key, result, previousValue))
                        {
                            _policy.OnRefreshed(key, result);
                        }
                    }
                    catch (Exception exception)
                    {
                        _statistics.RecordLoadExceptions(1, loadTime);

                        _unhandledRefreshException(exception);
                        // Returning here keeps the failure from also being counted as a success.
                        return;
                    }

                    _statistics.RecordLoadSuccesses(1, loadTime);
                });

                reloadTask.Start();
            }
            catch (Exception exception)
            {
                // Only exceptions thrown synchronously by `Reload` or `Start` reach this catch and
                // the caller.
                throw new CacheLoaderException(exception);
            }
        }
    }
}
