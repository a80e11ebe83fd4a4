using System.Net;
namespace Peldevio.Infrastructure.IO.Networking {
	public interface IRemoteEndpointProvider {
		/// <summary>
		///  Gets the remote endpoint
		/// </summary>
		EndPoint RemoteEndpoint {get;}
	}
}
