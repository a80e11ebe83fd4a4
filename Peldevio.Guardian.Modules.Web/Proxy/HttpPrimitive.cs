/*
 * Base for HTTP messages that keep a header dictionary and a version string and can serialize
 * their head. Subclasses supply only StatusLine. WriteTo sends that line, the headers and a
 * terminating blank line as ASCII, and never sends a body.
 */
using System;
using System.Text;

using Peldevio.Infrastructure.IO;
using Peldevio.Infrastructure.IO.Networking;
using Peldevio.Infrastructure.IO.Networking.Connections;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    internal abstract class HttpPrimitive
    {
        private readonly HttpHeaders _headers;
        private readonly string _version;

        /// <summary>
        /// Subclasses build this line from their own fields. It comes first in both WriteTo and
        /// ToString.
        /// </summary>
        public abstract string StatusLine { get; }

        protected HttpPrimitive(HttpHeaders headers, string version)
        {
            _headers = headers;
            _version = version;
		}

        /// <summary>
        /// The getter is true only for a Connection value of Keep-Alive in any case. The setter
        /// overwrites any existing value.
        /// </summary>
        public bool KeepAlive
        {
            get { return _headers.CheckHeader("Connection", "Keep-Alive"); }
            set { _headers["Connection"] = value ? "Keep-Alive" : "Close"; }
        }

	    /// <summary>
	    /// The same dictionary passed to the constructor is returned, so changes made through it
	    /// alter what WriteTo sends.
	    /// </summary>
	    public HttpHeaders Headers
	    {
			get { return _headers; }
	    }

        /// <summary>
        /// Returns Zero both when the header is missing and when its value does not parse as a
        /// long.
        /// </summary>
        public ByteMeasure ContentLength
        {
            get
            {
                long rawLength;

                return ((Headers.ContainsKey("Content-Length")) && (Int64.TryParse(Headers["Content-Length"], out rawLength)))
                           ? ByteMeasure.FromBytes(rawLength)
                           : ByteMeasure.Zero;
            }
        }

		public string Version
		{
			get { return _version; }
		}

		/// <summary>
		/// The blank line from the final AppendLine ends the head, so the receiver can start
		/// reading the body right after it.
		/// </summary>
		public void WriteTo(IConnection connection)
        {
            var builder = new StringBuilder();
            builder.AppendLine(StatusLine);
            Headers.AppendTo(builder);
            builder.AppendLine();

            byte[] data = Encoding.ASCII.GetBytes(builder.ToString());

            connection.SendAll(data);
        }

        /// <summary>
        /// Unlike WriteTo, this adds no closing blank line.
        /// </summary>
        public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendLine(StatusLine);
			Headers.AppendTo(builder);

			return builder.ToString();
		}
	}
}
