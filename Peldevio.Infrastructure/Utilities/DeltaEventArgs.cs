/*
 * Event data pairing a value's previous and new states, both fixed at construction and read-only
 * from outside.
 */
#region Using Directives

using System;

#endregion

namespace Peldevio.Infrastructure.Utilities
{
	[Serializable]
	public sealed class DeltaEventArgs<T> : EventArgs
	{
		public DeltaEventArgs(T oldValue, T newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public T OldValue { get; private set; }
		public T NewValue { get; private set; }
	}
}
