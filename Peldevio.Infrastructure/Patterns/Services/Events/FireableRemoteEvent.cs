using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Peldevio.Infrastructure.Patterns.Services.Events
{
    /// <summary>
    /// Exposes a fireable remote event whose listeners will be notified remotely whenever FireEvent is called.
    /// </summary>
    public sealed class FireableRemoteEvent : MarshalByRefObject, IFireableRemoteEvent
    {
        private readonly ReaderWriterLockSlim _readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private readonly LinkedList<IRemoteEventListener> _listeners = new LinkedList<IRemoteEventListener>();

        /// <summary>
        /// Registers a remote event listener with the event so that it will be notified
        /// whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to register with the remote event.</param>
        public void RegisterListener(IRemoteEventListener listener)
        {
            _readerWriterLock.EnterWriteLock();
            try { _listeners.AddLast(listener); }
            finally { _readerWriterLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Unregisters a remote event listener so that it will no longer be
        /// notified whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to unregister from the remote event.</param>
        public void UnregisterListener(IRemoteEventListener listener)
        {
            _readerWriterLock.EnterWriteLock();
            try { _listeners.Remove(listener); }
            finally { _readerWriterLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Fires the event.
        /// </summary>
        public void FireEvent()
        {
            // Listeners run outside the lock, so they may register or unregister listeners.
            IRemoteEventListener[] listeners;
            _readerWriterLock.EnterReadLock();
            try { listeners = _listeners.ToArray(); }
            finally { _readerWriterLock.ExitReadLock(); }

            foreach (var listener in listeners)
                listener.OnEvent();
        }
    }

    /// <summary>
    /// Exposes a fireable remote event whose listeners will be notified remotely whenever FireEvent is called.
    /// </summary>
    /// <typeparam name="T">The type of argument passed by the event.</typeparam>
    public sealed class FireableRemoteEvent<T> : MarshalByRefObject, IFireableRemoteEvent<T>
    {
        private readonly ReaderWriterLockSlim _readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        private readonly LinkedList<IRemoteEventListener<T>> _listeners = new LinkedList<IRemoteEventListener<T>>();

        /// <summary>
        /// Registers a remote event listener with the event so that it will be notified
        /// whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to register with the remote event.</param>
        public void RegisterListener(IRemoteEventListener<T> listener)
        {
            _readerWriterLock.EnterWriteLock();
            try { _listeners.AddLast(listener); }
            finally { _readerWriterLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Unregisters a remote event listener so that it will no longer be
        /// notified whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to unregister from the remote event.</param>
        public void UnregisterListener(IRemoteEventListener<T> listener)
        {
            _readerWriterLock.EnterWriteLock();
            try { _listeners.Remove(listener); }
            finally { _readerWriterLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Fires the event.
        /// </summary>
        /// <param name="param">The parameter to pass in to the event.</param>
        public void FireEvent(T param)
        {
            // Listeners run outside the lock, so they may register or unregister listeners.
            IRemoteEventListener<T>[] listeners;
            _readerWriterLock.EnterReadLock();
            try { listeners = _listeners.ToArray(); }
            finally { _readerWriterLock.ExitReadLock(); }

            foreach (var listener in listeners)
                listener.OnEvent(param);
        }
    }
}
