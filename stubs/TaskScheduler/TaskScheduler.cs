/*
 * Stand-in for the Windows Task Scheduler (package TaskScheduler), which does not run off Windows.
 * It holds only what the task-scheduler tool calls. The root folder's tasks are the files in the
 * folder named by the TASKSCHEDULER_ROOT environment variable: the file's name is the task's name,
 * its text the task's state (Running, Ready, Stopped). Stop writes Stopped into the file, and
 * DeleteTask removes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public sealed class TaskService : IDisposable
    {
        public TaskFolder RootFolder
        {
            get { return new TaskFolder(Environment.GetEnvironmentVariable("TASKSCHEDULER_ROOT") ?? "."); }
        }

        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        private readonly string _path;

        internal TaskFolder(string path)
        {
            _path = path;
        }

        public TaskCollection Tasks
        {
            get { return new TaskCollection(Directory.GetFiles(_path).Select(file => new Task(file))); }
        }

        public void DeleteTask(string name)
        {
            Tasks[name].Delete();
        }
    }

    public sealed class TaskCollection : IEnumerable<Task>
    {
        private readonly List<Task> _tasks;

        internal TaskCollection(IEnumerable<Task> tasks)
        {
            _tasks = tasks.ToList();
        }

        public Task this[string name]
        {
            get
            {
                var task = _tasks.FirstOrDefault(t => StringComparer.OrdinalIgnoreCase.Equals(t.Name, name));
                if (task == null) throw new FileNotFoundException("The task does not exist.", name);
                return task;
            }
        }

        public IEnumerator<Task> GetEnumerator()
        {
            return _tasks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class Task
    {
        private readonly string _file;

        internal Task(string file)
        {
            _file = file;
        }

        public string Name
        {
            get { return Path.GetFileName(_file); }
        }

        public void Stop()
        {
            File.WriteAllText(_file, "Stopped");
        }

        internal void Delete()
        {
            File.Delete(_file);
        }
    }
}
