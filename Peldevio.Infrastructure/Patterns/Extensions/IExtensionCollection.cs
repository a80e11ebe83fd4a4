using System.Collections.Generic;
namespace Peldevio.Infrastructure.Patterns.Extensions {
	/// <summary>
	/// Represents a set of related extensions collected on a <see cref="IExtensibleObject{T}"/>
	/// </summary>
	/// <typeparam name="T">The type of extensible host that will collect the extensions</typeparam>
	public interface IExtensionCollection<T> : IEnumerable<IExtension<T>> where T : class, IExtensibleObject<T> {
		/// <summary>
		/// Adds the specified extension
		/// </summary>
		void Add(IExtension<T> extension);
		/// <summary>
		/// Removes the specified extension if it is present in the collection
		/// </summary>
		/// <returns>True if the extension was attached; false if it was not present</returns>
		bool Remove(IExtension<T> extension);
		/// <summary>
		/// Removes all extensions
		/// </summary>
		void Clear();
		TExtension Find<TExtension>(bool considerDerived = false) where TExtension : class, IExtension<T>;
		IEnumerable<TExtension> FindAll<TExtension>() where TExtension : class, IExtension<T>;
	}
}
