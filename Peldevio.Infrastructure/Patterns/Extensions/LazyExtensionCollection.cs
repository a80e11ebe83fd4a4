using System.Collections.Generic;
using System.Linq;

namespace Peldevio.Infrastructure.Patterns.Extensions
{
    /// <summary>
    /// Represents a collection of extensions for a particular extensible object.
    /// </summary>
    /// <typeparam name="T">The type of the extensible object.</typeparam>
    public sealed class LazyExtensionCollection<T> : IExtensionCollection<T>
        where T : class, IExtensibleObject<T> 
    {
        private readonly BindingSemantic _bindingSemantic;
        private readonly T _parent;
        private readonly Dictionary<IExtension<T>, ExtensionWrapper> _extensions = new Dictionary<IExtension<T>, ExtensionWrapper>();

        /// <summary>
        /// Represents the different semantics for when to attach extensions to their parent extensible object.
        /// </summary>
        public enum BindingSemantic
        {
            /// <summary>
            /// All extensions in this collection will be attached immediately to the parent extensible object on the first attempt
            /// to read the contents of this collection.
            /// </summary>
            Collectively = 0,

            /// <summary>
            /// All extensions in this collection will be attached individually to the parent extensible object when the extension
            /// itself is accessed for the first time.
            /// </summary>
            Individually = 1,
        }

        /// <summary>
        /// Initializes a new <see cref="LazyExtensionCollection{T}"/> instance with the specified parent extensible object.
        /// </summary>
        /// <param name="parent">The parent extensible object.</param>
        /// <param name="bindingSemantic">
        /// Specifices the binding semantics which should be used for attaching extensions to their parent extensible object.
        /// </param>
        public LazyExtensionCollection(T parent, BindingSemantic bindingSemantic = BindingSemantic.Collectively)
        {
            _parent = parent;
            _bindingSemantic = bindingSemantic;
        }

        /// <summary>
        /// Adds an extension to the collection.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void Add(IExtension<T> extension)
        {
            if (!_extensions.ContainsKey(extension))
                _extensions.Add(extension, new ExtensionWrapper(extension));
        }

        /// <summary>
        /// Removes an extension from the collection.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns><c>true</c> if the extension is found in the collection; otherwise, <c>false</c>.</returns>
        public bool Remove(IExtension<T> extension)
        {
            if (_extensions.ContainsKey(extension))
            {
                ExtensionWrapper wrapper;
                if (_extensions.TryGetValue(extension, out wrapper) && wrapper.IsAttached)
                    wrapper.Extension.Detach(_parent);

                _extensions.Remove(extension);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears all extensions from this collection.
        /// </summary>
        public void Clear()
        {
            foreach (var wrapper in _extensions.Values.Where(wrapper => wrapper.IsAttached))
                wrapper.Extension.Detach(_parent);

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
                return !considerDerived ?
                    this.Where(e => e.GetType() == typeof(TExtension)).Cast<TExtension>().FirstOrDefault() :
                    this.Where(e => e is TExtension).Cast<TExtension>().FirstOrDefault();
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
                return this.Where(e => e is TExtension).Cast<TExtension>();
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
            if (_extensions.Count > 0)
            {
                if (_bindingSemantic == BindingSemantic.Collectively)
                {
                    // If we're binding collectively, then we'll attach all of the extensions currently in the collection.
                    foreach (var wrapper in _extensions.Values.Where(wrapper => !wrapper.IsAttached))
                    {
                        wrapper.IsAttached = true;
                        wrapper.Extension.Attach(_parent);
                    }
                }

                if (_bindingSemantic == BindingSemantic.Individually)
                    return new LateBindingEnumerator(this, _extensions.Keys.GetEnumerator());
            }

            return _extensions.Keys.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator which will iterate through this collection in the standard manner.
        /// </summary>
        /// <returns>An enumerator for this collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Internal class which wraps an extension and tracks whether it has been attached.
        /// </summary>
        private sealed class ExtensionWrapper
        {
            /// <summary>
            /// The extension which is being wrapped.
            /// </summary>
            public readonly IExtension<T> Extension;

            /// <summary>
            /// Whether or not the contained extension has been attached.
            /// </summary>
            public volatile bool IsAttached;

            /// <summary>
            /// Represents an extension wrapper for managing the attach/detach state of the extension.
            /// </summary>
            /// <param name="extension">The extension.</param>
            /// <param name="isAttached">Whether or not the extension is currently attached.</param>
            public ExtensionWrapper(IExtension<T> extension, bool isAttached = false)
            {
                Extension = extension;
                IsAttached = isAttached;
            }

            /// <summary>
            /// Returns a unique hash code which represents this object.
            /// </summary>
            /// <returns>A hash code for this object.</returns>
            public override int GetHashCode()
            {
                return Extension.GetHashCode();
            }
        }

        /// <summary>
        /// Used internally to represent an enumerator which handles late binding of extensions.
        /// </summary>
        private sealed class LateBindingEnumerator : IEnumerator<IExtension<T>>
        {
            /// <summary>
            /// The parent collection which this enumerator is contained within.
            /// </summary>
            private readonly LazyExtensionCollection<T> _parent;

            /// <summary>
            /// The inner enumerator for the parent enumeration.
            /// </summary>
            private readonly IEnumerator<IExtension<T>> _enumerator;

            /// <summary>
            /// Creates a new late binding enumerator with the specified parent collection and inner enumerator.
            /// </summary>
            /// <param name="parent">The parent collection.</param>
            /// <param name="enumerator">The inner enumerator for the parent enumeration.</param>
            public LateBindingEnumerator(LazyExtensionCollection<T> parent, IEnumerator<IExtension<T>> enumerator)
            {
                _parent = parent;
                _enumerator = enumerator;
            }

            /// <summary>
            /// Advances the enumerator to the next element.
            /// </summary>
            /// <returns>True if MoveNext was successful, otherwise false.</returns>
            public bool MoveNext()
            {
                if (!_enumerator.MoveNext())
                    return false;

                Current = _enumerator.Current;

                ExtensionWrapper wrapper;
                if (_parent._extensions.TryGetValue(Current, out wrapper) && !wrapper.IsAttached)
                {
                    wrapper.IsAttached = true;
                    wrapper.Extension.Attach(_parent._parent);
                }
                
                return true;
            }

            /// <summary>
            /// Resets this enumerator back to its initial state before an enumeration has begun.
            /// </summary>
            public void Reset()
            {
                _enumerator.Reset();
                Current = _enumerator.Current;
            }

            /// <summary>
            /// The current item under the enumerator.
            /// </summary>
            public IExtension<T> Current { get; private set; }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Disposes all resources held by this enumerator.
            /// </summary>
            public void Dispose()
            {
                _enumerator.Dispose();
            }
        }
    }
}
