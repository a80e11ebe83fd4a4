using System;

namespace Peldevio.Infrastructure.Patterns.Services
{
    /// <summary>
    /// Allows a service provider to be layered on top of another provider,
    /// any requests for services that cannot be found are delegated to the
    /// lower tier provider.
    /// </summary>
    public sealed class DelegatingServiceProvider : IServiceProvider
    {
        private readonly IServiceProvider _source;
        private readonly IServiceProvider _delegated;

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="source">The source provider.  It should typically contain
        /// objects that are bootstrapped locally or instance specific.</param>
        /// <param name="delegated">The delegated provider.  Requests that cannot
        /// be resolved from the source provider are forwarded here.</param>
        public DelegatingServiceProvider(IServiceProvider source, IServiceProvider delegated)
        {
            _source = source;
            _delegated = delegated;
        }

        /// <summary>
        /// Retrieves the service instance, first from this provider and failing
        /// that, from an underlying one.
        /// </summary>
        /// <param name="serviceType">The type of the service to resolve.</param>
        /// <returns>The service instance or null if the service cannot be resolved.</returns>
        public object GetService(Type serviceType)
        {
            var result = _source.GetService(serviceType);
            if (result == null)
                return _delegated.GetService(serviceType);

            return result;
        }
    }
}
