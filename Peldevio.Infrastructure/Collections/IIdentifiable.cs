/*
 * Gives an object a Guid identifier that callers can read but not set.
 */
using System;
namespace Peldevio.Infrastructure.Collections {
	public interface IIdentifiable {
		Guid Id {get;}
	}
}
