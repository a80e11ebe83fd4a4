/*
 * Caches host-name lookups as a LoadingCache keyed by host name. A missing or expired entry is
 * loaded through a resolver delegate and then kept for a fixed interval. Keys compare with
 * StringComparer.OrdinalIgnoreCase, both in the cache and in its expiry policy, so "MyHost" and
 * "myhost" share one entry. The default resolver keeps the first address DNS returns.
 */
namespace Peldevio.Infrastructure.IO.Networking.Utilities
{
    using System;
    using System.Net;
    using Caching;

    /// <summary>
    /// Provides a cache for resolution of hostnames to their respective IP addresses.
    /// </summary>
    /// <remarks>
    /// Note that we are not hiding our inheritance on purpose.
    /// </remarks>
    public sealed class DnsCache : LoadingCache<String, IPAddress>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DnsCache"/> type.
        /// </summary>
        /// <param name="expireInterval">The <see cref="TimeSpan"/> indicating how long result values should stay within this <see cref="DnsCache"/> instance.</param>
        public DnsCache(TimeSpan expireInterval)
            : this(expireInterval, ResolveHostname)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsCache"/> type.
        /// </summary>
        /// <param name="expireInterval">The <see cref="TimeSpan"/> indicating how long result values should stay within this <see cref="DnsCache"/> instance.</param>
        /// <param name="resolverDelegate">A <see cref="Func{T,TResult}"/> to use for resolving values whose entries have expired.</param>
        public DnsCache(TimeSpan expireInterval, Func<String, IPAddress> resolverDelegate)
            : base(new AnonymousCacheLoader<String, IPAddress>(resolverDelegate), CachePolicies.ExpireAfter<String>(expireInterval, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Resolves the specified hostname to an IP address.
        /// </summary>
        /// <param name="hostname">A <see cref="String"/> to resolve the IP address for.</param>
        /// <returns>An <see cref="IPAddress"/>.</returns>
        private static IPAddress ResolveHostname(String hostname)
        {
            // Only the first returned address is kept, whatever its address family. A name with no
            // addresses throws IndexOutOfRangeException, and lookup failures surface as
            // SocketException from Dns.GetHostAddresses.
            return Dns.GetHostAddresses(hostname)[0];
        }
    }
}
