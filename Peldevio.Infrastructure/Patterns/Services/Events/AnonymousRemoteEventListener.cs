using System;

namespace Peldevio.Infrastructure.Patterns.Services.Events
{
    /// <summary>
    /// Represents an anonymously defined remote event listener.  Lambda expressions and anonymous
    /// delegates are converted to instances of this class when passed to methods which expect
    /// remote event listeners.
    /// </summary>
    public sealed class AnonymousRemoteEventListener : MarshalByRefObject, IRemoteEventListener
    {
        private readonly Action _onEventDelegate;

        /// <summary>
        /// Initializes a new anonymous remoet event using the specified delegate.
        /// </summary>
        /// <param name="onEventDelegate">The delegate to invoke when the event gets fired.
        /// This will be a lambda or anonymous delegate that was passed to the remote event.</param>
        public AnonymousRemoteEventListener(Action onEventDelegate)
        {
            _onEventDelegate = onEventDelegate;
        }

        /// <summary>
        /// Invoked by the remote event source to notify this listener of an
        /// event that maps to it.
        /// </summary>
        public void OnEvent()
        {
            _onEventDelegate();
        }
    }

    /// <summary>
    /// Represents an anonymously defined remote event listener.  Lambda expressions and anonymous
    /// delegates are converted to instances of this class when passed to methods which expect
    /// remote event listeners.
    /// </summary>
    /// <typeparam name="T">The type of argument accepted by event notification.</typeparam>
    public sealed class AnonymousRemoteEventListener<T> : MarshalByRefObject, IRemoteEventListener<T>
    {
        private readonly Action<T> _onEventDelegate;

        /// <summary>
        /// Initializes a new anonymous remoet event using the specified delegate.
        /// </summary>
        /// <param name="onEventDelegate">The delegate to invoke when the event gets fired.
        /// This will be a lambda or anonymous delegate that was passed to the remote event.</param>
        public AnonymousRemoteEventListener(Action<T> onEventDelegate)
        {
            _onEventDelegate = onEventDelegate;
        }

        /// <summary>
        /// Invoked by the remote event source to notify this listener of an
        /// event that maps to it.
        /// </summary>
        /// <param name="param">The argument to the event.</param>
        public void OnEvent(T param)
        {
            _onEventDelegate(param);
        }
    }
}
