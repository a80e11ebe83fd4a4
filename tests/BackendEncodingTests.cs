/*
 * Tests the Guardian backend's wire formats. These cover multipart and URL-encoded form bodies,
 * MIME header parsing, HTTP request, response and header lines, content types looked up in the
 * registry, an aspect interface called against a local CentralServer, and EnumerationEncoder.
 * Status and IStatusAspect are the sample enum and remote interface that the aspect test calls;
 * their numbers and names fix what the server must send back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Win32;
using Peldevio.Guardian.Backend;
using Peldevio.Guardian.Backend.Aspects;
using Peldevio.Guardian.Backend.Encoding;
using Peldevio.Guardian.Backend.Encoding.Mime;
using Peldevio.Guardian.Backend.Metadata;
using Peldevio.Guardian.Backend.Protocol;
using Xunit;

namespace Peldevio.Tests
{
    /// <summary>
    /// Status is tied to EnumerationEncoder, so its values are written as these numbers (ByUrl as
    /// "2") and the server's answers are read back through the same encoder.
    /// </summary>
    [TypeEncoder(typeof(EnumerationEncoder<Status>))]
    public enum Status
    {
        Safe = 0,
        ByDomain = 1,
        ByUrl = 2
    }

    public interface IStatusAspect : ICentralAspect
    {
        /// <summary>
        /// The server log checked in the aspect test shows the action name as the request path and
        /// the parameter name as a field, followed by the client's device code.
        /// </summary>
        [RemoteAction("getAddressBlockStatus")]
        [RequiresDeviceCode]
        Status Query(string address);
    }

    public class BackendEncodingTests
    {
        [Fact]
        public void MimeBodiesWriteMultipartAndUrlEncodedForms()
        {
            var target = new MemoryStream();
            // Both bodies write into one stream in call order. StreamMimeBody uses its name as
            // both name and filename, and the bytes 65 and 66 come out as the text AB.
            new StringMimeBody(Encoding.UTF8, "name", "value").GetContent("BOUNDARY", target);
            new StreamMimeBody("file.bin", new MemoryStream(new byte[] { 65, 66 }), "application/x-test").GetContent("BOUNDARY", target);
            var end = Encoding.ASCII.GetBytes(HttpMultipartProtocol.GetPostParametersEnd("BOUNDARY"));
            target.Write(end, 0, end.Length);

            var nl = Environment.NewLine;
            // Lines inside the parts end with Environment.NewLine, while the closing boundary ends
            // in a literal CRLF pair.
            Assert.Equal("--BOUNDARY" + nl + "Content-Disposition: form-data; name=\"name\"" + nl + nl + "value" + nl +
                         "--BOUNDARY" + nl + "Content-Disposition: file; name=\"file.bin\"; filename=\"file.bin\"" + nl +
                         "Content-Type: application/x-test" + nl + "Content-Transfer-Encoding: binary" + nl + nl + "AB" + nl +
                         "--BOUNDARY--\r\n\r\n", Encoding.ASCII.GetString(target.ToArray()));
            // A space becomes %20 rather than +, an & inside a value becomes %26, and é becomes
            // its two UTF-8 bytes.
            Assert.Equal("a%20b=1%262&c=%C3%A9", HttpMultipartProtocol.GetPostParameters(new[] { new KeyValuePair<string, string>("a b", "1&2"), new KeyValuePair<string, string>("c", "é") }));
        }

        [Fact]
        public void MimeHeadersParseValueAndAttributes()
        {
            // The boundary itself holds '=', so an attribute is split only at its first '='.
            var header = MimeHeader.ParseHeader("Content-Type: multipart/form-data; boundary=----=_Part_12; charset=utf-8");
            Assert.Equal("Content-Type", header.Name);
            Assert.Equal("multipart/form-data", header.Value);
            Assert.Equal("----=_Part_12", header.Attributes["boundary"]);
            // The written form puts no space after the value's semicolon but keeps "; " between
            // attributes.
            Assert.Equal("multipart/form-data;boundary=----=_Part_12; charset=utf-8", header.ToString());
            var again = MimeHeader.ParseHeader("Content-Type: multipart/form-data; charset=utf-8; boundary=----=_Part_12");
            // Equality and hash codes ignore attribute order, but a different attribute value
            // makes two headers unequal.
            Assert.True(header == again);
            Assert.Equal(header.GetHashCode(), again.GetHashCode());
            Assert.NotEqual(header, MimeHeader.ParseHeader("Content-Type: multipart/form-data; boundary=x; charset=utf-8"));
            var attributeOnly = MimeHeader.ParseHeader("X: a=b=c");
            // A first segment that holds '=' is read as an attribute, which leaves the value
            // empty.
            Assert.Equal("", attributeOnly.Value);
            Assert.Equal("b=c", attributeOnly.Attributes["a"]);
            // Assert.Throws needs the exact type, so the parser must throw Exception itself and
            // not a subclass.
            Assert.Throws<Exception>(() => MimeHeader.ParseHeader("no colon"));
            Assert.Equal("utf-8", MimeHeader.ParseHeader("Content-Type: text/plain; charset=utf-8;").Attributes["charset"]);

            var headers = new MimeHeaders { { "Content-Length", "1" } };
            // Names match without regard to case: this indexer replaces the one entry, and the
            // entry keeps its first spelling.
            headers["content-length"] = "2";
            Assert.True(headers.Contains("CONTENT-LENGTH"));
            Assert.Equal("Content-Length: 2" + Environment.NewLine, headers.ToString());
        }

        [Fact]
        public void HttpLinesAndHeadersParse()
        {
            string method, version, path, message;
            HttpStatusCode status;
            // The path is everything between the method and the version, spaces included; the
            // version loses its HTTP/ prefix.
            HttpMultipartProtocol.ParseRequestLine("GET /a b HTTP/1.1", out method, out version, out path);
            Assert.Equal(new[] { "GET", "1.1", "/a b" }, new[] { method, version, path });
            HttpMultipartProtocol.ParseResponseLine("HTTP/1.0 404 Not Found", out status, out version, out message);
            Assert.Equal(HttpStatusCode.NotFound, status);
            Assert.Equal(new[] { "1.0", "Not Found" }, new[] { version, message });

            // The line without a colon is skipped, and reading stops at the blank line, so the
            // body is not taken as a header. Only the first colon splits a line, and values are
            // trimmed.
            var headers = HttpMultipartProtocol.ParseHeaders(new StringReader("Host: a:80\r\nbroken\r\nX-Y:  z \r\n\r\nbody: no"));
            Assert.Equal(2, headers.Count);
            Assert.Equal("a:80", headers["host"]);
            Assert.Equal("z", headers["X-Y"]);
        }

        [Fact]
        public void ContentTypeComesFromTheRegistry()
        {
            // The extension's content type is written into the registry before the lookup; an
            // extension without a key falls back to application/octet-stream.
            using (var key = Registry.ClassesRoot.CreateSubKey(".pgtest")) key.SetValue("Content-Type", "application/x-pgtest");
            Assert.Equal("application/x-pgtest", MimeRegistry.GetContentTypeFromFile("/some/file.pgtest"));
            Assert.Equal("application/octet-stream", MimeRegistry.GetContentTypeFromFile("/some/file.pgunknown"));
        }

        [Fact]
        public void AnAspectCallIsPostedWithTheDeviceCodeAndItsAnswerDecoded()
        {
            var deviceCode = Guid.NewGuid();
            // The three queries below expect ByDomain for any address on the first host and ByUrl
            // only for the exact second address.
            using (var central = new CentralServer("blocked.example", "http://other.example/page"))
            {
                var aspect = new CentralClient(central.Address, deviceCode).GetAspect<IStatusAspect>();
                Assert.Equal(Status.ByDomain, aspect.Query("http://blocked.example/x"));
                Assert.Equal(Status.ByUrl, aspect.Query("http://other.example/page"));
                Assert.Equal(Status.Safe, aspect.Query("http://other.example/"));
                // Exactly one such log line must exist, so the device code goes with every call.
                Assert.Single(central.LinesContaining("/getAddressBlockStatus address=http://other.example/ deviceCode=" + deviceCode));

                // A client without a device code is expected to be refused with 403, which reaches
                // the caller as a WebException.
                var refused = Assert.Throws<WebException>(() => new CentralClient(central.Address, null).GetAspect<IStatusAspect>().Query("http://a.example/"));
                Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse) refused.Response).StatusCode);
            }
        }

        [Fact]
        public void EnumerationEncoderEncodesNumbersAndDecodesNumbersOrNames()
        {
            var encoder = new EnumerationEncoder<Status>();
            Assert.Equal("2", encoder.Encode(Status.ByUrl));
            // Decoding trims the whitespace around a number and accepts names in any case.
            Assert.Equal(Status.ByDomain, encoder.Decode(" 1\n"));
            Assert.Equal(Status.ByUrl, encoder.Decode("byurl"));
        }
    }
}
