/*
 * Keeps a process-wide set of pruneable caches and runs Prune on all of them on a schedule.
 * AttachTo starts (or replaces) the recurring task, and RegisterForPruning adds caches to the set.
 * Registration and pruning share one lock, so a cache cannot be added while a pruning pass is
 * running. Registration works whether it happens before or after attaching, because the task reads
 * the set at each tick.
 */
using System;
using System.Linq;
using Peldevio.Infrastructure.Collections;
using Peldevio.Infrastructure.Tasks;

namespace Peldevio.Infrastructure.Caching
{
    public static class AutomaticPruner
    {
        public interface IPruneable : Patterns.Disposal.INotifyDisposed
        {
            void Prune();
        }

        private static readonly Repository<IPruneable> __pruneables = new Repository<IPruneable>();

        public static void AttachTo(ITaskScheduler taskScheduler, TimeSpan interval)
        {
            // Any task from an earlier AttachTo is disposed first, so at most one pruning schedule
            // exists, even if a different scheduler is passed.
            Patterns.Disposal.DisposalExtensions.SafeDispose(__pruningTask);
            
            __pruningTask = taskScheduler.ScheduleTask(
                                                    interval,
                                                    () =>
                                                    {
                                                        lock (__pruneables)
                                                        {
                                                            // The set is copied before iterating. The lock is
                                                            // held for the whole pass, so a slow Prune delays
                                                            // both registration and the next pass. An exception
                                                            // from one cache stops the remaining caches in that
                                                            // pass.
                                                            foreach (IPruneable pruneable in __pruneables.ToArray()) pruneable.Prune();
                                                        }
                                                    });
        }

        private static IDisposable __pruningTask;

        /// <summary>
        /// Returns the same item so that registration can be chained onto construction.
        /// </summary>
        public static T RegisterForPruning<T>(this T item)
                    where T : IPruneable
        {
            lock (__pruneables)
            {
                __pruneables.Track(item);
            }
            return item;
        }
    }
}
