/*
 * Accepts a batch of changes together with the change type they belong to.
 */
using System.Collections.Generic;
namespace Peldevio.Infrastructure.Patterns.Synchronization {
	public interface IChangeProcessor {
		void ProcessChanges(ChangeType type, IEnumerable<Change> changes);
	}
}
