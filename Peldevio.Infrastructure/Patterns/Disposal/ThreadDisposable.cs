/*
 * Ends a thread with Thread.Abort on disposal, but only while the thread is running.
 */
namespace Peldevio.Infrastructure.Patterns.Disposal
{
    using System;
    using System.Threading;

    /// <summary>
    /// Provides <see cref="IDisposable"/> support for <see cref="Thread"/>s.
    /// </summary>
    public sealed class ThreadDisposable : IDisposable
    {
        private readonly Thread _thread;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadDisposable"/> type.
        /// </summary>
        /// <param name="thread">The <see cref="Thread"/> to control.</param>
        public ThreadDisposable(Thread thread)
        {
            _thread = thread;
        }

        /// <summary>
        /// Aborts the underlying <see cref="Thread"/>.
        /// </summary>
        public void Dispose()
        {
            // Abort only if the thread is running in the foreground or in the background.
            if (_thread.ThreadState == ThreadState.Running || _thread.ThreadState == ThreadState.Background)
            {
                // ThreadState is compared for equality, so only a running foreground thread, or a
                // running background thread with no other state flag set, is aborted. A thread
                // that is unstarted, stopped or blocked in a wait, sleep or join is left alone.
                // Abort raises ThreadAbortException inside the target thread.
                _thread.Abort();
            }
        }
    }
}
