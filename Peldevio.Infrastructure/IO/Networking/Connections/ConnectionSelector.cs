/*
 * Abstract selector that tracks which selectable objects are watched and for which events.
 * Register adds a Registration to a set guarded by a reader-writer lock and hooks the
 * registration's Disposed event, so disposing it removes it from the set. SetFlags chooses the
 * events of interest. Derived classes read the set through Registrations, which holds the read
 * lock while enumerating, and they report ready objects from the Select methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    [Alpha]
    public abstract partial class ConnectionSelector
    {
        private readonly HashSet<Registration> _registrations = new HashSet<Registration>();
        private readonly ReaderWriterLockSlim _registrationsLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The values are bit flags that combine with |; for example, Read | Write = 3.
        /// </summary>
        [Flags]
        public enum SelectionFlags : byte
        {
            Accept = 4,
            Read = 1,
            Write = 2,
            Error = 8
        }

        public interface IRegistration : INotifyDisposed
        {
            IRegistration SetFlags(SelectionFlags flags);
        }

        public interface ISelection
        {
            bool CanAccept { get; }
            bool CanRead { get; }
            bool CanWrite { get; }
            bool HasError { get; }

            ISelectable Object { get; }
        }

        protected sealed class Registration : AbstractDisposable, IRegistration
        {
            private readonly ISelectable _selectable;
            /// <summary>
            /// Holds no flags until SetFlags is called; derived selectors read it through Flags.
            /// </summary>
            private SelectionFlags _flags;

            public Registration(ISelectable selectable)
            {
                _selectable = selectable;
            }

            public SelectionFlags Flags
            {
                get { return _flags; }
            }

            public ISelectable Selectable
            {
                get { return _selectable; }
            }

            protected override void Dispose(bool managed)
            {
            }

            /// <summary>
            /// Returns the same registration so that flags can be set in the same expression as the
            /// Register call.
            /// </summary>
            public IRegistration SetFlags(SelectionFlags flags)
            {
                _flags = flags;
                return this;
            }
        }

        private sealed class RegistrationEnumerator : AbstractDisposable, IEnumerator<Registration>
        {
            private readonly ConnectionSelector _parent;
            private readonly IEnumerator<Registration> _innerEnumerator;

            /// <summary>
            /// Takes the read lock in the constructor and releases it only in Dispose, so writers
            /// in Register and Unregister wait while an enumeration is live. ReaderWriterLockSlim
            /// ties the lock to a thread, so the enumerator must be disposed on the thread that
            /// created it.
            /// </summary>
            public RegistrationEnumerator(ConnectionSelector parent)
            {
                _parent = parent;
                parent._registrationsLock.EnterReadLock();

                _innerEnumerator = parent._registrations.GetEnumerator();
            }

            protected override void Dispose(bool managed)
            {
                if (managed)
                {
                    _parent._registrationsLock.ExitReadLock();
                }
            }

            public bool MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }

            public void Reset()
            {
                _innerEnumerator.Reset();
            }

            public Registration Current
            {
                get { return _innerEnumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }
        }

        public abstract IEnumerable<ISelection> Select();

        public abstract IEnumerable<ISelection> Select(TimeSpan timeout);

        public abstract IEnumerable<ISelection> SelectNow();

        protected IEnumerable<Registration> Registrations
        {
            // The read lock is taken as soon as this property is read, because the enumerator is
            // built right away. The lock uses the default no-recursion policy, so registering or
            // disposing a registration on the same thread during the enumeration throws
            // LockRecursionException.
            get { return new RegistrationEnumerator(this).AsEnumerable(); }
        }

        public virtual IRegistration Register(ISelectable element)
        {
            var registration = new Registration(element);
            // Removes the registration from the set when it is disposed, so callers end their
            // interest by disposing it.
            registration.Disposed += (sender, args) => Unregister(registration);

            _registrationsLock.EnterWriteLock();

            try
            {
                _registrations.Add(registration);
            }
            finally
            {
                _registrationsLock.ExitWriteLock();
            }

            return registration;
        }

        private void Unregister(Registration registration)
        {
            _registrationsLock.EnterWriteLock();

            try
            {
                _registrations.Remove(registration);
            }
            finally
            {
                _registrationsLock.ExitWriteLock();
            }
        }
    }
}
