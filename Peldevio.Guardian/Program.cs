/*
 * Decides what the process does from its switches: it installs the application when install is
 * present, and otherwise runs the core or updater service named by service. Before dispatching, it
 * fixes the working directory and the shadow-copy settings and hooks assembly resolution, so later
 * loads of missing assemblies go through the deployed application.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Peldevio.Guardian.Core;
using Peldevio.Guardian.Core.Installation;
using Peldevio.Guardian.Deployment;

namespace Peldevio.Guardian
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Relative paths resolve against the executable's folder, whatever directory the
            // process was started from.
            Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            CommandLineArguments commandLine = new CommandLineArguments(args);
            bool consoleMode = commandLine["console"] != null;

            // Shadow copying assemblies from the base directory leaves the files on disk
            // replaceable while they are loaded.
            AppDomain.CurrentDomain.SetShadowCopyPath(AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetShadowCopyFiles();
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            // Install is checked first, so it wins over any service switch given alongside it. Any
            // exception, including a malformed deviceCode rejected by Guid.Parse, is written to
            // standard error and ends the process with -1.
            if (commandLine["install"] != null)
            {
                try
                {
                    return InstallApplication(commandLine);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("An error occurred whilst installing the application: " + ex);
                    return -1;
                }
            }

            // A service switch with no value is stored as "true" and, like a missing switch, falls
            // through to the default case.
            switch (commandLine["service"])
            {
                case "core":
                    return ExecuteCoreService(args, consoleMode);
                case "updater":
                    return ExecuteUpdaterService(args, consoleMode);
                default:
                    Console.WriteLine("Unrecognized service execution requested.");
                    return -1;
            }
        }

        private static int InstallApplication(CommandLineArguments args)
        {
            Guid? deviceCode = null;

            if (args["deviceCode"] != null)
            {
                deviceCode = Guid.Parse(args["deviceCode"]);
            }

            // Passes the executable's own path and the optional code, and the installer's return
            // value becomes the exit code.
            return Installer.InstallApplication(typeof(Program).Assembly.Location, deviceCode);
        }

        private static int ExecuteCoreService(string[] args, bool consoleMode = false)
        {
            var coreService = new CoreService();

            if (consoleMode)
            {
                // With console, the core service runs through the debug console instead of the
                // service control manager, and that call's result becomes the exit code.
                return ServiceDebugConsole.StartDebugging(coreService, args);
            }

            ServiceBase.Run(coreService);
            return 0;
        }

        private static int ExecuteUpdaterService(string[] args, bool consoleMode = false)
        {
            var updaterService = new UpdaterService();
            // The updater always runs under the service control manager.
            ServiceBase.Run(updaterService);
            return 0;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Outside a deployed application no resolution is attempted. A name that the deployment
            // cannot resolve gives null, so the runtime's own lookup fails as usual (optional
            // probes, such as satellite resource assemblies, fail quietly).
            if (ApplicationDeployment.IsDeployed)
            {
                try
                {
                    return ApplicationDeployment.Current.ResolveAssembly(args.Name);
                }
                catch (DeploymentException ex)
                {
                    Console.Error.WriteLine("An error occurred whilst resolving a deployed assembly. {0}", ex);
                    return null;
                }
            }

            return null;
        }
    }
}
