/*
 * Runs recurring actions on one background thread. ScheduleTask adds a Task to a shared linked
 * list, and at each resolution the thread calls Tick, which runs every task whose due time has
 * passed; the resolution is 500 ms unless one is given. One ReaderWriterLockSlim guards the list:
 * scheduling and a task's own Dispose take the write lock, while Tick holds the upgradeable read
 * lock for a whole pass. PauseTasks and ResumeTasks only decide whether the thread calls Tick, and
 * the thread keeps looping until the scheduler is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Infrastructure.Tasks
{
    public sealed class TaskScheduler : AbstractDisposable, ITaskScheduler
    {
        private static readonly Common.Logging.ILog __logger = Common.Logging.LogManager.GetLogger(typeof(TaskScheduler));
        
        private readonly TimeSpan _resolution;
        private readonly Thread _timerThread;
        
        private readonly ICollection<Task> _tasks = new LinkedList<Task>();
        private readonly ReaderWriterLockSlim _tasksLock = new ReaderWriterLockSlim();
        private volatile bool _isEnabled;
        private volatile bool _isTerminating;

        public TaskScheduler()
            : this(500.Milliseconds())
        {
        }

        public TaskScheduler(TimeSpan resolution)
        {
            _resolution = resolution;

            // The thread starts before _isEnabled is set, so its first loop may skip Tick.
            _timerThread = new Thread(TickThread)
            {
                IsBackground = true,
                Name = "Task Scheduler"
            };
            _timerThread.Start();

            _isEnabled = true;
        }

        public void PauseTasks()
        {
            _isEnabled = false;
        }

        public void ResumeTasks()
        {
            _isEnabled = true;
        }

        // Default adaptor for processing tasks.
        private void TickThread()
        {
            try
            {
                // The flags are read once per loop, so pausing or stopping takes effect only after
                // the current pass and its sleep.
                while(_isTerminating == false)
                {
                    if (_isEnabled)
                        Tick();
                    Thread.Sleep(_resolution);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// Process all pending tasks.
        /// </summary>
        [VisibleForTesting]
        internal void Tick()
        {
            try
            {
                // Short circuit for performance
                if (_tasks.Count == 0)
                    return;

                // Process pending tasks 
                _tasksLock.EnterUpgradeableReadLock();
                // Only one thread can hold the upgradeable lock at a time, so a test's direct call
                // to Tick and the timer's pass never overlap. Other threads that schedule or
                // dispose tasks wait until the pass ends. An action may itself schedule or dispose
                // a task, because the holder of the upgradeable lock may enter the write lock.
                try
                {
                    var removeList = new List<Task>();
                    // Due tasks are copied first, so an action that disposes a task, even its own,
                    // does not change the list this loop walks. Example with interval 1 s and
                    // resolution 500 ms: a task made at 0 s runs in the first pass at or after 1
                    // s, and is next due 1 s after its action returns.
                    foreach (Task task in  _tasks.Where(task => task.IsDue).ToArray())
                    {
                        try
                        {
                            task.Tick();
                        }
                        catch(Exception e)
                        {
                            // A throwing action skips the step that moves its due time, so it
                            // stays due and runs again on the next pass; the other due tasks still
                            // run.
                            __logger.Error("An error occurred whilst processing a task.", e);
                        }
                    }

                    // If any of them are complete, remove them now
                    if (removeList.Count > 0)
                    {
                        _tasksLock.EnterWriteLock();
                        try
                        {
                            foreach (var task in removeList)
                                _tasks.Remove(task);
                        }
                        finally
                        {
                            _tasksLock.ExitWriteLock();
                        }
                    }
                }
                finally
                {
                    _tasksLock.ExitUpgradeableReadLock();
                }
            }
            catch(ThreadAbortException)
            {
                __logger.Debug("The task scheduler thread is being aborted.");
            }
            catch(Exception e)
            {
                __logger.Error("An error occurred whilst processing scheduled tasks.", e);
            }
        }

        /// <summary>
        /// The thread is stopped and joined before the list is cleared and the lock disposed, so no
        /// pass can touch either of them afterwards.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            if (managed)
            {
                _isEnabled = false;
                _isTerminating = true;
                _timerThread.Abort();
                _timerThread.Join();
                _tasks.Clear();
                _tasksLock.Dispose();
            }
        }

        public ITask ScheduleTask(TimeSpan interval, Action action)
        {
            _tasksLock.EnterWriteLock();
            try
            {
                var task = new Task(this, interval, action);
                _tasks.Add(task);
                return task;
            }
            finally
            {
                _tasksLock.ExitWriteLock();
            }
        }

        private sealed class Task : AbstractDisposable, ITask, INotifyDisposed
        {
            private readonly TaskScheduler _parent;
            private readonly Action _action;
            private TimeSpan _interval;
            private DateTime _nextDueTime;

            public Task(TaskScheduler parent, TimeSpan interval, Action action)
            {
                _parent = parent;
                _interval = interval;
                _action = action;
                _nextDueTime = DateTime.Now + interval;
            }

            public TimeSpan Interval
            {
                get { return _interval; }
                // A new interval applies only after the next run, because the due time is set when
                // the action finishes.
                set { _interval = value; }
            }

            public bool IsDue
            {
                get { return DateTime.Now >= _nextDueTime; }
            }

            public void Tick()
            {
                _action();
                _nextDueTime = DateTime.Now + _interval;
            }

            protected override void Dispose(bool managed)
            {
                if (managed)
                {
                    // Disposing a task is how a recurring action is stopped; the write lock waits
                    // for any pass that is running on another thread.
                    _parent._tasksLock.EnterWriteLock();
                    try
                    {
                        _parent._tasks.Remove(this);
                    }
                    finally
                    {
                        _parent._tasksLock.ExitWriteLock();
                    }
                }
            }
        }
    }
}
