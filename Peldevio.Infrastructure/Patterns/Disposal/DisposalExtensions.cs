/*
 * Disposes an object while ignoring a null reference and swallowing every exception its Dispose
 * throws.
 */
namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;

    /// <summary>
    /// Provides common extension methods for the <see cref="IDisposable"/> type.
    /// </summary>
    public static class DisposalExtensions
    {
        /// <summary>
        /// Disposes of the specified <see cref="IDisposable"/>.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                try
                {
                    // The object's own Dispose decides whether a second call does anything.
                    disposable.Dispose();
                }
                catch
                {
                }
            }
        }
    }
}
