/*
 * Turns a fixed set of HTTP failures into exceptions that can also be sent back to the client as a
 * bare HTTP/1.1 response. Each failure is thrown, then caught by the proxy, which calls WriteTo to
 * send the response on the client connection. The response is only a status line and a blank line,
 * with no headers or body.
 */
using System;
using System.Net;
using System.Text;

using Peldevio.Infrastructure;
using Peldevio.Infrastructure.IO.Networking;
using Peldevio.Infrastructure.IO.Networking.Connections;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    [Serializable]
    internal sealed class HttpException : NetworkException
    {
        /// <summary>
        /// Each getter builds a new instance, so a throw never shares an exception object or its
        /// stack trace with another throw.
        /// </summary>
        public static HttpException NotFound
        {
            get { return new HttpException("A requested resource was not found on the server.", HttpStatusCode.NotFound); }
        }

        public static HttpException NotImplemented
        {
            get { return new HttpException("The operation is not implemented by the server.", HttpStatusCode.NotImplemented); }
        }

        public static HttpException BadRequest
        {
            get { return new HttpException("The server was unable to recognize the HTTP request.", HttpStatusCode.BadRequest); }
        }

        private readonly HttpStatusCode _statusCode;

        private HttpException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            _statusCode = statusCode;
        }

        public void WriteTo(IConnection connection)
        {
            byte[] data = ToByteArray();
            connection.SendAll(data, 0, data.Length);
        }

        public byte[] ToByteArray()
        {
            // ASCII is enough because the messages are fixed English text.
            return Encoding.ASCII.GetBytes(ToString());
        }

        public override string ToString()
        {
            // The cast passes the numeric value, 404 for NotFound, rather than the enum name, and
            // Message stands where a reason phrase goes.
            return "HTTP/1.1 {0} {1}\r\n\r\n".F((int) _statusCode, Message);
        }
    }
}
