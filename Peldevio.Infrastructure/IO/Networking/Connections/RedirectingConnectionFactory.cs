/*
 * Decorates another IConnectionFactory so that every connection request goes to an endpoint chosen
 * by a caller-supplied delegate instead of the one asked for. The synchronous build and the
 * asynchronous begin both pass the requested endpoint through _endpointResolver once and hand the
 * result to the inner factory. The end step needs no resolving, because the IAsyncResult it
 * receives already belongs to the inner factory. The wrapper owns the inner factory and disposes
 * it along with itself.
 */
namespace Peldevio.Infrastructure.IO.Networking.Connections
{
    using System;
    using System.Net;
    using Patterns.Disposal;

    /// <summary>
    /// Provides a connection factory which redirects connection requests to a different endpoint.
    /// </summary>
    public sealed class RedirectingConnectionFactory : AbstractDisposable, IConnectionFactory
    {
        /// <summary>
        /// Maps the requested endpoint to the one actually connected to. It is called once per
        /// BuildConnection or BeginBuildConnection and never on EndBuildConnection, and whatever it
        /// returns, even null, reaches the inner factory unchanged.
        /// </summary>
        private readonly Func<EndPoint, EndPoint> _endpointResolver;
        private readonly IConnectionFactory _innerFactory;

        /// <summary>
        /// Initializes an instance of the <see cref="RedirectingConnectionFactory"/> type.
        /// </summary>
        /// <param name="endpointResolver">The endpoint resolver delegate.</param>
        /// <param name="innerFactory">The underlying <see cref="IConnectionFactory"/> to apply to the redirected endpoint.</param>
        public RedirectingConnectionFactory(Func<EndPoint, EndPoint> endpointResolver, IConnectionFactory innerFactory)
        {
            _endpointResolver = endpointResolver;
            _innerFactory = innerFactory;
        }

        /// <summary>
        /// Releases the managed resources associated with this type.
        /// </summary>
        /// <param name="managed"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(Boolean managed)
        {
            if (managed)
            {
                // SafeDispose skips a null factory and swallows any exception thrown while
                // disposing it, so disposing the wrapper never fails because of the inner factory.
                _innerFactory.SafeDispose();
            }
        }

        /// <summary>
        /// Begins an operation which builds an <see cref="IConnection"/> for the specified endpoint.
        /// </summary>
        /// <param name="remoteEndpoint">The <see cref="EndPoint"/> to build the connection for.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate to invoke when the operation completes.</param>
        /// <returns>An <see cref="IAsyncResult"/> representing the pending operation.</returns>
        public IAsyncResult BeginBuildConnection(EndPoint remoteEndpoint, AsyncCallback callback)
        {
            return _innerFactory.BeginBuildConnection(_endpointResolver.Invoke(remoteEndpoint), callback);
        }

        /// <summary>
        /// Synchronously builds an <see cref="IConnection"/> to the specified endpoint.
        /// </summary>
        /// <param name="remoteEndpoint">The <see cref="EndPoint"/> to build the connection to.</param>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection BuildConnection(EndPoint remoteEndpoint)
        {
            return _innerFactory.BuildConnection(_endpointResolver.Invoke(remoteEndpoint));
        }

        /// <summary>
        /// Ends an asynchronous operation which builds an <see cref="IConnection"/>.
        /// </summary>
        /// <param name="result">The <see cref="IAsyncResult"/> returned from the initial call to <see cref="BeginBuildConnection"/>.</param>
        /// <returns>An <see cref="IConnection"/>.</returns>
        public IConnection EndBuildConnection(IAsyncResult result)
        {
            // The result must come from this instance's BeginBuildConnection, which returned the
            // inner factory's own result object, so it is forwarded untouched.
            return _innerFactory.EndBuildConnection(result);
        }
    }
}
