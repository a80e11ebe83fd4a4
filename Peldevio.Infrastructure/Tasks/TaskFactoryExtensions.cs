/*
 * Runs a sequence of tasks one after another inside a single started task, so lazily produced
 * tasks such as those from CopyAsync run in order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldevio.Infrastructure.Tasks
{
    public static class TaskFactoryExtensions
    {
        public static Task FromSequence(this TaskFactory factory, IEnumerable<Task> taskSequence)
        {
            return factory.StartNew
            (
                () =>
                {
                    // A task that is already running is waited for instead.
                    foreach (var task in taskSequence)
                    {
                        // Each task finishes before the sequence is asked for the next one, which
                        // a lazy producer may rely on.
                        if (task.Status == TaskStatus.Created) task.RunSynchronously();
                        else task.Wait();
                    }
                }
            );
        }
    }
}
