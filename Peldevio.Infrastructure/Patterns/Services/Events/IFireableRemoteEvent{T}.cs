/*
 * A remote event carrying a T argument that can also be raised through FireEvent.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IFireableRemoteEvent<T> : IRemoteEvent<T> {
		void FireEvent(T param);
	}
}
