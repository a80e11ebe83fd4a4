using System;
using System.Net;
using Peldevio.Guardian.Backend;
using Peldevio.Guardian.Modules.Web.Blacklist;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    /// <summary>
    /// Starts the filtering web proxy, which checks each request against the central blacklist.
    /// </summary>
    public static class FilteringProxy
    {
        /// <summary>
        /// Starts the proxy on the endpoint; disposing the result stops it.
        /// </summary>
        public static IDisposable Start(EndPoint endpoint, Uri backendAddress, Guid? deviceCode)
        {
            var aspect = new CentralClient(backendAddress, deviceCode).GetAspect<IBlacklistAspect>();
            return new LightweightProxyServer(endpoint, new BlacklistFilteringDelegate(new CentralBlacklistProvider(aspect)));
        }
    }
}
