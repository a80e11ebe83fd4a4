/*
 * Exposes the next link, whose type must itself be forward chained.
 */
namespace Peldevio.Infrastructure.Collections {
	public interface IForwardChained<out T> where T : class, IForwardChained<T> {
		T Next {get;}
	}
}
