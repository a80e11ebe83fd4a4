using System;
using Peldevio.Infrastructure.Patterns.Disposal;
namespace Peldevio.Infrastructure.Tasks {
	/// <summary>
	/// Represents a coherent piece of work to be completed by some method and at some time
	/// </summary>
	public interface ITask : INotifyDisposed {
		/// <summary>
		/// Gets or sets the interval to execute the task on
		/// </summary>
		TimeSpan Interval {get;set;}
	}
}
