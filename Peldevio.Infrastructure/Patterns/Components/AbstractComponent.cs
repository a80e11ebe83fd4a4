/*
 * Base class for components that reach shared services through an IServiceSite. The parameterless
 * constructor gives each component its own private site, whose service container is shared with
 * nothing. Passing a site instead lets several components use one container. Services exposes that
 * site's container as a plain IServiceProvider for lookups.
 */
namespace Peldevio.Infrastructure.Patterns.Components
{
    using System;
    using System.Collections.Generic;
    using Disposal;

    /// <summary>
    /// Provides the base contract for objects in a "component" paradigm.
    /// </summary>
    public abstract class AbstractComponent : AbstractDisposable, IComponent
    {
        /// <summary>
        /// Set once at construction; both Services and ServiceSite read through it.
        /// </summary>
        private readonly IServiceSite _serviceSite;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractComponent"/> type.
        /// </summary>
        protected AbstractComponent()
            : this(new TransientServiceSite())
        {
            // The private site belongs to this component alone, so it goes with it.
            Disposed += (sender, args) => ((IDisposable) _serviceSite).Dispose();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractComponent"/> type with the specified <see cref="IServiceSite"/>.
        /// </summary>
        /// <param name="serviceSite">The <see cref="IServiceSite"/> to apply to this instance.</param>
        protected AbstractComponent(IServiceSite serviceSite)
        {
            this._serviceSite = serviceSite;
            // The site keeps its components, and disposes them with itself.
            var components = serviceSite.Components as ICollection<IComponent>;
            if (components != null) components.Add(this);
        }

        /// <summary>
        /// Gets the <see cref="IServiceProvider"/> which provides access to service lookups for other components.
        /// </summary>
        public IServiceProvider Services
        {
            get
            {
                // Goes to the site on every call, so this always returns the site's current
                // container.
                return _serviceSite.Services;
            }
        }

        /// <summary>
        /// Gets the <see cref="IServiceSite"/> which provides access to services and components for the current <see cref="IComponent"/> instance.
        /// </summary>
        public IServiceSite ServiceSite
        {
            get
            {
                return _serviceSite;
            }
        }

        /// <summary>
        /// Provides for the dynamic creation of a <see cref="IServiceSite"/>.
        /// </summary>
        private sealed class TransientServiceSite : AbstractServiceSite
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TransientServiceSite"/> type.
            /// </summary>
            public TransientServiceSite()
            {
            }
        }
    }
}
