namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;

    /// <summary>
    /// Provides an implementation of <see cref="IDisposable"/> which does nothing upon <see cref="IDisposable.Dispose"/> callbacks.
    /// </summary>
    public sealed class NullDisposable : IDisposable
    {
        /// <summary>
        /// This method doesn't do anything, dude.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
