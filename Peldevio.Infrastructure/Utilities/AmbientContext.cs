/*
 * Holds one process-wide current value for each closed type T. Constructing a subclass replaces
 * it, and disposing any instance resets it to null without restoring the earlier value.
 */
#region Using Directives

using System;
using Peldevio.Infrastructure.Patterns.Disposal;

#endregion

namespace Peldevio.Infrastructure.Utilities
{
	public abstract class AmbientContext<T> : AbstractDisposable where T : class
	{
		private static T __current;

		protected AmbientContext(T current)
		{
			__current = current;
		}

		public static T Current
		{
			get { return __current; }
			protected set { __current = value; }
		}

		protected override void Dispose(Boolean managed)
		{
			if (managed)
			{
				__current = null;
			}
		}
	}
}
