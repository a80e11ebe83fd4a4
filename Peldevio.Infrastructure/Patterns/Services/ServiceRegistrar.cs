using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Patterns.Services
{
    /// <summary>
    /// A service container that allows registration and lookup of services and dependencies.
    /// </summary>
    public sealed class ServiceRegistrar : AbstractDisposable, IServiceContainer
    {
        /// <summary>
        /// Represents the state of a registrar hash-table entry.
        /// </summary>
        private sealed class RegistrarEntry
        {
            private object _instance;

            private readonly ServiceCreatorCallback _creatorCallback;
            private readonly Type _serviceType;
            private readonly IServiceContainer _parentContainer;

            public RegistrarEntry(object instance)
            {
                _instance = instance;
            }

            public RegistrarEntry(ServiceCreatorCallback creatorCallback, Type serviceType, IServiceContainer parentContainer)
            {
                _creatorCallback = creatorCallback;
                _serviceType = serviceType;
                _parentContainer = parentContainer;
            }

            public bool IsInstantiated
            {
                get { return _instance != null; }
            }

            public object Instance
            {
                get
                {
                    if (!IsInstantiated)
                        _instance = _creatorCallback(_parentContainer, _serviceType);

                    return _instance;
                }
            }
        }

        private readonly bool _autoDisposeServices;
        private readonly Dictionary<Type, RegistrarEntry> _entries = new Dictionary<Type, RegistrarEntry>(); 
        
        /// <summary>
        /// Initializes the registrar.
        /// </summary>
        /// <param name="parentContainer">The parent container to delegate requests to for this container.</param>
        /// <param name="autoDisposeServices">Whether or not to dispose of services when this container is disposed of.</param>
        public ServiceRegistrar(IServiceContainer parentContainer = null, bool autoDisposeServices = true)
        {
            _autoDisposeServices = autoDisposeServices;
            ParentContainer = parentContainer;
        }

        /// <summary>
        /// The underlying parent container for this container.
        /// </summary>
        public IServiceContainer ParentContainer
        {
            get; set;
        }

        /// <summary>
        /// Ensures that the specified service is not already registered in the container.
        /// </summary>
        /// <param name="serviceType">The type of service to check.</param>
        /// <exception cref="InvalidOperationException">
        /// The specified service type has already been registered with the container.
        /// </exception>
        private void EnsureNotRegistered(Type serviceType)
        {
            if (_entries.ContainsKey(serviceType))
                throw new InvalidOperationException("The specified service type is already registered: " + serviceType);
        }

        /// <summary>
        /// Disposes of all the services registered within this container.
        /// </summary>
        /// <param name="managed">True if called from <see cref="Dispose()"/>, otherwise false if called from the finalizer.</param>
        protected override void Dispose(bool managed)
        {
            if (managed)
            {
                if (!_autoDisposeServices)
                    return;

                // Purge all active service instances.
                foreach (var entry in _entries)
                {
                    // Does this service actually define IDisposable?
                    // NOTE: We don't want to instantiate the service just to get rid of it, so only track active services.
                    if (entry.Value.IsInstantiated && entry.Value.Instance is IDisposable)
                        (entry.Value.Instance as IDisposable).Dispose();
                }
                _entries.Clear();
            }
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the
        /// type of service object to get.</param>
        /// <returns>
        /// A service object of type serviceType.
        /// -or-
        /// null if there is no service object of type serviceType.
        /// </returns>
        public object GetService(Type serviceType)
        {
            if (_entries.ContainsKey(serviceType))
                return _entries[serviceType].Instance;
         
            if (ParentContainer != null)
                return ParentContainer.GetService(serviceType);

            return null;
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
        /// <exception cref="InvalidOperationException">
        /// The specified service type has already been registered with the container.
        /// </exception>
        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            if (promote && ParentContainer != null)
                ParentContainer.AddService(serviceType, serviceInstance, true);
            else
            {
                EnsureNotRegistered(serviceType);
                _entries.Add(serviceType, new RegistrarEntry(serviceInstance));
            }
        }

        /// <summary>
        /// Adds the specified service to the service container.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="creatorCallback">A callback object that is used to create the service.
        /// This allows a service to be declared as available,
        /// but delays the creation of the object until the service is requested.</param>
        public void AddService(Type serviceType, ServiceCreatorCallback creatorCallback)
        {
            AddService(serviceType, creatorCallback, false);
        }

        /// <summary>
        /// Adds the specified service to the service container, and optionally
        /// promotes it to any parent service containers.
        /// </summary>
        /// <param name="serviceType">The type of service to add.</param>
        /// <param name="creatorCallback">A callback object that is used to create the service.
        /// This allows a service to be declared as available,
        /// but delays the creation of the object until the service is requested.</param>
        /// <param name="promote">true if this service should be added to any
        /// parent service containers; otherwise, false.</param>
        /// <exception cref="InvalidOperationException">
        /// The specified service type has already been registered with the container.
        /// </exception>
        public void AddService(Type serviceType, ServiceCreatorCallback creatorCallback, bool promote)
        {
            if (promote && ParentContainer != null)
                ParentContainer.AddService(serviceType, creatorCallback, true);
            else
            {
                EnsureNotRegistered(serviceType);
                _entries.Add(serviceType, new RegistrarEntry(creatorCallback, serviceType, this));
            }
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
        public void RemoveService(Type serviceType, bool promote)
        {
            if (promote && ParentContainer != null)
                ParentContainer.RemoveService(serviceType, true);
            else if (_entries.ContainsKey(serviceType))
                _entries.Remove(serviceType);
        }
    }
}
