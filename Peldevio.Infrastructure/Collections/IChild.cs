/*
 * Exposes a settable parent and raises ParentChanged with delta arguments when it changes.
 */
using System;
using Peldevio.Infrastructure.Utilities;

namespace Peldevio.Infrastructure.Collections {
	public interface IChild<TParent> where TParent : class {
		event EventHandler<DeltaEventArgs<TParent>> ParentChanged;

		TParent Parent {get; set;}
	}
}
