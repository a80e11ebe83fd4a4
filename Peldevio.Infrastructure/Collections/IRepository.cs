using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Disposal;
namespace Peldevio.Infrastructure.Collections {
	/// <summary>
	/// Represents a set of elements of a specific type
	/// </summary>
	/// <typeparam name="T">The type of the elements in the set</typeparam>
	public interface IRepository<T> : IEnumerable<T> where T : class, INotifyDisposed {
		int Count {get;}
		IRepository<T> Track(T element);
		IRepository<T> Forget(T element);
		void Clear();
		void DisposeAndClear();
	}
}
