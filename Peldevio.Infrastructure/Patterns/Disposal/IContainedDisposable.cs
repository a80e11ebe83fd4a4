/*
 * Wraps a value of type T in a disposable holder that exposes it.
 */
using System;
namespace Peldevio.Infrastructure.Patterns.Disposal {
	public interface IContainedDisposable<out T> : IDisposable {
		T Value {get;}
	}
}
