using System;
using Peldevio.Guardian.Modules.Web.Proxy;

namespace Peldevio.Guardian.Modules.Web.Blacklist
{
    /// <summary>
    /// Filters a request whose address the blacklist blocks by domain or by URL.
    /// </summary>
    internal sealed class BlacklistFilteringDelegate : IFilteringDelegate
    {
        private readonly IBlacklistProvider _provider;

        public BlacklistFilteringDelegate(IBlacklistProvider provider)
        {
            _provider = provider;
        }

        public bool IsFiltered(Uri uri)
        {
            var status = _provider.GetBlockStatus(uri);
            return status == BlockStatus.ByDomain || status == BlockStatus.ByUrl;
        }
    }
}
