using System;

namespace Peldevio.Guardian.Modules.Web.Blacklist
{
    interface IBlacklistProvider
    {
        BlockStatus IsFiltered(Uri requestUri);
    }
}
