using System;

namespace Peldevio.Infrastructure.Patterns.Services
{
    /// <summary>
    /// Used to check the result of a service before returning it to the
    /// caller, who expects it not to be null since it is not an optional
    /// dependency.
    /// </summary>
    public sealed class CheckedServiceProvider : IServiceProvider
    {
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="serviceProvider">The service provider that this
        /// one should wrap around.</param>
        public CheckedServiceProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Retrieves the service instance from the container or throws an
        /// exception if the service cannot be resolved.
        /// </summary>
        /// <param name="serviceType">The type of the service to resolve.</param>
        /// <returns>The service instance.</returns>
        /// <exception cref="ServiceResolutionException">
        /// The service of the specified type could not be resolved.
        /// </exception>
        public object GetService(Type serviceType)
        {
            var result = _serviceProvider.GetService(serviceType);
            if (result == null)
                throw new ServiceResolutionException(serviceType);

            return result;
        }
    }
}
