using System;

namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// Represents a simple policy for a <see cref="ICache{K,V}"/>.
    /// </summary>
    public interface ICachePolicy
    {
        /// <summary>
        /// Callback for when a new value has been loaded.
        /// </summary>
        /// <param name="key">The key at which the value resides.</param>
        /// <param name="value">The refreshed value.</param>
        void OnRefreshed(object key, object value);

        /// <summary>
        /// Callback for when a value has been invalidated.
        /// </summary>
        /// <param name="key">The key at which the value resides.</param>
        /// <param name="value">The invalidated value.</param>
        void OnInvalidated(object key, object value);

        /// <summary>
        /// Callback for when all values have been invalidated.
        /// </summary>
        void OnInvalidatedAll();

        /// <summary>
        /// Checks if the given item has passed the allotted consumable time.
        /// </summary>
        /// <param name="key">The key for the value.</param>
        /// <param name="valueProvider">The provider for the value.</param>
        /// <returns>True if the value has been fetched outside of the expiry period.  False otherwise.</returns>
        bool IsExpired(object key, Func<object> valueProvider);
    }
}
