/*
 * Builds an IConnection to a remote endpoint, either directly or through the Begin/End
 * asynchronous pattern, while the factory itself raises disposal notifications.
 */
using System;
using System.Net;
using Peldevio.Infrastructure.Patterns.Disposal;
namespace Peldevio.Infrastructure.IO.Networking.Connections {
	public interface IConnectionFactory : INotifyDisposed {
		IAsyncResult BeginBuildConnection(EndPoint remoteEndpoint, AsyncCallback callback);
		IConnection BuildConnection(EndPoint remoteEndpoint);
		IConnection EndBuildConnection(IAsyncResult result);
	}
}
