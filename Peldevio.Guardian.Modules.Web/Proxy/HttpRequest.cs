/*
 * Represents a parsed client request: the method, the absolute URI built by the parser, and
 * headers inherited from HttpPrimitive. Its status line is rewritten in origin form for forwarding
 * to the target server.
 */
using System;

using Peldevio.Infrastructure;
using Peldevio.Infrastructure.IO;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    internal sealed class HttpRequest : HttpPrimitive
    {
        private readonly string _requestMethod;
        private readonly Uri _requestUri;

        public HttpRequest(HttpHeaders headers, string version, string requestMethod, Uri requestUri)
            : base(headers, version)
        {
            _requestMethod = requestMethod;
            _requestUri = requestUri;
        }

        public string Host
        {
            // Returns an empty string rather than throwing when no Host header exists.
            get { return (Headers.ContainsKey("Host")) ? Headers["Host"] : String.Empty; }
        }

        public string Method
        {
            get { return _requestMethod; }
        }

        public Uri RequestUri
        {
            get { return _requestUri; }
        }

        public override string StatusLine
        {
            get { return "{0} {1} HTTP/{2}".F(Method.ToUpper(), RequestUri.PathAndQuery, Version); }
        }
    }
}
