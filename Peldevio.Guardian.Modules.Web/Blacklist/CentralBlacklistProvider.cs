using System;

namespace Peldevio.Guardian.Modules.Web.Blacklist
{
    /// <summary>
    /// Asks the central server for the block status of an address.
    /// </summary>
    internal sealed class CentralBlacklistProvider : IBlacklistProvider
    {
        private readonly IBlacklistAspect _aspect;

        public CentralBlacklistProvider(IBlacklistAspect aspect)
        {
            _aspect = aspect;
        }

        public BlockStatus GetBlockStatus(Uri requestUri)
        {
            return _aspect.GetAddressBlockStatus(requestUri.ToString());
        }
    }
}
