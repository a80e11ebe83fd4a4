using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// Strategy for loading the value for a specific cache item.
    /// </summary>
    /// <typeparam name="TKey">The type used to identify an item.</typeparam>
    /// <typeparam name="TValue">The value for an item.</typeparam>
    public interface ICacheLoader<in TKey, TValue>
    {
        /// <summary>
        /// Loads the value for the given identifier.
        /// </summary>
        /// <param name="key">The identifiter with which to seek the value.</param>
        /// <returns>The value for the given identifier.</returns>
        TValue Load(TKey key);

        /// <summary>
        /// Loads all values for the given identifiers.
        /// </summary>
        /// <param name="keys">Theorderd key set.</param>
        /// <returns>The values in the key set order.</returns>
        IEnumerable<TValue> LoadAll(IEnumerable<TKey> keys);

        /// <summary>
        /// Reloads the value for the given identifier and current value.
        /// </summary>
        /// <param name="key">The key by which to seek.</param>
        /// <param name="currentValue">The currently held value.</param>
        /// <returns>The new value for the given key.</returns>
        Task<TValue> Reload(TKey key, TValue currentValue);
    }
}
