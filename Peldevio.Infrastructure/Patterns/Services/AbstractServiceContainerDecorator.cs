using System;
using System.ComponentModel.Design;

namespace Peldevio.Infrastructure.Patterns.Services
{
    /// <summary>
    /// Serves as an abstract base class for service registries that want to
    /// decorate the actions of their inner container.
    /// </summary>
    public abstract class AbstractServiceContainerDecorator : IServiceContainer
    {
        private readonly IServiceContainer _innerContainer;

        /// <summary>
        /// Initializes the base decorator.
        /// </summary>
        /// <param name="innerContainer">The service container that this decorator should wrap around.</param>
        protected AbstractServiceContainerDecorator(IServiceContainer innerContainer)
        {
            _innerContainer = innerContainer;
        }

        /// <summary>
        /// Gets the inner container that the decorator is wrapping around.
        /// </summary>
        protected IServiceContainer InnerContainer
        {
            get { return _innerContainer; }
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the
        /// type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType"/>.
        /// -or-
        /// Null if the <see cref="IServiceContainer"/> does
        /// not have a service of the specified type.
        /// </returns>
        public virtual object GetService(Type serviceType)
        {
            return _innerContainer.GetService(serviceType);
        }

        /// <summary>
        /// Adds the specified service to the service container.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="serviceInstance">An instance of the service type to add.
        /// This object must implement or inherit from the
        /// type indicated by the serviceType parameter.</param>
        public void AddService(Type serviceType, object serviceInstance)
        {
            AddService(serviceType, serviceInstance, false);
        }

        /// <summary>
        /// Adds the specified service to the service container, and optionally
        /// promotes the service to any parent service containers.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="serviceInstance">An instance of the service type to add.
        /// This object must implement or inherit from the
        /// type indicated by the serviceType parameter.</param>
        /// <param name="promote">true if this service should be added to any
        /// parent service containers; otherwise, false.</param>
        public virtual void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            _innerContainer.AddService(serviceType, serviceInstance, promote);
        }

        /// <summary>
        /// Adds the specified service to the service container.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="callback">A callback object that is used to create the service.
        /// This allows a service to be declared as available,
        /// but delays the creation of the object until the service is requested.</param>
        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            AddService(serviceType, callback, false);
        }

        /// <summary>
        /// Adds the specified service to the service container, and optionally
        /// promotes it to any parent service containers.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="callback">A callback object that is used to create the service.
        /// This allows a service to be declared as available,
        /// but delays the creation of the object until the service is requested.</param>
        /// <param name="promote">true if this service should be added to any
        /// parent service containers; otherwise, false.</param>
        public virtual void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            _innerContainer.AddService(serviceType, callback, promote);
        }

        /// <summary>
        /// Removes the specified service type from the service container.
        /// </summary>
        /// <param name="serviceType">The type of service to remove.</param>
        public void RemoveService(Type serviceType)
        {
            RemoveService(serviceType, false);
        }

        /// <summary>
        /// Removes the specified service type from the service container.
        /// </summary>
        /// <param name="serviceType">The type of service to remove.</param>
        /// <param name="promote">true to promote this request to any parent service containers.</param>
        public virtual void RemoveService(Type serviceType, bool promote)
        {
            _innerContainer.RemoveService(serviceType, promote);
        }
    }
}
