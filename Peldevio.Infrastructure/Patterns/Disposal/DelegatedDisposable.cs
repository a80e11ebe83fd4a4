/*
 * Turns any action into an IDisposable, so a using block can run that action when it ends.
 */
namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;

    /// <summary>
    /// Provides access to a generalized <see cref="IDisposable"/>.
    /// </summary>
    public sealed class DelegatedDisposable : IDisposable
    {
        private readonly Action _disposeDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatedDisposable"/> type.
        /// </summary>
        /// <param name="disposeDelegate">An <see cref="Action"/> that is called upon disposal.</param>
        public DelegatedDisposable(Action disposeDelegate)
        {
            _disposeDelegate = disposeDelegate;
        }

        /// <summary>
        /// Performs a dispose callback.
        /// </summary>
        public void Dispose()
        {
            // Invokes the action on every call, so disposing twice runs it twice. A null action
            // throws NullReferenceException here.
            _disposeDelegate.Invoke();
        }
    }
}
