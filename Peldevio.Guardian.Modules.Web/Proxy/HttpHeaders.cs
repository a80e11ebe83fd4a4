/*
 * Holds HTTP header fields as a dictionary whose keys ignore case, and writes them back out one
 * "Key: Value" line per entry. The parser fills it, and requests serialize it through AppendTo.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Peldevio.Infrastructure;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    public sealed class HttpHeaders : Dictionary<string, string>
    {
        public static readonly HttpHeaders Empty = new HttpHeaders();

        /// <summary>
        /// Keys compare ordinally ignoring case, so "host" and "Host" name the same entry and a
        /// repeated header overwrites the earlier one.
        /// </summary>
        public HttpHeaders()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            
        }

        public bool CheckHeader(string key, string value)
        {
            // The value comparison also ignores case, so "keep-alive" matches "Keep-Alive".
            return ContainsKey(key) && (this[key].Equals(value, StringComparison.OrdinalIgnoreCase));
        }

        public void AppendTo(StringBuilder builder)
        {
            foreach (var header in this)
                builder.AppendLine("{0}: {1}".F(header.Key, header.Value));
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            AppendTo(builder);

            return builder.ToString();
        }
    }
}
