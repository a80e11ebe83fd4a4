using System;
using System.Net;

using Peldevio.Infrastructure.IO.Networking.Utilities;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    /// <summary>
    /// Resolves the origin server's endpoint of a request URI through a <see cref="DnsCache"/>.
    /// </summary>
    internal sealed class DnsEndpointResolver : IEndpointResolver
    {
        private readonly DnsCache _cache;

        public DnsEndpointResolver(DnsCache cache)
        {
            _cache = cache;
        }

        public EndPoint ResolveUri(Uri uri)
        {
            return new IPEndPoint(_cache.Get(uri.Host), uri.Port);
        }
    }
}
