/*
 * Base for typed views over a single XElement. Subclasses either create a new detached element or
 * wrap an existing one, and changes made through the wrapper go straight to that element.
 */
using System.Xml.Linq;

namespace Peldevio.Infrastructure.Xml
{
    /// <summary>
    /// A simple wrapper around a <see cref="XElement"/>.
    /// </summary>
    public abstract class XWrapper
    {
        private readonly XElement _innerElement;

        /// <summary>
        /// Creates a new element with no parent and no content, ready to be added to a tree, for
        /// example through the mapping collection's Add.
        /// </summary>
        protected XWrapper(XName name)
        {
            _innerElement = new XElement(name);
        }

        /// <summary>
        /// The element is held by reference, not copied, so edits change the tree it belongs to. A
        /// null value is stored as given.
        /// </summary>
        protected XWrapper(XElement innerElement)
        {
            _innerElement = innerElement;
        }

        public XElement InnerElement
        {
            get { return _innerElement; }
        }

        /// <summary>
        /// The explicit cast returns the same instance as InnerElement. A null wrapper throws
        /// NullReferenceException.
        /// </summary>
        public static explicit operator XElement(XWrapper wrapper)
        {
            return wrapper.InnerElement;
        }
    }
}
