/*
 * Lets listeners of T register for and unregister from a remote event.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IRemoteEvent<out T> {
		void RegisterListener(IRemoteEventListener<T> listener);
		void UnregisterListener(IRemoteEventListener<T> listener);
	}
}
