/*
 * Exposes an underlying Socket to code inside this assembly only.
 */
using System.Net.Sockets;
namespace Peldevio.Infrastructure.IO.Networking.Connections.Sockets {
	internal interface ISocketProvider {
		Socket Socket {get;}
	}
}
