/*
 * Defines block verdicts for web addresses and a remote central action, marked as requiring a
 * device code, that returns the verdict for one address.
 */
using System.Diagnostics.Contracts;
using Peldevio.Guardian.Backend;
using Peldevio.Guardian.Backend.Aspects;
using Peldevio.Guardian.Backend.Encoding;
using Peldevio.Guardian.Backend.Metadata;
using Peldevio.Guardian.Backend.Protocol;

namespace Peldevio.Guardian.Modules.Web.Blacklist
{
    [TypeEncoder(typeof(EnumerationEncoder<BlockStatus>))]
    internal enum BlockStatus
    {
        /// <summary>
        /// The sign carries meaning: negative means not blocked but unsafe, zero means safe, and
        /// positive values say whether the domain or the full URL matched.
        /// </summary>
        NotBlockedUnsafe = -1,
        NotBlockedSafe = 0,
        ByDomain = 1,
        ByUrl = 2,
    }

    internal interface IBlacklistAspect : ICentralAspect
    {
        [RemoteAction("getAddressBlockStatus")]
        [RequiresDeviceCode]
        BlockStatus GetAddressBlockStatus(string address);
    }
}
