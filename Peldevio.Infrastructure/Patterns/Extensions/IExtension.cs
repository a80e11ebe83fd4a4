namespace Peldevio.Infrastructure.Patterns.Extensions {
	/// <summary>
	/// Represents related functionality that can be applied to an extensible host
	/// </summary>
	/// <typeparam name="T">The type of extensible host that this extension can operate against</typeparam>
	public interface IExtension<in T> where T : class, IExtensibleObject<T> {
		void Attach(T host);
		void Detach(T host);
	}
}
