/*
 * Exposes one isolated storage instance through a read-only property.
 */
namespace Peldevio.Infrastructure.IO.FileSystems.Isolated {
	public interface IIsolatedStorageProvider {
		IIsolatedStorage IsolatedStorage {get;}
	}
}
