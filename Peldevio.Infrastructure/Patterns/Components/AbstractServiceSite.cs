/*
 * Base class for a service site that owns a service registrar and a list of components. Derived
 * classes fill Components. On disposal, every component that implements IDisposable is disposed,
 * then the registrar, then the list is emptied. Through IServiceSite the list is exposed only as
 * an IEnumerable; subclasses get the mutable collection.
 */
namespace Peldevio.Infrastructure.Patterns.Components
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using Disposal;
    using Services;

    /// <summary>
    /// Provides the base contract for an <see cref="IServiceSite"/>.
    /// </summary>
    public abstract class AbstractServiceSite : AbstractDisposable, IServiceSite
    {
        private readonly ServiceRegistrar _services;
        private readonly ICollection<IComponent> _components;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractServiceSite"/> type.
        /// </summary>
        protected AbstractServiceSite()
        {
            // A linked list keeps components in insertion order, so disposal runs in the order
            // they were added.
            this._components = new LinkedList<IComponent>();
            // The single container for this site; Services returns this same object unless a
            // subclass overrides the property.
            this._services = new ServiceRegistrar(null, true);
        }

        /// <summary>
        /// Gets the <see cref="IComponent"/>s contained within the current <see cref="IServiceSite"/>.
        /// </summary>
        protected ICollection<IComponent> Components
        {
            get
            {
                return _components;
            }
        }

        /// <summary>
        /// Releases the managed resources associated with this type.
        /// </summary>
        /// <param name="managed"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool managed)
        {
            if (managed)
            {
                // An exception from one component's Dispose stops this loop, leaving later
                // components, the registrar and the clearing undone.
                foreach (var component in _components)
                {
                    if (component is IDisposable)
                    {
                        (component as IDisposable).Dispose();
                    }
                }
                
                // Disposed after the components, so a component that looks up services while
                // disposing still reaches a live registrar.
                _services.Dispose();
                // Cleared last so the site keeps no references to disposed components.
                _components.Clear();
            }
        }

        /// <summary>
        /// Gets the <see cref="IComponent"/>s contained within the current <see cref="IServiceSite"/>.
        /// </summary>
        IEnumerable<IComponent> IServiceSite.Components
        {
            get
            {
                return this.Components;
            }
        }

        /// <summary>
        /// Gets the <see cref="IServiceContainer"/> contained within the current <see cref="IServiceSite"/>.
        /// </summary>
        public virtual IServiceContainer Services
        {
            get
            {
                // Dispose always disposes _services, whatever an override of this property
                // returns.
                return _services;
            }
        }
    }
}
