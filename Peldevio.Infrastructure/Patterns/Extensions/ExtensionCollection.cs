using System.Collections.Generic;
using System.Linq;

namespace Peldevio.Infrastructure.Patterns.Extensions
{
    /// <summary>
    /// Represents a collection of extensions for a particular extensible object.
    /// </summary>
    /// <typeparam name="T">The type of the extensible object.</typeparam>
    public sealed class ExtensionCollection<T> : IExtensionCollection<T>
        where T : class, IExtensibleObject<T>
    {
        private readonly T _parent;
        private readonly HashSet<IExtension<T>> _extensions = new HashSet<IExtension<T>>();
        
        /// <summary>
        /// Initializes a new <see cref="ExtensionCollection{T}"/> instance with the specified parent extensible object.
        /// </summary>
        /// <param name="parent">The parent extensible object.</param>
        public ExtensionCollection(T parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Adds an extension to the collection.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void Add(IExtension<T> extension)
        {
            if (_extensions.Add(extension))
                extension.Attach(_parent);
        }

        /// <summary>
        /// Removes an extension from the collection.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns><c>true</c> if the extension is found in the collection; otherwise, <c>false</c>.</returns>
        public bool Remove(IExtension<T> extension)
        {
            if (_extensions.Remove(extension))
            {
                extension.Detach(_parent);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears all extensions from this collection.
        /// </summary>
        public void Clear()
        {
            foreach (var extension in this)
                extension.Detach(_parent);

            _extensions.Clear();
        }

        /// <summary>
        /// Finds an extension of the specified type. If there are multiple extensions of the same type in this collection,
        /// then this will find the first one which is encountered, which is not garanteed to be the first one which was added
        /// to this collection. If there are multiple extensions of the same type in this collection and you require all of
        /// them, then you should use the FindAll{TExtension}() method instead. If you do not know what type an extension will
        /// be and you simply need to know if any extension is present (regardless of its type), then you should use the Any
        /// LINQ extension method instead of calling Find{TExtension}() with a type of IExtension{T}, as Find{TExtension}()
        /// will only return extensions that are explicitly of the interface type IExtension{T}, not extensions that implement
        /// that interface.
        /// </summary>
        /// <typeparam name="TExtension">The type of extension to find.</typeparam>
        /// <param name="considerDerived">
        /// True if inherited extensions of the specified type should also be considered when scanning the extension collection
        /// for a match, otherwise false if only extensions that are explicitly of the specified type should be considered.
        /// </param>
        /// <returns>
        /// The first extension of the specified type which was found, null if no extensions of that type are present.
        /// </returns>
        public TExtension Find<TExtension>(bool considerDerived = false)
            where TExtension : class, IExtension<T>
        {
            try
            {
                if (considerDerived)
                    return _extensions.Where(e => e is TExtension).Cast<TExtension>().FirstOrDefault();
                return _extensions.Where(e => e.GetType() == typeof(TExtension)).Cast<TExtension>().FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds all extensions of the specified type, including extensions which derive from or implement that type.
        /// </summary>
        /// <typeparam name="TExtension">The type of extensions to find.</typeparam>
        /// <returns>An enumeration of all extensions which reside in this collection that are of the specified type.</returns>
        public IEnumerable<TExtension> FindAll<TExtension>()
            where TExtension : class, IExtension<T>
        {
            try
            {
                return _extensions.Where(e => e is TExtension).Cast<TExtension>();
            }
            catch
            {
                return Enumerable.Empty<TExtension>();
            }
        }

        /// <summary>
        /// Returns an enumerator which will iterate through this collection in the standard manner.
        /// </summary>
        /// <returns>An enumerator for this collection.</returns>
        public IEnumerator<IExtension<T>> GetEnumerator()
        {
            return _extensions.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator which will iterate through this collection in the standard manner.
        /// </summary>
        /// <returns>An enumerator for this collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
