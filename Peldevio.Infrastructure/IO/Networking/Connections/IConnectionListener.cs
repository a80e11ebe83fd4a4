using System;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.IO.Networking.Connections {
	/// <summary>
	/// Represents an listener of stateful connections on a specific endpoint
	/// </summary>
	public interface IConnectionListener : INotifyDisposed, IPollable, ConnectionSelector.ISelectable {
		/// <summary>
		/// Blocks until a connection becomes available and is ready to be accepted
		/// </summary>
		void WaitForConnection();
		/// <summary>
		/// Asynchronously accepts a connection
		/// </summary>
		IAsyncResult BeginAcceptConnection(AsyncCallback callback, object state);
		/// <summary>
		/// Synchronously accepts a connection
		/// </summary>
		IConnection AcceptConnection();
		/// <summary>
		/// Blocks until the current accept completes
		/// </summary>
		/// <param name="result">The current asynchronous accept operation</param>
		/// <returns>A reference to the accepted connection</returns>
		IConnection EndAcceptConnection(IAsyncResult result);
	}
}
