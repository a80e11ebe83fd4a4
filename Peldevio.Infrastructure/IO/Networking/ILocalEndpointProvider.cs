using System.Net;
namespace Peldevio.Infrastructure.IO.Networking {
	public interface ILocalEndpointProvider {
		/// <summary>
		/// Gets the local endpoint
		/// </summary>
		EndPoint LocalEndpoint {get;}
	}
}
