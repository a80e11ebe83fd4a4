/*
 * Gives each thread its own current value of T for the lifetime of a scope object. Constructing a
 * derived instance publishes the value into thread-local storage, which is read through Current.
 * Disposing the instance clears that thread's slot.
 */
using System.Threading;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Utilities
{
	/// <summary>
	/// An abstract ambient context class with thread local storage capability.
	/// </summary>
	/// <typeparam name="T"/>
	public abstract class ThreadLocalAmbientContext<T> : AbstractDisposable where T : class
	{
		/// <summary>
		/// This field is static in a generic class, so there is one slot per closed type T. Every
		/// subclass that uses the same T shares that slot.
		/// </summary>
		private static readonly ThreadLocal<T> __current = new ThreadLocal<T>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ThreadLocalAmbientContext{T}"/> class.
		/// </summary>
		/// <param name="current">The current.</param>
		protected ThreadLocalAmbientContext(T current)
		{
			// Replaces whatever value this thread already held.
			__current.Value = current;
		}

		/// <summary>
		/// A thread local value that represents the ambient context.
		/// </summary>
		public static T Current
		{
			get { return __current.Value; }
			protected set { __current.Value = value; }
		}

		/// <summary>
		/// Disposes the managed and unmanaged resources of this instance.
		/// </summary>
		/// <param name="managed">Indicates whether the managed resources should be disposed.</param>
		protected override void Dispose(bool managed)
		{
			if (managed)
			{
				// Only the calling thread's slot is cleared, so dispose the scope on the thread
				// that created it.
				__current.Value = null;
			}
		}
	}
}
