/*
 * A parameterless remote event that can also be raised through FireEvent.
 */
namespace Peldevio.Infrastructure.Patterns.Services.Events {
	public interface IFireableRemoteEvent : IRemoteEvent {
		void FireEvent();
	}
}
