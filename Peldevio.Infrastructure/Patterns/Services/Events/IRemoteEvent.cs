/*
 * Lets listeners register for and unregister from a parameterless remote event.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IRemoteEvent {
		void RegisterListener(IRemoteEventListener listener);
		void UnregisterListener(IRemoteEventListener listener);
	}
}
