/*
 * Adapts an already connected .NET Socket to IConnection, offering blocking and asynchronous send
 * and receive, timeouts, polling and endpoint queries. Every I/O call forwards to the socket with
 * SocketFlags.None and turns ObjectDisposedException and SocketException into NetworkException.
 * The one exception is that synchronous Send and Read report a WouldBlock error as zero bytes.
 * Disposal goes through an IDisposable token rather than the socket: the public constructor
 * supplies the nested SocketDisposeToken, which shuts the socket down in both directions and then
 * disposes it, while the internal constructor lets other library code pass a different token. The
 * raw socket stays reachable through the explicit ISocketProvider.Socket property.
 */
namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using Patterns.Disposal;

    /// <summary>
    /// Provides an implementation of <see cref="IConnection"/> which ties into the .NET <see cref="Socket"/> type.
    /// </summary>
    public sealed class SocketConnection : AbstractDisposable, ISocketProvider, IConnection
    {
        /// <summary>
        /// The only cleanup this class performs. _socket itself is never disposed directly here, so
        /// whatever this token does decides what happens to the socket.
        /// </summary>
        private readonly IDisposable _disposeToken;
        private readonly Socket _socket;

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketConnection"/> type.
        /// </summary>
        /// <param name="socket">The underlying <see cref="Socket"/> object behind this <see cref="SocketConnection"/>.</param>
        public SocketConnection(Socket socket)
            : this(socket, new SocketDisposeToken(socket))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SocketConnection"/> type.
        /// </summary>
        /// <param name="socket">The underlying <see cref="Socket"/> object behind this <see cref="SocketConnection"/>.</param>
        /// <param name="disposeToken">The <see cref="IDisposable"/> token to use for disposing of this <see cref="SocketConnection"/>.</param>
        internal SocketConnection(Socket socket, IDisposable disposeToken)
        {
            // Stored as given. The factory and the listener hand over sockets only after Connect,
            // EndConnect, Accept or EndAccept, so the connection assumes the socket is already
            // connected.
            _socket = socket;
            _disposeToken = disposeToken;
        }

        /// <summary>
        /// Gets or sets a <see cref="Boolean"/> value indicating whether or not this <see cref="SocketConnection"/> blocks on send/receive calls.
        /// </summary>
        public Boolean Blocking
        {
            get
            {
                return _socket.Blocking;
            }
            set
            {
                // Setting false makes a synchronous Send or Read that cannot finish at once fail
                // with SocketError.WouldBlock, which those methods turn into a return value of 0.
                _socket.Blocking = value;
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
                // Only the token is disposed. With the public constructor this runs
                // SocketDisposeToken.Dispose, which swallows shutdown errors, so disposing a
                // connection whose peer is already gone does not throw.
                _disposeToken.Dispose();
            }
        }

        /// <summary>
        /// Gets a <see cref="String"/> representation of the current <see cref="SocketConnection"/>.
        /// </summary>
        /// <returns>A <see cref="String"/>.</returns>
        public override String ToString()
        {
            // Checked first because reading LocalEndPoint or RemoteEndPoint of a disposed socket
            // throws ObjectDisposedException.
            if (IsDisposed)
            {
                return "Disposed Socket connection.";
            }

            return "Socket connection: {0} <-> {1}".F(LocalEndpoint, RemoteEndpoint);
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> indicating if this <see cref="SocketConnection"/> is currently connected.
        /// </summary>
        public Boolean IsConnected
        {
            get
            {
                // Socket.Connected reflects the state as of the most recent I/O operation, so it
                // can stay true after the peer has gone until a send or receive fails. The
                // IsDisposed test makes this false immediately after disposal.
                return _socket.Connected && !IsDisposed;
            }
        }

        /// <summary>
        /// Gets an unsigned <see cref="UInt32"/> describing how many bytes are available to read.
        /// </summary>
        public UInt32 BytesAvailable
        {
            get
            {
                // A disposed connection reports 0 instead of throwing, so polling loops can read
                // this property without guarding against disposal.
                if (IsDisposed)
                {
                    return 0;
                }

                try
                {
                    // Socket.Available is a non-negative Int32, so the cast to UInt32 never
                    // changes the value.
                    return (UInt32)_socket.Available;
                }
                catch (ObjectDisposedException)
                {
                    // Connection closed before it could be operated upon.
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="TimeSpan"/> representing how long to wait for a send operation to succeed.
        /// </summary>
        public TimeSpan SendTimeout
        {
            get
            {
                // The socket stores the timeout as an Int32 of milliseconds, which the
                // Milliseconds extension turns into a TimeSpan; 5000 becomes 00:00:05. Socket
                // treats 0 and -1 as no timeout, so those come back as TimeSpan.Zero and minus one
                // millisecond.
                return _socket.SendTimeout.Milliseconds();
            }
            set
            {
                // The cast truncates TotalMilliseconds, so 1.5 seconds becomes 1500 and 0.9 ms
                // becomes 0, which the socket takes as no timeout.
                _socket.SendTimeout = (Int32)value.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="TimeSpan"/> representing how long to wait for a receive operation to succeed.
        /// </summary>
        public TimeSpan ReceiveTimeout
        {
            get
            {
                // Same conversion as SendTimeout. The socket applies this timeout to the
                // synchronous Read only, not to BeginRead.
                return _socket.ReceiveTimeout.Milliseconds();
            }
            set
            {
                _socket.ReceiveTimeout = (Int32)value.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Begins an operation to send data utilizing the current <see cref="SocketConnection"/>.
        /// </summary>
        /// <param name="buffer">A <see cref="Byte"/> array to send.</param>
        /// <param name="offset">A <see cref="Int32"/> describing where to start the sent data within <paramref name="buffer"/>.</param>
        /// <param name="count">A <see cref="Int32"/> describing how many bytes to send in <paramref name="buffer"/>.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate to invoke when the operation has completed.</param>
        /// <param name="state">A <see cref="Object"/> that represents the state to be passed through an asynchronous operation.</param>
        /// <returns>An <see cref="IAsyncResult"/> representing the pending operation.</returns>
        public IAsyncResult BeginSend(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                // Socket.BeginSend validates buffer, offset and count itself and throws
                // ArgumentNullException or ArgumentOutOfRangeException, which are not wrapped.
                // When the callback fires, EndSend must be called with the returned IAsyncResult.
                return _socket.BeginSend(buffer, offset, count, SocketFlags.None, callback, state);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Synchronously sends data utilizing the current <see cref="SocketConnection"/>.
        /// </summary>
        /// <param name="buffer">A <see cref="Byte"/> array to send.</param>
        /// <param name="offset">A <see cref="Int32"/> describing where to start the sent data within <paramref name="buffer"/>.</param>
        /// <param name="count">A <see cref="Int32"/> describing how many bytes to send in <paramref name="buffer"/>.</param>
        /// <returns>An <see cref="Int32"/> describing how many bytes were sent.</returns>
        public Int32 Send(Byte[] buffer, Int32 offset, Int32 count)
        {
            try
            {
                // The returned count can be lower than count, so a caller that must send
                // everything repeats the call with the remaining range.
                return _socket.Send(buffer, offset, count, SocketFlags.None);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                // In some cases, such as nonblocking sockets, WouldBlock is valid
                if (ex.SocketErrorCode == SocketError.WouldBlock)
                {
                    // 0 here means nothing was sent yet and the same range should be retried. For
                    // example, retry after Poll with SelectMode.SelectWrite reports the socket
                    // writable.
                    return 0;
                }

                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Ends an asynchronous send operation.
        /// </summary>
        /// <param name="result">An <see cref="IAsyncResult"/> obtained from an earlier call to <see cref="BeginSend"/>.</param>
        /// <returns>An <see cref="Int32"/> describing how many bytes were sent.</returns>
        public Int32 EndSend(IAsyncResult result)
        {
            try
            {
                // Blocks until the send started by BeginSend completes, then returns its byte
                // count. A result from another socket makes Socket.EndSend throw
                // ArgumentException, which is not wrapped.
                return _socket.EndSend(result);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Begins an operation to receive data utilizing the current <see cref="SocketConnection"/>.
        /// </summary>
        /// <param name="buffer">A <see cref="Byte"/> array to receive into.</param>
        /// <param name="offset">A <see cref="Int32"/> describing where to start the received data within <paramref name="buffer"/>.</param>
        /// <param name="count">A <see cref="Int32"/> describing how many bytes to receive into <paramref name="buffer"/>.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate to invoke when the operation has completed.</param>
        /// <param name="state">A <see cref="Object"/> that represents the state to be passed through an asynchronous operation.</param>
        /// <returns>An <see cref="IAsyncResult"/> representing the pending operation.</returns>
        public IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                // Same pattern as BeginSend; completion is collected with EndRead on this
                // connection.
                return _socket.BeginReceive(buffer, offset, count, SocketFlags.None, callback, state);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Synchronously receives data utilizing the current <see cref="SocketConnection"/>.
        /// </summary>
        /// <param name="buffer">A <see cref="Byte"/> array to receive into.</param>
        /// <param name="offset">A <see cref="Int32"/> describing where to start the received data within <paramref name="buffer"/>.</param>
        /// <param name="count">A <see cref="Int32"/> describing how many bytes to receive in <paramref name="buffer"/>.</param>
        /// <returns>An <see cref="Int32"/> describing how many bytes were received.</returns>
        public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
        {
            try
            {
                // Socket.Receive also returns 0 when the peer has closed its side. On a
                // non-blocking socket, a 0 from this method can therefore mean either no data yet
                // or end of stream.
                return _socket.Receive(buffer, offset, count, SocketFlags.None);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                // In some cases, such as nonblocking sockets, WouldBlock is valid
                if (ex.SocketErrorCode == SocketError.WouldBlock)
                {
                    return 0;
                }

                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Ends an asynchronous receive operation.
        /// </summary>
        /// <param name="result">An <see cref="IAsyncResult"/> obtained from an earlier call to <see cref="BeginRead"/>.</param>
        /// <returns>An <see cref="Int32"/> describing how many bytes were received.</returns>
        public Int32 EndRead(IAsyncResult result)
        {
            try
            {
                // Returns 0 when the peer closed the connection before any data arrived.
                return _socket.EndReceive(result);
            }
            catch (ObjectDisposedException)
            {
                throw new NetworkException("The socket has been disposed.");
            }
            catch (SocketException ex)
            {
                throw new NetworkException("An internal socket error has occurred", ex);
            }
        }

        /// <summary>
        /// Gets the local <see cref="EndPoint"/> on which this <see cref="SocketConnection"/> is bound.
        /// </summary>
        public EndPoint LocalEndpoint
        {
            // Read live from the socket on each call and not translated into NetworkException;
            // after disposal this throws ObjectDisposedException.
            get
            {
// ReSharper disable PossibleNullReferenceException
                return _socket.LocalEndPoint;
// ReSharper restore PossibleNullReferenceException
            }
        }

        /// <summary>
        /// Gets the remote <see cref="EndPoint"/> to which this <see cref="SocketConnection"/> is connected.
        /// </summary>
        public EndPoint RemoteEndpoint
        {
            get
            {
// ReSharper disable PossibleNullReferenceException
                return _socket.RemoteEndPoint;
// ReSharper restore PossibleNullReferenceException
            }
        }

        /// <summary>
        /// Polls this <see cref="SocketConnection"/> for events.
        /// </summary>
        /// <param name="microseconds">The number of microseconds to poll for.</param>
        /// <param name="mode">The <see cref="SelectMode"/> to apply.</param>
        /// <returns>A <see cref="Boolean"/> indicating the status of the specified event.</returns>
        public Boolean Poll(Int32 microseconds, SelectMode mode)
        {
            // A negative microseconds value waits indefinitely. With SelectRead the result is also
            // true when the connection was closed or reset, not only when data is waiting.
            return _socket.Poll(microseconds, mode);
        }

        /// <summary>
        /// Gets the <see cref="Socket"/> behind the current <see cref="ISocketProvider"/>.
        /// </summary>
        Socket ISocketProvider.Socket
        {
            get
            {
                // Gives raw access to the socket. Operations done through it bypass the
                // NetworkException translation and the IsDisposed checks of this class.
                return _socket;
            }
        }

        /// <summary>
        /// Provides an <see cref="IDisposable"/> implementation which handles disposal of the socket.
        /// </summary>
        private sealed class SocketDisposeToken : IDisposable
        {
            /// <summary>
            /// The token holds only this socket and keeps no flag, so calling Dispose twice repeats
            /// both the shutdown and the disposal.
            /// </summary>
            private readonly Socket _socket;

            /// <summary>
            /// Initializes a new instance of the <see cref="SocketDisposeToken"/> type.
            /// </summary>
            /// <param name="socket">The <see cref="Socket"/> to dispose.</param>
            public SocketDisposeToken(Socket socket)
            {
                _socket = socket;
            }

            /// <summary>
            /// Releases all unmanaged resources held by this instance.
            /// </summary>
            public void Dispose()
            {
                // Shutdown comes first so queued outgoing data can leave and the peer is told the
                // connection is closing before the handle is released.
                try
                {
                    // Unfortunately this can throw exceptions for which we cannot protect against without more caller information
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                finally
                {
                    // Runs even when Shutdown threw, for example on a socket that was never
                    // connected or was already closed. SafeDispose also ignores errors raised
                    // while disposing.
                    _socket.SafeDispose();
                }
            }
        }
    }
}
