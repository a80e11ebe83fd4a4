/*
 * Writes the device code, when one is given, into the executable's appSettings, then registers the
 * core service and, only if sc exits with 0, the updater service. The result is the first nonzero
 * sc exit code, or 0.
 */
using System;
using System.Configuration;
using System.Diagnostics;

namespace Peldevio.Guardian.Core.Installation
{
    /// <summary>
    /// Installs the application: registers its core and updater services with the service control
    /// manager through Windows' sc command, and stores the device code in its appSettings.
    /// </summary>
    public static class Installer
    {
        public static int InstallApplication(string applicationPath, Guid? deviceCode)
        {
            if (deviceCode != null)
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(applicationPath);
                // Removing first means a reinstall leaves a single DeviceCode entry holding the
                // new code.
                configuration.AppSettings.Settings.Remove("DeviceCode");
                configuration.AppSettings.Settings.Add("DeviceCode", deviceCode.ToString());
                configuration.Save(ConfigurationSaveMode.Modified);
            }

            var exitCode = RegisterService(CoreService.Name, applicationPath, "core");
            return exitCode != 0 ? exitCode : RegisterService(UpdaterService.Name, applicationPath, "updater");
        }

        private static int RegisterService(string serviceName, string applicationPath, string service)
        {
            // For example: create PeldevioGuardianCore binPath= "\"C:\app\g.exe\" -service core"
            // start= auto. The inner quotes keep a path with spaces whole, and the service starts
            // the executable with its service switch.
            var arguments = string.Format("create {0} binPath= \"\\\"{1}\\\" -service {2}\" start= auto", serviceName, applicationPath, service);

            using (var sc = Process.Start(new ProcessStartInfo("sc", arguments) { UseShellExecute = false }))
            {
                sc.WaitForExit();
                return sc.ExitCode;
            }
        }
    }
}
