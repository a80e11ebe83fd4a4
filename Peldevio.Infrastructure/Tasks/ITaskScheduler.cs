using System;
namespace Peldevio.Infrastructure.Tasks {
	/// <summary>
	/// Represents an object which can schedule additions and removals of <see cref="Action"/>'s to and from a wrapped scheduling library
	/// </summary>
	public interface ITaskScheduler {
		/// <summary>
		/// Schedules an action for repeated execution on the specified interval
		/// </summary>
		ITask ScheduleTask(TimeSpan interval, Action action);
	}
}
