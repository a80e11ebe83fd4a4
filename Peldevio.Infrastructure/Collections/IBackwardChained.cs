/*
 * Exposes the previous link, whose type must itself be backward chained.
 */
namespace Peldevio.Infrastructure.Collections {
	public interface IBackwardChained<out T> where T : class, IBackwardChained<T> {
		T Previous {get;}
	}
}
