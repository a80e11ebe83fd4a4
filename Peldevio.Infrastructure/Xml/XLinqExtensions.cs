/*
 * Adds null-returning lookups for LINQ to XML and a live collection view over the child elements
 * of a container that share one name. The view converts each element into an XWrapper subtype on
 * every read, adds new items by appending their wrapped element, and computes Count and Contains
 * by walking the container's current children. No state is cached, so direct changes to the XML
 * show up in the collection at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Peldevio.Infrastructure.Xml
{
    /// <summary>
    /// Provides helpers methods for enhancing the behaviour of LINQ to XML.
    /// </summary>
    public static class XLinqExtensions
    {
        /// <summary>
        /// Determines if an element contains an attribute with the supplied name.
        /// </summary>
        /// <param name="element">The element within which to search.</param>
        /// <param name="name">The name of the attribute to find.</param>
        /// <returns>True if the attribute exists.  False otherwise.</returns>
        public static bool ContainsAttribute(this XElement element, XName name)
        {
            // Cheap early exit for elements with no attributes. A null element throws
            // NullReferenceException here.
            if (element.HasAttributes == false)
            {
                return false;
            }

            // Attribute returns null when no attribute of that name exists, so this is true only
            // for a real match.
            return element.Attribute(name) != null;
        }

        /// <summary>
        /// Determines if an element contains a child element with the supplied name.
        /// </summary>
        /// <param name="element">The element within which to search.</param>
        /// <param name="name">The name of the child element to find.</param>
        /// <returns>True if the element exists.  False otherwise.</returns>
        public static bool ContainsElement(this XElement element, XName name)
        {
            // Checks only direct children, not descendants. An element with text content but no
            // child elements returns false here.
            if (element.HasElements == false)
            {
                return false;
            }

            return element.Element(name) != null;
        }

        /// <summary>
        /// Fetches the first attribute with the supplied name from within the given element.
        /// Should the attribute not exist then null is returned.
        /// </summary>
        /// <param name="element">The element within which to search.</param>
        /// <param name="name">The name of the attribute to find.</param>
        /// <returns>The attribute if it exists.  null otherwise.</returns>
        public static XAttribute GetFirstAttribute(this XElement element, XName name)
        {
            // Because the element is searched twice, the result matches element.Attribute(name):
            // the attribute, or null when it is absent.
            if (ContainsAttribute(element, name) == false)
            {
                return null;
            }

            return element.Attribute(name);
        }

        /// <summary>
        /// Fetches the first child element with the supplied name from within the given element.
        /// Should the element not exist, null is returned.
        /// </summary>
        /// <param name="element">The element within which to search.</param>
        /// <param name="name">The name of the child element to find.</param>
        /// <returns>The element if it exists.  null otherwise.</returns>
        public static XElement GetFirstElement(this XElement element, XName name)
        {
            // Looks only at direct children and returns the first one in document order whose name
            // matches.
            if (ContainsElement(element, name) == false)
            {
                return null;
            }

            return element.Element(name);
        }

        /// <summary>
        /// Returns a collection wrapper around the given container and element name,
        /// providing a view of all elements matching the supplied name.  The supplied
        /// function is used to convert the <see cref="XElement"/> into type <typeparamref name="T"/>.
        /// </summary>
        /// <param name="container">The containing element.</param>
        /// <param name="name">The name of the elements to wrap.</param>
        /// <param name="converter">Function that converts an element from LINQ to XML into <typeparamref name="T"/>.</param>
        /// <returns>The collection of elements that satisfies the given element name.</returns>
        public static ICollection<T> AsCollection<T>(this XContainer container, XName name, Func<XElement, T> converter) where T : XWrapper
        {
            // Nothing is copied: the returned collection reads and writes the container itself,
            // and the converter runs again on every enumeration.
            return new MappingCollection<T>(container, name, converter);
        }

        /// <summary>
        /// Represents an <see cref="ICollection{T}"/> that maps elements.
        /// </summary>
        private sealed class MappingCollection<T> : ICollection<T> where T : XWrapper
        {
            #region Instance Fields

            /// <summary>
            /// Only children of _container whose name equals _name are visible through this
            /// collection. Other nodes are ignored.
            /// </summary>
            private readonly XContainer _container;
            private readonly XName _name;
            /// <summary>
            /// The converter is called once per matching element on each pass, so two enumerations
            /// give different wrapper instances for the same element.
            /// </summary>
            private readonly Func<XElement, T> _converter;

            #endregion

            public MappingCollection(XContainer container, XName name, Func<XElement, T> converter)
            {
                _container = container;
                _name = name;
                _converter = converter;
            }

            #region Overrides

            /// <summary>
            /// Returns a new <see cref="String"/> utilizing the
            /// current number of items currently held.
            /// </summary>
            /// <returns>Returns a string representing this instance.</returns>
            public override string ToString()
            {
                // Count walks the children, so for <list><item/><item/><other/></list> with name
                // item, this gives "2 items".
                return Count + " items";
            }

            #endregion

            #region IEnumerable<T> Members
          
            public IEnumerator<T> GetEnumerator()
            {
                // The sequence is lazy. Adding or removing children while enumerating it is
                // subject to LINQ to XML's rules for changing a tree during iteration.
                return _container.Elements(_name).Select(element => _converter(element)).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            #region ICollection<T> Members

            public void Add(T item)
            {
                // The wrapped element is appended whatever its name. If that name differs from
                // _name, the element is not counted or enumerated afterwards. If it already has a
                // parent, LINQ to XML adds a copy, so Contains(item) then returns false.
                _container.Add(item.InnerElement);
            }

            public void Clear()
            {
                // Removes the children named _name only. For the example above, other stays.
                _container.Elements(_name).Remove();
            }

            public bool Contains(T item)
            {
                // Membership is by reference to the wrapped element, not by value. A second
                // wrapper around the same XElement also matches, and null returns false.
                return item != null && _container.Elements(_name).Any(element => element == item.InnerElement);
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                foreach (var item in this)
                    array[arrayIndex++] = item;
            }

            public bool Remove(T item)
            {
                if (!Contains(item))
                    return false;
                item.InnerElement.Remove();
                return true;
            }

            public int Count
            {
                // Counted from the live children on every read, so its cost grows with the number
                // of children.
                get { return _container.Elements(_name).Count(); }
            }

            public bool IsReadOnly
            {
                // Reported as writable because Add, Remove and Clear change the underlying XML.
                get { return false; }
            }

            #endregion
        }
    }
}
