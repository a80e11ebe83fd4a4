/*
 * Receives a remote event with an argument of type T through OnEvent.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IRemoteEventListener<in T> {
		void OnEvent(T param);
	}
}
