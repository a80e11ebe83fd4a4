using System;
using System.IO;
using System.Net;
using Peldevio.Guardian.Modules.Web.Proxy;
using Xunit;

namespace Peldevio.Tests
{
    public class WebFilteringTests
    {
        [Fact]
        public void TheProxyRelaysAllowedRequestsAndAnswersBlockedOnesWith404()
        {
            var root = TestSupport.NewTemporaryDirectory();
            File.WriteAllText(Path.Combine(root, "index.html"), "hello from the origin");
            File.WriteAllText(Path.Combine(root, "secret.html"), "secret");
            // Random bytes compared through Latin1 check that every byte of a large body is
            // relayed unchanged.
            var large = new byte[300 * 1024];
            new Random().NextBytes(large);
            File.WriteAllBytes(Path.Combine(root, "large.bin"), large);
            var deviceCode = Guid.NewGuid();
            var proxyPort = TestSupport.FreePort();

            using (var origin = new StaticServer(root))
            using (var central = new CentralServer("blocked.example", origin.Address + "secret.html?from=" + origin.Address.Authority))
            using (FilteringProxy.Start(new IPEndPoint(IPAddress.Loopback, proxyPort), central.Address, deviceCode))
            {
                var allowed = TestSupport.GetThroughProxy(proxyPort, origin.Address + "index.html");
                Assert.StartsWith("HTTP/1.1 200", allowed);
                Assert.EndsWith("hello from the origin", allowed);
                Assert.EndsWith("hello from the origin", TestSupport.GetThroughProxy(proxyPort, origin.Address + "index.html", true));
                for (var i = 0; i < 5; i++)
                    Assert.EndsWith("\r\n\r\n" + TestSupport.Latin1.GetString(large), TestSupport.GetThroughProxy(proxyPort, origin.Address + "large.bin"));

                // The first address matches the blacklisted URL including its query; the second is
                // blocked by its host alone.
                foreach (var blocked in new[] { origin.Address + "secret.html?from=" + origin.Address.Authority, "http://blocked.example/any" })
                {
                    var answer = TestSupport.GetThroughProxy(proxyPort, blocked);
                    Assert.StartsWith("HTTP/1.1 404 ", answer);
                    Assert.EndsWith("\r\n\r\n", answer);
                }

                // Nine is 1 + 1 + 5 + 2 requests; the helper waits until that many matching lines
                // appear.
                Assert.Equal(9, central.LinesContaining("deviceCode=" + deviceCode, 9).Length);
            }
        }
    }
}
