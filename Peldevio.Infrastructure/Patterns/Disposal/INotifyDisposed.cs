using System;
namespace Peldevio.Infrastructure.Patterns.Disposal {
	/// <summary>
	/// Represents an entity which provides disposal events
	/// </summary>
	public interface INotifyDisposed : IDisposable {
		/// <summary>
		/// Gets a value indicating whether the object is disposed
		/// </summary>
		bool IsDisposed {get;}
		/// <summary>
		/// Fires when the disposable object is beginning disposal
		/// </summary>
		event EventHandler<DisposingEventArgs> Disposing;
		/// <summary>
		/// Fires when the disposable object has completed its disposal
		/// </summary>
		event EventHandler Disposed;
	}
}
