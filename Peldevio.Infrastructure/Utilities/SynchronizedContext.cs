/*
 * Turns an ambient context scope into a critical section. Constructing an instance takes a lock
 * shared by every scope of the same T, and disposing the instance releases it. As a result, such
 * scopes on different threads run one at a time.
 */
using System.Threading;

namespace Peldevio.Infrastructure.Utilities
{
	/// <summary>
	/// An abstract ambient context class with synchronization capability.
	/// </summary>
	/// <typeparam name="T"/>
	public abstract class SynchronizedContext<T> : AmbientContext<T> where T : class
	{
		private static readonly object __syncRoot = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="SynchronizedContext{T}"/> class.
		/// </summary>
		/// <param name="current">The current.</param>
		protected SynchronizedContext(T current)
			: base(Enter(current))
		{
		}

		private static T Enter(T current)
		{
			// The lock is taken before the base constructor sets Current. Monitor ownership is
			// per thread and re-entrant, so the thread that built the scope must dispose it, and
			// nested scopes on one thread do not block.
			Monitor.Enter(__syncRoot);
			return current;
		}

		/// <summary>
		/// Disposes the managed and unmanaged resources of this instance.
		/// </summary>
		/// <param name="managed">Indicates whether the managed resources should be disposed.</param>
		protected override void Dispose(bool managed)
		{
			// Current is cleared while the lock is still held.
			base.Dispose(managed);

			if (managed)
			{
				// A failing exit is swallowed.
				try
				{
					Monitor.Exit(__syncRoot);
				}
				catch { }
			}
		}
	}
}
