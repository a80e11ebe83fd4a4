/*
 * Receives a parameterless remote event through its OnEvent callback.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IRemoteEventListener {
		void OnEvent();
	}
}
