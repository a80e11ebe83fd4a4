/*
 * Creates outgoing connections by building a fresh Socket from the stored SocketCreationOptions
 * and connecting it to the requested endpoint, either synchronously or through BeginConnect and
 * EndConnect. The asynchronous path stores the socket itself as the IAsyncResult state, so
 * EndBuildConnection can recover it and wrap it in a SocketConnection, which then owns it. Socket
 * errors are rethrown as NetworkException. The factory keeps no sockets of its own, so disposing
 * it releases nothing.
 */
namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using Patterns.Disposal;

    /// <summary>
    /// Provides an implementation of <see cref="IConnectionFactory"/> which ties into the .NET <see cref="Socket"/> type.
    /// </summary>
    public sealed class SocketConnectionFactory : AbstractDisposable, IConnectionFactory
    {
        /// <summary>
        /// Set once at construction, so every socket this factory makes uses the same address
        /// family, socket type and protocol.
        /// </summary>
        private readonly SocketCreationOptions _creationOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketConnectionFactory"/> type.
        /// </summary>
        /// <param name="creationOptions">A <see cref="SocketCreationOptions"/> describing how to construct new sockets.</param>
        public SocketConnectionFactory(SocketCreationOptions creationOptions)
        {
            _creationOptions = creationOptions;
        }

        /// <summary>
        /// Creates a socket instance using the specified creation options.
        /// </summary>
        /// <param name="creationOptions">The <see cref="SocketCreationOptions"/> to utilize.</param>
        /// <returns>A <see cref="Socket"/>.</returns>
        private static Socket CreateSocket(SocketCreationOptions creationOptions)
        {
            // Makes a new, unconnected socket on each call. A family, type or protocol the
            // platform cannot support raises SocketException, which the callers turn into
            // NetworkException.
            return new Socket(creationOptions.AddressFamily, creationOptions.SocketType, creationOptions.ProtocolType);
        }

        /// <summary>
        /// Releases the managed resources associated with this type.
        /// </summary>
        /// <param name="managed"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(Boolean managed)
        {
            // Nothing to do here
        }

        /// <summary>
        /// Begins an operation which builds an <see cref="IConnection"/> for the specified endpoint.
        /// </summary>
        /// <param name="remoteEndpoint">The <see cref="EndPoint"/> to build the connection for.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate to invoke when the operation completes.</param>
        /// <returns>An <see cref="IAsyncResult"/> representing the pending operation.</returns>
        public IAsyncResult BeginBuildConnection(EndPoint remoteEndpoint, AsyncCallback callback)
        {
            try
            {
                var socket = CreateSocket(_creationOptions);
                // The socket travels as the async state, so the caller's callback has no state
                // object of its own. The result's AsyncState is this socket, which
                // EndBuildConnection depends on.
                return socket.BeginConnect(remoteEndpoint, callback, socket);
            }
            catch (SocketException ex)
            {
                throw new NetworkException("An error occurred whilst instantiating asynchronously a SocketConnection", ex);
            }
        }

        /// <summary>
        /// Synchronously builds an <see cref="IConnection"/> to the specified endpoint.
        /// </summary>
        /// <param name="remoteEndpoint">The <see cref="EndPoint"/> to build the connection to.</param>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection BuildConnection(EndPoint remoteEndpoint)
        {
            Socket socket = null;
            try
            {
                socket = CreateSocket(_creationOptions);
                // Blocks until the connection is made or fails; a failure lands in the catch
                // below.
                socket.Connect(remoteEndpoint);
                return new SocketConnection(socket);
            }
            catch (SocketException ex)
            {
                if (socket != null) socket.Dispose();
                throw new NetworkException("An error occurred whilst instantiating a SocketConnection", ex);
            }
        }

        /// <summary>
        /// Ends an asynchronous operation which builds an <see cref="IConnection"/>.
        /// </summary>
        /// <param name="result">The <see cref="IAsyncResult"/> returned from the initial call to <see cref="BeginBuildConnection"/>.</param>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection EndBuildConnection(IAsyncResult result)
        {
            try
            {
                // Only a result from a SocketConnectionFactory's BeginBuildConnection carries a
                // Socket here. Any other IAsyncResult makes this cast throw InvalidCastException,
                // which is not wrapped.
                var socket = (Socket)result.AsyncState;
                // Blocks until the connect attempt finishes and rethrows a connect failure as
                // SocketException.
                socket.EndConnect(result);
                return new SocketConnection(socket);
            }
            catch (SocketException ex)
            {
                ((Socket)result.AsyncState).Dispose();
                throw new NetworkException("An error occurred whilst instantiating asynchronously a SocketConnection", ex);
            }
        }
    }
}
