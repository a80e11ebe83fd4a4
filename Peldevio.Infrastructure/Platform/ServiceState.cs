/*
 * Lifecycle states of a service, with Unknown at -1 and NotFound as the default zero.
 */
namespace Peldevio.Infrastructure.Platform {
	public enum ServiceState {
		Unknown=-1,
		NotFound=0,
		Stop=1,
		Run=2,
		Stopping=3,
		Starting=4
	}
}
