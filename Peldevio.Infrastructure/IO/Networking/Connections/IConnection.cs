using System;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.IO.Networking.Connections {
	/// <summary>
	/// Represents a bidirectional connection between two endpoints
	/// </summary>
	public interface IConnection : INotifyDisposed, ILocalEndpointProvider, IRemoteEndpointProvider, IPollable, ConnectionSelector.ISelectable {
		/// <summary>
		/// Gets a value indicating whether the connection is currently connected
		/// </summary>
		bool IsConnected {get;}
		/// <summary>
		/// Gets the available bytes on the recieving network
		/// </summary>
		uint BytesAvailable {get;}
		/// <summary>
		/// Gets or sets the time to wait before sending a message fails
		/// </summary>
		TimeSpan SendTimeout {get; set;}
		/// <summary>
		/// Gets or sets the time to wait before a read message fails
		/// </summary>
		TimeSpan ReceiveTimeout {get; set;}
		/// <summary>
		/// Asynchronously sends a message along the connection
		/// </summary>
		/// <param name="buffer">The buffer to send</param>
		/// <param name="offset">The offset in the buffer to start the send at</param>
		/// <param name="count">The number of bytes in the buffer to send</param>
		IAsyncResult BeginSend(byte[] buffer, int offset, int count, AsyncCallback callback, object state);
		/// <summary>
		/// Sends a message along the connection
		/// </summary>
		/// <param name="buffer">The buffer to send</param>
		/// <param name="offset">The offset in the buffer to start the send at</param>
		/// <param name="count">The number of bytes in the buffer to send</param>
		int Send(byte[] buffer, int offset, int count);
		/// <summary>
		/// Blocks until the current send completes
		/// </summary>
		/// <param name="result">The current asynchronous send operator</param>
		/// <returns>The number of bytes sent</returns>
		int EndSend(IAsyncResult result);
		/// <summary>
		/// Asynchronously reads a message from the connection
		/// </summary>
		/// <param name="buffer">The buffer to read to</param>
		/// <param name="offset">The offset in the buffer to begin the read at</param>
		/// <param name="count">The number of bytes to read</param>
		IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state);
		/// <summary>
		/// Synchronously reads a message from the connection
		/// </summary>
		/// <param name="buffer">The buffer to read to</param>
		/// <param name="offset">The offset in the buffer to begin the read at</param>
		/// <param name="count">The number of bytes to read</param>
		int Read(byte[] buffer, int offset, int count);
		/// <summary>
		/// Blocks until the current read completes
		/// </summary>
		/// <param name="result">The current asynchronous read operator</param>
		/// <returns>The number of bytes read</returns>
		int EndRead(IAsyncResult result);
	}
}
