/*
 * Builds and parses text pieces of HTTP messages. The multipart builders each emit one part's
 * header lines; the body classes write a part's payload after them, and GetPostParametersEnd
 * closes the whole body. The parsers split HTTP start lines and header blocks into their fields.
 * GetPostParameters builds a URL-encoded form body, and GetEncoding turns a content type into a
 * text encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Peldevio.Infrastructure;

namespace Peldevio.Guardian.Backend.Encoding.Mime
{
    public static class HttpMultipartProtocol
    {
        /// <summary>
        /// Emits the boundary line, the Content-Disposition line, a blank line and then the value.
        /// AppendLine uses Environment.NewLine, so line endings follow the host platform.
        /// </summary>
        public static string GetMultipartPostParameter(string name, string value, string boundary)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--{0}".F(boundary));
            sb.AppendLine("Content-Disposition: form-data; name=\"{0}\"".F(name));
            sb.AppendLine();
            sb.AppendLine(value);
            return sb.ToString();
        }

        /// <summary>
        /// Ends with a blank line and writes no payload, so the caller must write the raw file
        /// bytes right after this text.
        /// </summary>
        public static string GetMultipartPostParameterFile(string name, string filename, string boundary, string contentType)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("--{0}".F(boundary));
            sb.AppendLine("Content-Disposition: file; name=\"{0}\"; filename=\"{1}\"".F(name, filename));
            sb.AppendLine("Content-Type: {0}".F(contentType));
            sb.AppendLine("Content-Transfer-Encoding: binary");
            sb.AppendLine();
            return sb.ToString();
        }

        public static string GetPostParameters(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // Both key and value are percent-escaped before joining with '&', so a pair of "a b"
            // and "1&2" becomes "a%20b=1%262".
            return String.Join("&", parameters.Select(pair => "{0}={1}".F(Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value))));
        }

        public static System.Text.Encoding GetEncoding(string contentType)
        {
            // A full content type names its encoding in the charset parameter.
            string charset = contentType.Split(';').Select(part => part.Trim()).FirstOrDefault(part => part.StartsWith("charset=", StringComparison.OrdinalIgnoreCase));
            // With "text/html; charset=\"utf-8\"" the charset part yields utf-8 with its quotes
            // trimmed. Without a charset part, the whole content type string is passed as the
            // encoding name.
            return System.Text.Encoding.GetEncoding(charset == null ? contentType : charset.Substring("charset=".Length).Trim('"'));
        }

        public static string GetPostParametersEnd(string boundary)
        {
            // The closing delimiter adds "--" after the boundary, which marks the end of the
            // multipart body.
            return "--" + boundary + "--" + "\r\n\r\n";
        }

        /// <summary>
        /// The path runs from the first to the last space, so it may contain spaces itself. For
        /// "GET /a b HTTP/1.1" this gives method "GET", path "/a b" and version "1.1".
        /// </summary>
        public static void ParseRequestLine(string line, out string requestMethod, out string version, out string requestPath)
        {
            int pathStart = line.IndexOf(' ');
            int versionStart = line.LastIndexOf(' ');
            requestMethod = line.Substring(0, pathStart);
            version = line.Substring(versionStart).Trim().Replace("HTTP/", "");
            requestPath = line.Substring(pathStart, versionStart - pathStart).Trim();
        }

        /// <summary>
        /// For "HTTP/1.1 200 OK" this gives version "1.1" and message "OK", and " 200", the text
        /// between the first two spaces, is parsed into the status code.
        /// </summary>
        public static void ParseResponseLine(string line, out HttpStatusCode statusCode, out string version, out string statusMessage)
        {
            int versionStart = line.IndexOf(' ');
            int statusCodeStart = line.IndexOf(' ', versionStart + 1);
            statusCode = (HttpStatusCode)Enum.Parse(typeof(HttpStatusCode), line.Substring(versionStart, statusCodeStart - versionStart));
            version = line.Substring(0, versionStart).Trim().Replace("HTTP/", "");
            statusMessage = line.Substring(statusCodeStart).Trim();
        }

        /// <summary>
        /// Reads lines until a blank line or the end of the reader. Each line is split at its first
        /// colon only, so values such as times keep their own colons. Lines without a colon are
        /// skipped. Keys match ignoring case, and a repeated header keeps its last value.
        /// </summary>
        public static Dictionary<string, string> ParseHeaders(TextReader reader)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (true)
            {
                string line = reader.ReadLine();
                if (string.IsNullOrWhiteSpace(line))
                {
                    break;
                }
                string[] parts = line.Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    headers[parts[0]] = parts[1].Trim();
                }
                if (reader.Peek() == -1)
                {
                    break;
                }
            }
            return headers;
        }
    }
}
