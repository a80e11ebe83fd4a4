/*
 * An internal tree node over T with named attributes, child elements, and settable name, value,
 * content and parent, accessed only within this assembly.
 */
using System.Collections.Generic;
namespace Peldevio.Infrastructure.Utilities.Dynamic {
	internal interface IHierarchyNode<T> {
		IEnumerable<KeyValuePair<string, T>> Attributes {get;}
		IEnumerable<T> Elements {get;}
		object InternalValue {get; set;}
		object InternalContent {get; set;}
		string InternalName {get; set;}
		T InternalParent {get; set;}
		bool HasAttribute(string name);
		void SetAttributeValue(string name, object value);
		object GetAttributeValue(string name);
		T GetAttribute(string name);
		T GetElement(string name);
		/// <summary>
		/// Attributes are added and removed by name, while elements are added and removed by
		/// passing the node itself.
		/// </summary>
		void AddAttribute(string name, T value);
		void RemoveAttribute(string name);
		void AddElement(T element);
		void RemoveElement(T element);
	}
}
