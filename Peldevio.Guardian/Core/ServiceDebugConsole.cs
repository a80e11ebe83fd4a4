using System;
using System.Reflection;
using System.ServiceProcess;

namespace Peldevio.Guardian.Core
{
    /// <summary>
    /// Runs a service in the console instead of under the service control manager.
    /// </summary>
    public static class ServiceDebugConsole
    {
        /// <summary>
        /// Starts the service with the arguments, waits for Enter or the end of standard input,
        /// stops the service and returns the exit code.
        /// </summary>
        public static int StartDebugging(ServiceBase service, string[] args)
        {
            Invoke(service, "OnStart", new object[] { args });
            Console.WriteLine("The service {0} is running. Press Enter to stop it.", service.ServiceName);
            Console.ReadLine();
            Invoke(service, "OnStop", new object[0]);
            Console.WriteLine("The service {0} has stopped.", service.ServiceName);
            return 0;
        }

        private static void Invoke(ServiceBase service, string methodName, object[] arguments)
        {
            try
            {
                typeof(ServiceBase).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, arguments);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }
    }
}
