using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.Patterns.Services
{
    /// <summary>
    /// Used to represent an exception that occurred while trying to resolve
    /// a service dependency.
    /// </summary>
    [Serializable]
    public sealed class ServiceResolutionException : Exception
    {
        /// <summary>
        /// Initializes the exception.
        /// </summary>
        /// <param name="serviceType">The type of the service that failed to resolve.</param>
        public ServiceResolutionException(Type serviceType)
            : base("Could not resolve a service of the specified type: " + serviceType) { }

        #region Serialization Boilerplate
        public ServiceResolutionException(SerializationInfo info, StreamingContext context) :
            base(info, context) { }
        #endregion
    }
}
