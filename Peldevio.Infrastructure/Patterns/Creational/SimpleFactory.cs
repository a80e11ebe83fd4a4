/*
 * Creates T through its parameterless constructor. For value types it returns default(T), which
 * for a struct is the same zeroed value new T() gives.
 */
namespace Peldevio.Infrastructure.Patterns.Creational
{
    /// <summary>
    /// Represents an <see cref="IFactory{T}"/> without complex construction logic.
    /// </summary>
    /// <typeparam name="T">The type of object to instantiate.</typeparam>
    public sealed class SimpleFactory<T> : IFactory<T>
        where T : new()
    {
        /// <summary>
        /// Instantiates a new <typeparamref name="T"/>.
        /// </summary>
        public T Get()
        {
            if (typeof(T).IsValueType)
            {
                return default(T);
            }

            return new T();
        }
    }
}
