namespace Peldevio.Infrastructure.Caching
{
    /// <summary>
    /// Represents a cached value.
    /// </summary>
    /// <typeparam name="TKey">The type used to identify a value.</typeparam>
    /// <typeparam name="TValue">The value in the cache.</typeparam>
    public interface ICacheReference<out TKey, out TValue>
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>Unique identifier.</value>
        TKey Key { get; }
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The content of the cached item.</value>
        TValue Value { get; }
        /// <summary>
        /// Invalidates the value at this reference.
        /// </summary>
        /// <remarks>This is equivalent to calling Invalidate(Key) on the cache.</remarks>
        void Invalidate();
    }
}
