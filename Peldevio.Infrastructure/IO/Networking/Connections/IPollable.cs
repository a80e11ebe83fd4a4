/*
 * Tests readiness for reading, writing or errors, waiting up to the given microseconds.
 */
using System.Net.Sockets;
namespace Peldevio.Infrastructure.IO.Networking.Connections {
	public interface IPollable {
		bool Poll(int microseconds, SelectMode mode);
	}
}
