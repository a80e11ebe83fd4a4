using System;
using System.Configuration;
using System.Net;
using System.ServiceProcess;
using Peldevio.Guardian.Modules.Web.Proxy;
using Peldevio.Infrastructure.Patterns.Disposal;

namespace Peldevio.Guardian.Core
{
    /// <summary>
    /// Runs the filtering web proxy on the endpoint in the settings, checking each request with the
    /// central backend under the stored device code.
    /// </summary>
    public sealed class CoreService : ServiceBase
    {
        public const string Name = "PeldevioGuardianCore";

        private IDisposable _proxy;

        public CoreService()
        {
            ServiceName = Name;
        }

        protected override void OnStart(string[] args)
        {
            // The appSettings of this executable, where the installer stores the device code.
            var settings = ConfigurationManager.OpenExeConfiguration(typeof(CoreService).Assembly.Location).AppSettings.Settings;
            var endpoint = new IPEndPoint(IPAddress.Parse(settings["ProxyAddress"].Value), int.Parse(settings["ProxyPort"].Value));
            var deviceCode = settings["DeviceCode"] == null || settings["DeviceCode"].Value == "" ? (Guid?) null : Guid.Parse(settings["DeviceCode"].Value);

            _proxy = FilteringProxy.Start(endpoint, new Uri(settings["BackendAddress"].Value), deviceCode);
        }

        protected override void OnStop()
        {
            _proxy.SafeDispose();
            _proxy = null;
        }
    }
}
