/*
 * Accepts incoming connections on a socket that is bound and listening from construction onwards,
 * and hands each accepted socket out wrapped in a SocketConnection. The synchronous path can be
 * primed: WaitForConnection blocks until one client arrives and parks its socket in _next, and the
 * next AcceptConnection returns that parked socket before accepting another. The
 * BeginAcceptConnection and EndAcceptConnection pair goes straight to the listening socket and
 * never looks at _next. An Interrupted error from a blocking accept, or an asynchronous accept
 * ended after disposal, surfaces as AcceptAbortedException.
 */
namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using Patterns.Disposal;

    /// <summary>
    /// Provides an implementation of <see cref="IConnectionListener"/> which ties into the .NET <see cref="Socket"/> type.
    /// </summary>
    public sealed class SocketConnectionListener : AbstractDisposable, IConnectionListener, ISocketProvider
    {
        /// <summary>
        /// The listening socket itself. It is never handed out to callers and is disposed along
        /// with the listener.
        /// </summary>
        private readonly Socket _socket;
        /// <summary>
        /// Holds a connection accepted ahead of time by WaitForConnection and not yet returned. It
        /// is volatile so a socket parked on one thread is seen by an accept running on another.
        /// </summary>
        private volatile Socket _next;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketConnectionListener"/> type.
        /// </summary>
        /// <param name="localEndpoint">The <see cref="EndPoint"/> to listen for client connections on.</param>
        /// <param name="creationOptions">A <see cref="SocketCreationOptions"/> describing how to construct new sockets.</param>
        /// <param name="listenBacklog">An <see cref="Int32"/> indicating the maximum length of the pending connections queue.</param>
        public SocketConnectionListener(EndPoint localEndpoint, SocketCreationOptions creationOptions, Int32 listenBacklog = 50)
        {
            // Bind and Listen run here, so a port already in use fails construction with
            // SocketException rather than the first accept. The backlog defaults to 50 pending
            // connections.
            _socket = new Socket(creationOptions.AddressFamily, creationOptions.SocketType, creationOptions.ProtocolType);
            try
            {
                _socket.Bind(localEndpoint);
                _socket.Listen(listenBacklog);
            }
            catch (SocketException)
            {
                _socket.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Gets the next connection.
        /// </summary>
        private Socket GetNextConnection()
        {
            // A parked connection is returned first and _next is cleared, so each parked socket is
            // handed out once.
            if (_next != null)
            {
                var socket = _next;
                _next = null;
                return socket;
            }

            try
            {
                // Blocks until a client connects.
                return _socket.Accept();
            }
            catch (SocketException ex)
            {
                // An Interrupted error means the blocking accept was cut short, not a real socket
                // fault. It is reported as AcceptAbortedException so callers can tell it apart
                // from NetworkException.
                if (ex.SocketErrorCode == SocketError.Interrupted)
                {
                    throw new AcceptAbortedException();
                }

                throw new NetworkException("An error occurred whilst attempting to accept a socket", ex);
            }
        }

        /// <summary>
        /// Releases the managed resources associated with this type.
        /// </summary>
        /// <param name="managed"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(Boolean managed)
        {
            if (managed)
            {
                _socket.Dispose();
                if (_next != null) _next.Dispose();
            }
        }

        /// <summary>
        /// Waits for the next connection to become available.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method should only be used in "rare" circumstances.  This method exists as a <i>supplement</i> to <c>BeginAccept</c> for use during workflows which become scenario-specific in nature.
        /// </para>
        /// <para>
        /// A "use case" for <c>WaitForConnection()</c> is within unit testing contexts, where a single, out-of-process message is to be received.
        /// </para>
        /// </remarks>
        public void WaitForConnection()
        {
            // Returns at once if a connection is already parked, so it is not overwritten.
            // Repeated calls therefore park at most one connection.
            if (_next != null)
            {
                return;
            }

            // Blocks like AcceptConnection but keeps the raw socket instead of wrapping it.
            _next = GetNextConnection();
        }
        
        /// <summary>
        /// Begins an asynchronous operation which allows for accepting of incoming <see cref="IConnection"/> instances.
        /// </summary>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate to invoke when the operation has completed.</param>
        /// <param name="state">A <see cref="Object"/> that represents the state to be passed through an asynchronous operation.</param>
        /// <returns>An <see cref="IAsyncResult"/> representing the pending operation.</returns>
        public IAsyncResult BeginAcceptConnection(AsyncCallback callback, Object state)
        {
            // The state object reaches the callback unchanged. The result must be ended with
            // EndAcceptConnection on this same listener.
            return _socket.BeginAccept(callback, state);
        }
        
        /// <summary>
        /// Synchronously accepts an incoming <see cref="IConnection"/> on the current <see cref="IConnectionListener"/>.
        /// </summary>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection AcceptConnection()
        {
            // Ownership of the accepted socket passes to the returned SocketConnection.
            return new SocketConnection(GetNextConnection());
        }

        /// <summary>
        /// Ends an asynchronous operation which allows for accepting of incoming <see cref="IConnection"/> instances.
        /// </summary>
        /// <param name="result">The <see cref="IAsyncResult"/> returned from the initial call to <see cref="BeginAcceptConnection"/>.</param>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection EndAcceptConnection(IAsyncResult result)
        {
            // Pending accepts which complete after disposal are treated as aborted
            if (IsDisposed)
            {
                throw new AcceptAbortedException();
            }

            // Errors from EndAccept are not translated here, unlike the synchronous path through
            // GetNextConnection.
            return new SocketConnection(_socket.EndAccept(result));
        }
        
        /// <summary>
        /// Polls this <see cref="IConnectionListener"/> for events.
        /// </summary>
        /// <param name="microseconds">The number of microseconds to poll for.</param>
        /// <param name="mode">The <see cref="SelectMode"/> to apply.</param>
        /// <returns>A <see cref="Boolean"/> indicating the status of the specified event.</returns>
        public Boolean Poll(Int32 microseconds, SelectMode mode)
        {
            // With SelectRead this is true when a client is waiting, so a caller can check before
            // a blocking AcceptConnection. A connection already parked in _next is not reflected
            // in the result.
            return _socket.Poll(microseconds, mode);
        }

        /// <summary>
        /// Gets the <see cref="Socket"/> behind the current <see cref="ISocketProvider"/>.
        /// </summary>
        Socket ISocketProvider.Socket
        {
            get
            {
                return _socket;
            }
        }
    }
}
