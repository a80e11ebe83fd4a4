namespace Peldevio.Infrastructure.Patterns.Extensions {
	/// <summary>
	/// Represents an object that supports extensions
	/// </summary>
	/// <typeparam name="T">The type of extensible object</typeparam>
	public interface IExtensibleObject<T> where T : class, IExtensibleObject<T> {
		/// <summary>
		/// Gets the extension collection of the extensible object
		/// </summary>
		IExtensionCollection<T> Extensions {get;}
	}
}
