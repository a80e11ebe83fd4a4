/*
 * Hands out reference-type items through Allocate and takes them back through Release.
 */
namespace Peldevio.Infrastructure.Collections {
	public interface IPool<T> where T : class {
		T Allocate();
		void Release(T item);
	}
}
