/*
 * Contract that maps a request URI to its block status.
 */
using System;

namespace Peldevio.Guardian.Modules.Web.Blacklist
{
    interface IBlacklistProvider
    {
        BlockStatus GetBlockStatus(Uri requestUri);
    }
}
