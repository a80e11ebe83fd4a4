using System;
using System.Collections.Generic;
using System.Linq;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Patterns.Services.Events
{
    /// <summary>
    /// Provides useful extension methods for remote events.
    /// </summary>
    public static class RemoteEventExtensions
    {
        /// <summary>
        /// Provides conversion semantics from an observable sequence to a remote event.
        /// </summary>
        /// <typeparam name="T">The type of sequence to convert.</typeparam>
        /// <param name="observable">The observable sequence being converted.</param>
        /// <returns>An event representing the observable sequence.</returns>
        public static IRemoteEvent<T> ToEvent<T>(this IObservable<T> observable)
        {
            var result = new ObserverRemoteEventAdapter<T>();
            observable.Subscribe(result);

            return result;
        }

        /// <summary>
        /// Provides conversion semantics from an observable sequence to a remote event with the
        /// ability to unsubscribe from events and stop sending notifications.
        /// </summary>
        /// <typeparam name="T">The type of sequence to convert.</typeparam>
        /// <param name="observable">The observable sequence being converted.</param>
        /// <param name="subscriptionToken">Token used to stop sending notifications.</param>
        /// <returns>An event representing the observable sequence.</returns>
        public static IRemoteEvent<T> ToEvent<T>(this IObservable<T> observable, out IDisposable subscriptionToken)
        {
            var result = new ObserverRemoteEventAdapter<T>();
            subscriptionToken = observable.Subscribe(result);

            return result;
        }

        /// <summary>
        /// Registers a lambda or anonymous delegate with a remote event such that the lambda or
        /// anonymous delegate is invoked whenever the event is fired.
        /// </summary>
        /// <param name="remoteEvent">The event to register the lambda with.</param>
        /// <param name="eventCallback">The lambda or anonymous delegate to register.</param>
        /// <returns>A disposable token that can be used to unregister the lambda.</returns>
        public static IDisposable RegisterListener(this IRemoteEvent remoteEvent, Action eventCallback)
        {
            // Lambdas used in place of event sinks may be unregistered using the token returned by this function.
            var listener = new AnonymousRemoteEventListener(eventCallback);

            remoteEvent.RegisterListener(listener);
            return new DelegatedDisposable(() => remoteEvent.UnregisterListener(listener));
        }

        /// <summary>
        /// Registers a lambda or anonymous delegate with a remote event such that the lambda or
        /// anonymous delegate is invoked whenever the event is fired.
        /// </summary>
        /// <typeparam name="T">The type of the parameter accepted by the callback.</typeparam>
        /// <param name="remoteEvent">The event to register the lambda with.</param>
        /// <param name="eventCallback">The lambda or anonymous delegate to register.</param>
        /// <returns>A disposable token that can be used to unregister the lambda.</returns>
        public static IDisposable RegisterListener<T>(this IRemoteEvent<T> remoteEvent, Action<T> eventCallback)
        {
            // Lambdas used in place of event sinks may be unregistered using the token returned by this function.
            var listener = new AnonymousRemoteEventListener<T>(eventCallback);

            remoteEvent.RegisterListener(listener);
            return new DelegatedDisposable(() => remoteEvent.UnregisterListener(listener));
        }

        /// <summary>
        /// An observable-based remote event.
        /// </summary>
        /// <typeparam name="T">The type of event to fire.</typeparam>
        private sealed class ObserverRemoteEventAdapter<T> : IRemoteEvent<T>, IObserver<T> 
        {
            private readonly LinkedList<IRemoteEventListener<T>> _listeners = new LinkedList<IRemoteEventListener<T>>();

            /// <summary>
            /// Registers a remote event listener with the event so that it will be notified
            /// whenever the event is fired remotely.
            /// </summary>
            /// <param name="listener">The listener to register with the remote event.</param>
            public void RegisterListener(IRemoteEventListener<T> listener)
            {
                lock (_listeners)
                    _listeners.AddLast(listener);
            }

            /// <summary>
            /// Unregisters a remote event listener so that it will no longer be
            /// notified whenever the event is fired remotely.
            /// </summary>
            /// <param name="listener">The listener to unregister from the remote event.</param>
            public void UnregisterListener(IRemoteEventListener<T> listener)
            {
                lock (_listeners)
                    _listeners.Remove(listener);
            }

            /// <summary>
            /// Posts the next value to the observer.
            /// </summary>
            /// <param name="value">The next value to post to the observer.</param>
            public void OnNext(T value)
            {
                lock (_listeners)
                {
                    // A copy, so a listener may unregister from within its callback.
                    foreach (var listener in _listeners.ToArray())
                        listener.OnEvent(value);
                }
            }

            /// <summary>
            /// Posts an error that has been encountered by the observer.
            /// </summary>
            /// <param name="error">The error being posted to the observer.</param>
            public void OnError(Exception error)
            {
            }

            /// <summary>
            /// Notifies listeners that the observer has completed its work.
            /// </summary>
            public void OnCompleted()
            {
            }
        }
    }
}
