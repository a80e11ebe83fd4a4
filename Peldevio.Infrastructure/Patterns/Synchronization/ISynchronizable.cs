/*
 * Processes changes itself, lists all its changes of a type, and starts or stops syncing per
 * change type.
 */
using System.Collections.Generic;
namespace Peldevio.Infrastructure.Patterns.Synchronization {
	public interface ISynchronizable : IChangeProcessor {
		IEnumerable<Change> GetAllChanges(ChangeType type);
		bool MergeAndStartSyncing(ChangeType type, IEnumerable<Change> changes, IChangeProcessor processor);
		void StopSyncing(ChangeType type);
	}
}
