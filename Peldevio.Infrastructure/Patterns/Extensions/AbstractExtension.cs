/*
 * Base class for extensions attached to an IExtensibleObject. Attach records the owner in Parent
 * and then calls OnAttached, while Detach calls OnDetached and then clears Parent. Subclasses
 * override only the two hooks.
 */
namespace Peldevio.Infrastructure.Patterns.Extensions
{
    /// <summary>
    /// Provides base functionality for the <see cref="IExtension{T}"/> interface.
    /// </summary>
    /// <typeparam name="T">The type to provide extension functionality for.</typeparam>
    public abstract class AbstractExtension<T> : IExtension<T>
        where T : class, IExtensibleObject<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractExtension{T}"/> type.
        /// </summary>
        protected AbstractExtension()
        {
        }

        /// <summary>
        /// Gets the underlying <typeparamref name="T"/> that contains the current <see cref="IExtension{T}"/>.
        /// </summary>
        public T Parent { get; private set; }

        /// <summary>
        /// Performs some operation when the current <see cref="IExtension{T}"/> has been attached.
        /// </summary>
        /// <param name="owner">The newly owning <typeparamref name="T"/>.</param>
        protected virtual void OnAttached(T owner)
        {
        }

        /// <summary>
        /// Performs some operation when the <typeparamref name="T"/> this <see cref="IExtension{T}"/> was attached to has been detached.
        /// </summary>
        /// <param name="owner">The <typeparamref name="T"/> being detatched.</param>
        protected virtual void OnDetached(T owner)
        {
        }

        /// <summary>
        /// Attaches the specified <typeparamref name="T"/> as an <see cref="IExtension{T}"/>.
        /// </summary>
        /// <param name="owner">The <typeparamref name="T"/> to attach to.</param>
        public void Attach(T owner)
        {
            // Parent is set before the hook runs, so OnAttached can already use it. Attaching
            // again simply replaces the previous owner.
            this.Parent = owner;
            this.OnAttached(owner);
        }

        /// <summary>
        /// Self-detaches and performs some finalization steps.
        /// </summary>
        /// <param name="owner">The <typeparamref name="T"/> to detach from.</param>
        public void Detach(T owner)
        {
            // The hook runs while Parent still holds the owner. The owner passed in is not
            // compared with Parent, and Parent becomes null afterwards.
            this.OnDetached(owner);
            this.Parent = default(T);
        }
    }
}
