/*
 * Exposes children as a sequence; covariance lets derived-child parents serve as base-child
 * parents.
 */
using System.Collections.Generic;

namespace Peldevio.Infrastructure.Collections {
	public interface IParent<out TChild> {
		IEnumerable<TChild> Children {get;}
	}
}
