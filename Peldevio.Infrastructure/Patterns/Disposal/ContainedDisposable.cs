/*
 * Pairs a value with an action to run on disposal, so a using block can hand out the value and
 * trigger cleanup when it ends.
 */
namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;

    /// <summary>
    /// Provides the base contract for an <see cref="IDisposable"/> with a <see cref="IDisposable.Dispose"/> callback.
    /// </summary>
    /// <typeparam name="T">The type of the contained value.</typeparam>
    public sealed class ContainedDisposable<T> : IContainedDisposable<T>
    {
        private readonly T _value;
        /// <summary>
        /// Runs on every Dispose call with no guard against repeats. A null delegate fails only
        /// when Dispose runs.
        /// </summary>
        private readonly Action _disposeDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainedDisposable{T}"/> type.
        /// </summary>
        /// <param name="value">The value for the current <see cref="IContainedDisposable{T}"/>.</param>
        /// <param name="disposeDelegate">An <see cref="Action"/> delegate to invoke in response to call callbacks.</param>
        public ContainedDisposable(T value, Action disposeDelegate)
        {
            this._value = value;
            this._disposeDelegate = disposeDelegate;
        }

        /// <summary>
        /// Invokes the dispose callback against the current <see cref="ContainedDisposable{T}"/>.
        /// </summary>
        public void Dispose()
        {
            // Only the delegate runs; Value is not disposed, even if it is IDisposable, unless the
            // delegate does that itself.
            _disposeDelegate.Invoke();
        }

        /// <summary>
        /// Gets the value represented by the current <see cref="ContainedDisposable{T}"/>.
        /// </summary>
        public T Value
        {
            get
            {
                // Still returns the value after disposal.
                return _value;
            }
        }
    }
}
