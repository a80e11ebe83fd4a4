/*
 * Parses an HTTP request head from a stream into an HttpRequest. The header block is read
 * character by character up to the first blank line. The request line is then split, the header
 * lines are collected, and an absolute URI is built from the Host header and the path. Running out
 * of input yields false. A missing Host header escapes as HttpException.BadRequest for the caller
 * to answer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using Peldevio.Infrastructure;
using Peldevio.Infrastructure.IO;

namespace Peldevio.Guardian.Modules.Web.Proxy
{
    internal static class HttpParser
    {
        /// <summary>
        /// Stops right after the CRLFCRLF, so the stream's position marks where the body starts,
        /// which the proxy uses to forward leftover bytes. If the stream ends first, ReadChar
        /// throws EndOfStreamException.
        /// </summary>
        private static TextReader ReadToBody(BinaryReader reader)
        {
            var headerBuilder = new StringBuilder();
            char ch;

            do
            {
                ch = reader.ReadChar();
                headerBuilder.Append(ch);
            } while (!((ch == '\n') && (headerBuilder.ToString().EndsWith("\r\n\r\n"))));

            return new StringReader(headerBuilder.ToString());
        }

        private static void ParseRequestLine(string line, out string requestMethod, out string version, out string requestPath)
        {
            string[] values = line.Split(new[] {' '}, 3);

            requestMethod = values[0];
            requestPath = values[1];
            version = values[2].Replace("HTTP/", "");
        }

        private static void ParseResponseLine(string line, out HttpStatusCode statusCode, out string version, out string statusMessage)
        {
            string[] values = line.Split(new[] {' '}, 3);

            version = values[0].Replace("HTTP/", "");
            // Enum.Parse also accepts a numeric string, so "200" maps to HttpStatusCode.OK.
            statusCode = (HttpStatusCode) Enum.Parse(typeof (HttpStatusCode), values[1]);
            statusMessage = values[2];
        }

        /// <summary>
        /// Stops at the first blank or whitespace-only line. Lines without a colon are skipped. The
        /// split happens at the first colon only, so "Host: a.com:8080" keeps the port in the
        /// value.
        /// </summary>
        private static HttpHeaders ParseHeaders(TextReader reader)
        {
            var headers = new HttpHeaders();

            do
            {
                string line = reader.ReadLine();

                if (String.IsNullOrWhiteSpace(line))
                    break;

                var keyValue = line.Split(new[] {':'}, 2);

                if (keyValue.Length == 2)
                    headers[keyValue[0]] = keyValue[1].Trim();
            } while (reader.Peek() != -1);

            return headers;
        }

        public static bool TryParseRequest(Stream stream, out HttpRequest request)
        {
            try
            {
                using (var reader = ReadToBody(new BinaryReader(stream, Encoding.ASCII)))
                {
                    string requestMethod;
                    string version;
                    string requestPath;

                    string rawLine = reader.ReadLine();
                    ParseRequestLine(rawLine, out requestMethod, out version, out requestPath);

                    HttpHeaders headers = ParseHeaders(reader);

                    // Only EndOfStreamException is caught below, so this exception reaches the
                    // caller.
                    if (!headers.ContainsKey("Host"))
                        throw HttpException.BadRequest;

                    // The lowercase key works because HttpHeaders ignores case.
                    string host = headers["host"];
                    int index;

                    if (requestPath.StartsWith("http://"))
                    {
                        // Drops the scheme and the authority, so only the path and query remain.
                        index = requestPath.IndexOf('/', "http://".Length);
                        requestPath = index < 0 ? String.Empty : requestPath.Remove(0, index);
                    }

                    // Leading slashes are removed so the format below joins host and path with
                    // exactly one slash.
                    requestPath = requestPath.TrimStart('/');

                    // The authority always comes from the Host header, not from an absolute
                    // request target.
                    var requestUri = new Uri("http://{0}/{1}".F(host, requestPath), UriKind.Absolute);

                    request = new HttpRequest(headers, version, requestMethod, requestUri);

                    return true;
                }
            }
            catch (EndOfStreamException)
            {
                request = null;

                return false;
            }
        }
    }
}
