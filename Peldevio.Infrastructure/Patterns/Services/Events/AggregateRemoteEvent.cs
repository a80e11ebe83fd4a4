using System;
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Patterns.Services.Events
{
    /// <summary>
    /// Used to aggregate multiple remote events together in a one-to-many relationship.
    /// Listeners of the aggregated event will get notified whenever any of the events
    /// which were specified upon creation of this instance fire.
    /// </summary>
    public sealed class AggregateRemoteEvent : MarshalByRefObject, IRemoteEvent
    {
        private readonly IEnumerable<IRemoteEvent> _events;

        /// <summary>
        /// Initializes a new instance which is an aggregate of the specified sequences.
        /// </summary>
        /// <param name="events">The events to aggregate together.</param>
        public AggregateRemoteEvent(IEnumerable<IRemoteEvent> events)
        {
            _events = events;
        }

        /// <summary>
        /// Registers a remote event listener with the event so that it will be notified
        /// whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to register with the remote event.</param>
        public void RegisterListener(IRemoteEventListener listener)
        {
            // Register this listener with all of the aggregate events.
            foreach (var remoteEvent in _events)
                remoteEvent.RegisterListener(listener);
        }

        /// <summary>
        /// Unregisters a remote event listener so that it will no longer be
        /// notified whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to unregister from the remote event.</param>
        public void UnregisterListener(IRemoteEventListener listener)
        {
            // Unregister this listener from all of the aggregate events.
            foreach (var remoteEvent in _events)
                remoteEvent.UnregisterListener(listener);
        }
    }

    /// <summary>
    /// Used to aggregate multiple remote events together in a one-to-many relationship.
    /// Listeners of the aggregated event will get notified whenever any of the events
    /// which were specified upon creation of this instance fire.
    /// </summary>
    /// <typeparam name="T">The type of argument passed by the remote event.</typeparam>
    public sealed class AggregateRemoteEvent<T> : MarshalByRefObject, IRemoteEvent<T>
    {
        private readonly IEnumerable<IRemoteEvent<T>> _events;

        /// <summary>
        /// Initializes a new instance which is an aggregate of the specified sequences.
        /// </summary>
        /// <param name="events">The events to aggregate together.</param>
        public AggregateRemoteEvent(IEnumerable<IRemoteEvent<T>> events)
        {
            _events = events;
        }

        /// <summary>
        /// Registers a remote event listener with the event so that it will be notified
        /// whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to register with the remote event.</param>
        public void RegisterListener(IRemoteEventListener<T> listener)
        {
            // Register this listener with all of the aggregate events.
            foreach (var remoteEvent in _events)
                remoteEvent.RegisterListener(listener);
        }

        /// <summary>
        /// Unregisters a remote event listener so that it will no longer be
        /// notified whenever the event is fired remotely.
        /// </summary>
        /// <param name="listener">The listener to unregister from the remote event.</param>
        public void UnregisterListener(IRemoteEventListener<T> listener)
        {
            // Unregister this listener from all of the aggregate events.
            foreach (var remoteEvent in _events)
                remoteEvent.UnregisterListener(listener);
        }
    }
}
