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
                    foreach (var task in taskSequence)
                        task.RunSynchronously();
                }
            );
        }
    }
}
