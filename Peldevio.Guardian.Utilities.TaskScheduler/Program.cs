/*
 * Reads the action and taskName arguments and performs one maintenance action with them. It kills
 * processes by name, or stops or deletes scheduled tasks in the Task Scheduler root folder. It
 * acts either on one task whose name matches exactly, ignoring case, or on every task whose name
 * contains the text. One TaskService connection, disposed at the end, serves every branch. A
 * failure on one process or task is written to the console, and the loop goes on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.TaskScheduler;

namespace Peldevio.Guardian.Utilities.TaskScheduler
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var parameters = new CommandLineArguments(args);
            var action = parameters["action"];
            var taskName = parameters["taskName"];

            // Exits with no output when either argument is missing, since the indexer yields null
            // for absent names.
            if (action == null || taskName == null)
            {
                return;
            }

            using (var taskService = new TaskService())
            {
                // Actions are matched case-sensitively, so "Kill" reaches the default branch even
                // though parameter names ignore case.
                switch (action)
                {
                    case "kill":
                        // Takes the process name without its file extension; no match gives an
                        // empty array, and the loop does nothing.
                        var processesByName = Process.GetProcessesByName(taskName);

                        for (var i = 0; i < processesByName.Length; i++)
                        {
                            var process = processesByName[i];
                            Console.WriteLine("Killing: " + process.ProcessName);

                            // Every exception is caught, for example from a process that has
                            // already exited, so the remaining processes are still killed.
                            try
                            {
                                process.Kill();
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine("An error occurred whilst killing a process: " + e);
                            }
                        }
                        break;
                    case "stop":

                        if (DoesTaskExist(taskName, taskService))
                        {
                            Console.WriteLine("Stopping task: " + taskName);

                            try
                            {
                                taskService.RootFolder.Tasks[taskName].Stop();
                            }
                            catch (COMException e)
                            {
                                Console.WriteLine("An error occurred whilst stopping a task: " + e);
                            }
                        }

                        break;
                    case "stopany":
                        Console.WriteLine("Stopping tasks similar to: " + taskName);
                        // Copied to an array so the set of tasks is fixed before any is stopped.
                        var rootFolderTasks = taskService.RootFolder.Tasks.ToArray();

                        for (var i = 0; i < rootFolderTasks.Length; i++)
                        {
                            var task = rootFolderTasks[i];
                            // Only a COMException is caught and the loop continues; any other
                            // exception ends the program.
                            try
                            {
                                // Contains is an ordinal, case-sensitive substring test, unlike
                                // the exact-name check that stop and delete use.
                                if (task.Name.Contains(taskName))
                                {
                                    task.Stop();
                                }
                            }
                            catch (COMException e)
                            {
                                Console.WriteLine("An error occurred whilst stopping a task: " + e);
                            }
                        }

                        break;
                    case "delete":
                        if (DoesTaskExist(taskName, taskService))
                        {
                            Console.WriteLine("Deleting task: " + taskName);

                            try
                            {
                                taskService.RootFolder.DeleteTask(taskName);
                            }
                            catch (COMException e)
                            {
                                Console.WriteLine("An error occurred whilst stopping a task: " + e);
                            }
                        }

                        break;
                    case "deleteany":
                        Console.WriteLine("Deleting tasks similar to: " + taskName);
                        // Tasks are deleted while the loop runs, so it walks this array rather
                        // than the live collection.
                        var tasks = taskService.RootFolder.Tasks.ToArray();

                        for (var i = 0; i < tasks.Length; i++)
                        {
                            var task = tasks[i];
                            try
                            {
                                if (task.Name.Contains(taskName))
                                {
                                    // Passes the matched task's own name, so exactly that task is
                                    // deleted and not one named by the search text.
                                    taskService.RootFolder.DeleteTask(task.Name);
                                }
                            }
                            catch (COMException e)
                            {
                                Console.WriteLine("An error occurred whilst stopping a task: " + e);
                            }
                        }
                        break;
                    default:
                        Console.WriteLine("Unrecognized action: " + action);
                        break;
                }
            }
        }
        /// <summary>
        /// Returns true at the first root-folder task whose name equals taskName, ignoring case, so
        /// "Updater" matches "updater"; tasks in subfolders are never found.
        /// </summary>
        private static bool DoesTaskExist(string taskName, TaskService taskService)
        {
            return taskService.RootFolder.Tasks.Any(t => StringComparer.OrdinalIgnoreCase.Equals(t.Name, taskName));
        }
    }
}
