/*
 * Runs the guardian's Program.Main the way a command line would and checks its exit code, its
 * console text and what it leaves behind. The checks cover service registrations made through an
 * sc command found on PATH, the DeviceCode saved in the executable's configuration, and a core
 * service that proxies HTTP and reports each request with its device code to a backend. The tests
 * change process-wide state such as environment variables, the Console streams and the guardian
 * settings. PATH and the Console streams are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Peldevio.Guardian;
using Xunit;

namespace Peldevio.Tests
{
    public class GuardianTests
    {
        [Fact]
        public void InstallRegistersBothServicesAndStoresTheDeviceCode()
        {
            var services = Path.Combine(TestSupport.NewTemporaryDirectory(), "services.txt");
            // SC_SERVICES names the file that is read back below; each expected line is a
            // tab-separated service name, quoted executable with its arguments, and start mode.
            Environment.SetEnvironmentVariable("SC_SERVICES", services);
            var path = Environment.GetEnvironmentVariable("PATH");
            // Putting the repository's stubs/sc folder at the front of PATH makes it the first
            // place searched when the install runs the sc command.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(TestSupport.RepositoryRoot, "stubs", "sc") + Path.PathSeparator + path);
            var deviceCode = Guid.NewGuid();
            try
            {
                Assert.Equal(0, Program.Main(new[] { "-install", "-deviceCode", deviceCode.ToString() }));
            }
            finally
            {
                // Restored even if Main throws, because PATH is shared by every test in the
                // process.
                Environment.SetEnvironmentVariable("PATH", path);
            }

            var lines = File.ReadAllLines(services);
            var executable = typeof(Program).Assembly.Location;
            Assert.Contains("PeldevioGuardianCore\t\"" + executable + "\" -service core\tauto", lines);
            Assert.Contains("PeldevioGuardianUpdater\t\"" + executable + "\" -service updater\tauto", lines);
            // The device code is read from the executable's own configuration file, so install
            // must have saved it there.
            var settings = ConfigurationManager.OpenExeConfiguration(executable).AppSettings.Settings;
            Assert.Equal(deviceCode.ToString(), settings["DeviceCode"].Value);
        }

        [Fact]
        public void InstallWithAMalformedDeviceCodeFails()
        {
            var original = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try
            {
                // A non-GUID device code makes Main return -1 and report on standard error instead
                // of throwing.
                Assert.Equal(-1, Program.Main(new[] { "-install", "-deviceCode", "not-a-guid" }));
            }
            finally
            {
                Console.SetError(original);
            }
            Assert.Contains("An error occurred whilst installing the application", error.ToString());
        }

        [Fact]
        public void CoreServiceInTheConsoleFiltersRequestsWithTheDeviceCode()
        {
            var deviceCode = Guid.NewGuid().ToString();
            var proxyPort = TestSupport.FreePort();
            using (var central = new CentralServer("blocked.example"))
            {
                TestSupport.SetGuardianSettings(new Dictionary<string, string>
                {
                    { "ProxyAddress", "127.0.0.1" }, { "ProxyPort", proxyPort.ToString() },
                    { "BackendAddress", central.Address.ToString() }, { "DeviceCode", deviceCode }
                });
                string answer = null;
                var original = Console.In;
                // The request is issued from the reader that Main consumes while it waits for
                // Enter, so it runs while the proxy is still listening; answer is only filled in
                // that way.
                Console.SetIn(new ActingReader(() => answer = TestSupport.GetThroughProxy(proxyPort, "http://blocked.example/page")));
                try
                {
                    var output = TestSupport.CaptureOutput(() => Assert.Equal(0, Program.Main(new[] { "-service", "core", "-console" })));
                    Assert.Contains("Press Enter to stop it.", output);
                }
                finally
                {
                    Console.SetIn(original);
                }

                // The proxy answered this URL with a 404 whose text ends at the blank line after
                // the headers, and the backend recorded exactly one lookup carrying the address
                // and the device code.
                Assert.StartsWith("HTTP/1.1 404 ", answer);
                Assert.EndsWith("\r\n\r\n", answer);
                Assert.Single(central.LinesContaining("address=http://blocked.example/page deviceCode=" + deviceCode));
                // The service has stopped, so the proxy no longer listens.
                Assert.ThrowsAny<Exception>(() => TestSupport.GetThroughProxy(proxyPort, "http://blocked.example/page"));
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("-service bogus")]
        public void AMissingOrUnknownServiceIsRejected(string args)
        {
            // RemoveEmptyEntries turns the empty case into an empty argument array, so a missing
            // and an unknown service both end in -1 and the same message.
            var output = TestSupport.CaptureOutput(() => Assert.Equal(-1, Program.Main(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))));
            Assert.Contains("Unrecognized service execution requested.", output);
        }
    }
}
