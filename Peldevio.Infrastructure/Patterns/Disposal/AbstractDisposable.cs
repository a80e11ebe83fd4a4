using System;
using System.Threading;


namespace Peldevio.Infrastructure.Patterns.Disposal
{
    /// <summary>
    /// Represents a disposable class which implements the Dispose pattern and event members.
    /// </summary>
    [Serializable]
    public abstract class AbstractDisposable : INotifyDisposed
    {
        private volatile bool _isDisposed;

        #region Destructor

        /// <summary>
        ///   Internal Destructor, called when GC collects object and calls Destructor
        /// </summary>
        ~AbstractDisposable()
        {
            // Dispose of unmanaged resources.
            try
            {
                if (!_isDisposed) Dispose(false);
            }
            catch
            {
                // prevent any exceptions thrown by Dispose() from bubbling up
            }
        }

        #endregion

        /// <summary>
        /// Disposes of instance resources.
        /// </summary>
        /// <param name="managed">If <c>true</c>, disposes of managed resources; otherwise only disposes of native resources.</param>
        protected abstract void Dispose(bool managed);

        /// <summary>
        /// Ensures that the current instance has not been disposed.
        /// </summary>
        protected void EnsureNotDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
        }

        #region Events

        [NonSerialized] private EventHandler<DisposingEventArgs> _disposing;

        /// <summary>
        /// Raised immediately prior to the instance being disposed.
        /// </summary>
        public event EventHandler<DisposingEventArgs> Disposing
        {
            add
            {
                EventHandler<DisposingEventArgs> spin;
                EventHandler<DisposingEventArgs> orig;
                do
                {
                    orig = _disposing;
                    EventHandler<DisposingEventArgs> handler = (EventHandler<DisposingEventArgs>) Delegate.Combine(orig, value);
                    spin = Interlocked.CompareExchange(ref _disposing, handler, orig);
                } while (spin != orig);
            }

            remove
            {
                EventHandler<DisposingEventArgs> spin;
                EventHandler<DisposingEventArgs> orig;
                do
                {
                    orig = _disposing;
                    EventHandler<DisposingEventArgs> handler = (EventHandler<DisposingEventArgs>) Delegate.Remove(orig, value);
                    spin = Interlocked.CompareExchange(ref _disposing, handler, orig);
                } while (spin != orig);
            }
        }

        [NonSerialized] private EventHandler _disposed;

        /// <summary>
        /// Raised immediately after the instance is disposed.
        /// </summary>
        public event EventHandler Disposed
        {
            add
            {
                EventHandler spin;
                EventHandler orig;
                do
                {
                    orig = _disposed;
                    EventHandler handler = (EventHandler) Delegate.Combine(orig, value);
                    spin = Interlocked.CompareExchange(ref _disposed, handler, orig);
                } while (spin != orig);
            }

            remove
            {
                EventHandler spin;
                EventHandler orig;
                do
                {
                    orig = _disposed;
                    EventHandler handler = (EventHandler) Delegate.Remove(orig, value);
                    spin = Interlocked.CompareExchange(ref _disposed, handler, orig);
                } while (spin != orig);
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Gets a value indicating whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Disposes of the instance if it not already disposed.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            DisposingEventArgs disposingEvent = _disposing.RaiseDefault(this);
            if (disposingEvent.Cancel) return;

            Dispose(true);
            _isDisposed = true;

            _disposed.Raise(this);
        }

        #endregion
    }
}
