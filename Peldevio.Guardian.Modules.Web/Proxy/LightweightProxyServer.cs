/*
 * Runs a filtering HTTP proxy. It accepts TCP clients, parses each request head, refuses filtered
 * URIs with a 404, and opens a connection to the resolved host. The rewritten head and any bytes
 * read past it go to that host, and then two asynchronous pipes copy bytes in each direction until
 * either side closes. Each pipe owns one buffer and keeps only one read or send pending at a time.
 * Closing either pipe disposes both connections. Disposing the server stops accepting but leaves
 * open pipes running.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using Common.Logging;

using Peldevio.Infrastructure.Collections;
using Peldevio.Infrastructure.IO;
using Peldevio.Infrastructure.IO.Networking;
using Peldevio.Infrastructure.IO.Networking.Connections;
using Peldevio.Infrastructure.IO.Networking.Connections.Sockets;
using Peldevio.Infrastructure.IO.Networking.Utilities;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    // http://www.w3.org/Protocols/rfc2616/rfc2616.html
    internal sealed class LightweightProxyServer : AbstractDisposable
    {
        private static readonly ILog __logger = LogManager.GetLogger(typeof(LightweightProxyServer));
        private readonly IFilteringDelegate _filteringDelegate;
        private readonly SocketConnectionFactory _connectionFactory;
        private readonly SocketConnectionListener _connectionListener;
        /// <summary>
        /// Set by Dispose and read from accept callbacks on other threads, so it is volatile.
        /// </summary>
        private volatile bool _isTerminating;

        private static readonly SocketCreationOptions __socketCreationOptions = SocketCreationOptions.TcpIp4;
        /// <summary>
        /// Static, so every server instance shares one DNS cache and resolver.
        /// </summary>
        private static readonly DnsCache __endpointCache = new DnsCache(TimeSpan.FromMinutes(5));
        private static readonly IEndpointResolver __endpointResolver = new DnsEndpointResolver(__endpointCache);

        public LightweightProxyServer(EndPoint endpoint, IFilteringDelegate filteringDelegate)
        {
            _filteringDelegate = filteringDelegate;
            
            _connectionFactory = new SocketConnectionFactory(__socketCreationOptions);
            _connectionListener = new SocketConnectionListener(endpoint, __socketCreationOptions, 50);

            // Listening starts in the constructor, and only one accept is pending at a time.
            _connectionListener.BeginAcceptConnection(OnConnectionAccepted, null);
        }

        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event Action<Exception> UnhandledException = a => { };

        /// <summary>
        /// Re-arms the accept before proxying, so the next client can connect while this one is
        /// parsed and connected, which runs synchronously on this callback thread.
        /// </summary>
        private void OnConnectionAccepted(IAsyncResult result)
        {
            try
            {
                IConnection clientConnection = _connectionListener.EndAcceptConnection(result);

                try
                {
                    if (!_isTerminating)
                        _connectionListener.BeginAcceptConnection(OnConnectionAccepted, null);
                }
                catch (Exception acceptException)
                {
                    // With no pending accept, the listener takes no more clients, so the failure
                    // is raised as an event as well as logged.
                    __logger.Fatal("The socket connection listener failed to start an asynchronous accept. The proxy server will no longer function.", acceptException);
                    UnhandledException(acceptException);

                    return;
                }

                BeginProxy(clientConnection);
            }
            catch (Exception ex)
            {
                // Errors after Dispose come from the closed listener and are dropped without
                // logging.
                if (_isTerminating)
                    return;

                __logger.Error("An error occurred whilst accepting a socket connection.", ex);
            }
        }

        /// <summary>
        /// Handles one client from its first bytes until the two pipes are started. HttpException
        /// results are answered on the client connection. Any other failure disposes the client,
        /// and the service connection too if it was already open.
        /// </summary>
        private void BeginProxy(IConnection clientConnection)
        {
            var buffer = new byte[4096];

            try
            {
                int read = 0, count;

                // Reads until the headers are whole, growing the buffer when they fill it.
                while ((count = clientConnection.Read(buffer, read, buffer.Length - read)) > 0)
                {
                    read += count;
                    if (Encoding.ASCII.GetString(buffer, 0, read).Contains("\r\n\r\n")) break;
                    if (read == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
                }

                if (read > 0)
                {
                    // The stream covers only the bytes read, so an incomplete head makes the
                    // parser hit the end of the stream and return false.
                    using (var stream = new MemoryStream(buffer, 0, read, false, false))
                    {
                        HttpRequest request;

                        if (!HttpParser.TryParseRequest(stream, out request))
                        {
                            clientConnection.SafeDispose();
                            return;
                        }

                        HttpHeaders headers = request.Headers;

                        // The Proxy-Connection value moves to Connection, so the target server
                        // sees a standard header.
                        if (headers.ContainsKey("Proxy-Connection"))
                        {
                            headers["Connection"] = headers["Proxy-Connection"];
                            headers.Remove("Proxy-Connection");
                        }

                        // When a Connection header is present, it is forced to close, so the
                        // server ends the connection after one response. A request without one is
                        // forwarded unchanged.
                        if (headers.ContainsKey("Connection"))
                            headers["Connection"] = "close";

                        if (_filteringDelegate.IsFiltered(request.RequestUri))
                        {
                            __logger.Debug("The filtering delegate is reporting that " + request.RequestUri + " is filtered.");

                            // Caught below, where a 404 is written to the client and the client
                            // connection is disposed.
                            throw HttpException.NotFound;
                        }

                        var context = new RequestContext(request);
                        EndPoint endpoint = __endpointResolver.ResolveUri(request.RequestUri);

                        __logger.Trace("Received " + request.Method + " request for " + request.Host + " ( " + endpoint + " ) ");

                        IConnection serviceConnection = _connectionFactory.BuildConnection(endpoint);

                        try
                        {
                            request.WriteTo(serviceConnection);

                            // Names are crosswise: serviceBuffer carries client-to-service data
                            // and clientBuffer carries service-to-client data.
                            var serviceBuffer = new byte[2048];
                            var clientBuffer = new byte[8192];

                            var clientToService = new PipeContext(serviceBuffer, clientConnection, serviceConnection);
                            var serviceToClient = new PipeContext(clientBuffer, serviceConnection, clientConnection);

                            context.AddPipeContext(clientToService);
                            context.AddPipeContext(serviceToClient);

                            // The parser stopped at the end of the head, so stream.Position is
                            // where the body starts. For example, if 600 bytes were read and the
                            // head was 450, the other 150 are sent before piping begins.
                            int remaining = (int) (read - stream.Position);

                            if (remaining > 0)
                                serviceConnection.SendAll(buffer, (int) stream.Position, remaining);

                            // Each read uses its own pipe's buffer and context, so the two
                            // directions never share memory.
                            clientConnection.BeginRead(serviceBuffer, 0, serviceBuffer.Length, OnDataReceived, clientToService);
                            serviceConnection.BeginRead(clientBuffer, 0, clientBuffer.Length, OnDataReceived, serviceToClient);
                        }
                        catch (Exception)
                        {
                            // Only the service side is disposed here. The rethrow lets the outer
                            // handlers dispose the client.
                            serviceConnection.SafeDispose();
                            throw;
                        }
                    }
                }
                else
                {
                    clientConnection.SafeDispose();
                }
            }
            catch (HttpException httpException)
            {
                try
                {
                    try
                    {
                        // A failure to send the error response is ignored, since the client is
                        // disposed next in either case.
                        httpException.WriteTo(clientConnection);
                    }
                    catch (Exception)
                    {

                    }
                }
                finally
                {
                    clientConnection.SafeDispose();
                }
            }
            catch (Exception ex)
            {
                __logger.Trace("An error occurred whilst establishing a new proxy connection.", ex);
                clientConnection.SafeDispose();
            }
        }

        /// <summary>
        /// Groups the two pipes of one proxied request, so disposing it disposes both.
        /// </summary>
        private sealed class RequestContext : AbstractDisposable
        {
            private readonly HttpRequest _request;
            private readonly IRepository<PipeContext> _pipes = new Repository<PipeContext>();

            internal RequestContext(HttpRequest request)
            {
                _request = request;
            }

            internal void AddPipeContext(PipeContext context)
            {
                _pipes.Track(context);
            }

            protected override void Dispose(bool managed)
            {
                if (!managed)
                    return;

                _pipes.DisposeAndClear();
            }
        }

        /// <summary>
        /// One direction of a proxied exchange. Its Dispose closes both connections, so the end of
        /// either direction also ends the other.
        /// </summary>
        private sealed class PipeContext : AbstractDisposable
        {
            public readonly byte[] Buffer;
            public readonly IConnection Source;
            public readonly IConnection Destination;

            public PipeContext(byte[] buffer, IConnection source, IConnection destination)
            {
                Buffer = buffer;
                Source = source;
                Destination = destination;
            }

            protected override void Dispose(bool managed)
            {
                if (!managed)
                    return;

                Source.SafeDispose();
                Destination.SafeDispose();
            }
        }

        /// <summary>
        /// Completes one read. It then sends the bytes and starts the next read only after the send
        /// finishes, so the buffer is not overwritten while a send is still using it.
        /// </summary>
        private static void OnDataReceived(IAsyncResult result)
        {
            var context = (PipeContext) result.AsyncState;
            IConnection source = context.Source;
            IConnection destination = context.Destination;
            byte[] buffer = context.Buffer;

            try
            {
                // Read N bytes from the sender.
                var read = source.EndRead(result);

                // If everything has gone well...
                if (read > 0)
                {
                    // ..relay the bytes to the destination asynchronously.
                    destination.BeginSend(buffer, 0, read, sendResult =>
                    {
                        try
                        {
                            destination.EndSend(sendResult);

                            // ..keep reading.
                            source.BeginRead(buffer, 0, buffer.Length, OnDataReceived, context);
                        }
                        catch (Exception)
                        {
                            // A failed send or a failed new read closes both connections.
                            context.SafeDispose();
                        }
                    }, null);
                    // Disposal is skipped here because the send callback either keeps the pipe
                    // going or disposes it.
                    return;
                }

                // If the source connection was closed, we'll
                // release the source and destination connections.

                context.SafeDispose();
            }
            catch (ObjectDisposedException)
            {
                // The other direction may already have disposed these connections, which surfaces
                // here.
                context.SafeDispose();
            }
            catch (NetworkException)
            {
                context.SafeDispose();
            }
        }

        #region Disposal Implementation

        /// <summary>
        /// The flag is set before the listener is closed, so the accept callback this triggers sees
        /// termination and skips logging.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            if (!managed)
                return;

            _isTerminating = true;
            _connectionListener.SafeDispose();
        }

        #endregion
    }
}
