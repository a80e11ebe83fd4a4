using System.Collections.Generic;
using Peldevio.Infrastructure.Patterns.Disposal;
namespace Peldevio.Infrastructure.Caching {
	/// <summary>
	/// Represents a strongly-typed cache of keys and values
	/// </summary>
	/// <typeparam name="TKey">The type of the keys in the cache</typeparam>
	/// <typeparam name="TValue">The type of the value in the cache</typeparam>
	public interface ILoadingCache<TKey, TValue> : ICache<TKey, TValue>, INotifyDisposed {
		TValue Get(TKey key);
		IEnumerable<TValue> GetAll(params TKey[] keys);
		void Refresh(TKey key);
	}
}
