/*
 * Creates a new T on every call by reflection, passing the same constructor arguments each time.
 */
namespace Peldevio.Infrastructure.Patterns.Creational
{
    using System;

    /// <summary>
    /// Provides an implementation of <see cref="IFactory{T}"/> which utilizes the <see cref="Activator"/> type to instantiate instances.
    /// </summary>
    /// <typeparam name="T">The type of object to instantiate.</typeparam>
    public sealed class ActivatorFactory<T> : IFactory<T>
    {
        /// <summary>
        /// Captured once and not copied. If the caller passes an array and later changes its
        /// elements, later Get calls pass the changed values.
        /// </summary>
        private readonly object[] _args;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivatorFactory{T}"/> type.
        /// </summary>
        /// <param name="args">An <see cref="Object"/> array of arguments to pass to the <see cref="Activator"/> when creating a new instance of type {T}.</param>
        public ActivatorFactory(params object[] args)
        {
            _args = args;
        }

        /// <summary>
        /// Instantiates a new <typeparamref name="T"/>.
        /// </summary>
        /// <returns>A <typeparamref name="T"/>.</returns>
        public T Get()
        {
            // Activator picks the constructor matching the argument types, or the parameterless
            // one when there are no arguments. With no matching constructor it throws
            // MissingMethodException.
            return (T)Activator.CreateInstance(typeof(T), _args);
        }
    }
}
