namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;

    /// <summary>
    /// Provides access to arguments for disposal events.
    /// </summary>
    public sealed class DisposingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not the disposal operation should be cancelled.
        /// </summary>
        public Boolean Cancel { get; set; }
    }
}
