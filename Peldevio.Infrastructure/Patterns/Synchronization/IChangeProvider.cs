/*
 * Yields the changes of one type for a given synchronizable object.
 */
using System.Collections.Generic;
namespace Peldevio.Infrastructure.Patterns.Synchronization {
	public interface IChangeProvider {
		IEnumerable<Change> GetChanges(ChangeType type, ISynchronizable synchronizable);
	}
}
