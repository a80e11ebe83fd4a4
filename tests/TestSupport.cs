using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Tests share the process's current directory, environment and console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldevio.Tests
{
    internal static class TestSupport
    {
        public static string RepositoryRoot
        {
            get
            {
                var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(directory.FullName, "stubs"))) directory = directory.Parent;
                return directory.FullName;
            }
        }

        public static string NewTemporaryDirectory()
        {
            // The GUID in "N" format gives 32 hex digits, so each call makes a new, empty folder;
            // nothing here deletes it.
            var path = Path.Combine(Path.GetTempPath(), "peldevio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static int FreePort()
        {
            // Binding port 0 lets the system choose a free port, which is read back and released
            // for the caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Maps each byte to one char, so binary answers compare whole.</summary>
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>Sends one GET for an absolute URL through an HTTP proxy and returns the whole answer.
        /// With split, the headers go in two writes, a moment apart.</summary>
        public static string GetThroughProxy(int proxyPort, string url, bool split = false)
        {
            using (var client = new TcpClient("127.0.0.1", proxyPort))
            {
                var uri = new Uri(url);
                // The request line carries the absolute URL, as a proxy expects, and
                // Proxy-Connection: close makes the proxy end the connection after the answer so
                // ReadToEnd returns.
                var request = Encoding.ASCII.GetBytes("GET " + url + " HTTP/1.1\r\nHost: " + uri.Authority + "\r\nProxy-Connection: close\r\n\r\n");
                var stream = client.GetStream();
                // For a 90-byte request with split, 45 bytes go first and the other 45 after the
                // pause; without split the second write sends zero bytes.
                var first = split ? request.Length / 2 : request.Length;
                stream.Write(request, 0, first);
                if (split) Thread.Sleep(300);
                stream.Write(request, first, request.Length - first);
                // A proxy that never answers or never closes fails the read after ten seconds
                // instead of hanging the test.
                stream.ReadTimeout = 10000;
                return new StreamReader(stream, Latin1).ReadToEnd();
            }
        }

        public static void SetGuardianSettings(IDictionary<string, string> values)
        {
            // Opens the configuration file that belongs to the Guardian's assembly, so the
            // settings written here are the ones it reads.
            var configuration = ConfigurationManager.OpenExeConfiguration(typeof(Peldevio.Guardian.Program).Assembly.Location);
            foreach (var pair in values)
            {
                // Removing first makes the given value replace any existing entry for the key.
                configuration.AppSettings.Settings.Remove(pair.Key);
                configuration.AppSettings.Settings.Add(pair.Key, pair.Value);
            }
            configuration.Save(ConfigurationSaveMode.Modified);
        }

        public static string CaptureOutput(Action action)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            // Console.Out is restored even when the action throws; the exception then propagates
            // and the captured text is lost.
            try { action(); }
            finally { Console.SetOut(original); }
            return output.ToString();
        }
    }

    /// <summary>Standard input whose first line is read once an action has run, then ends.</summary>
    internal sealed class ActingReader : TextReader
    {
        private readonly Action _action;

        public ActingReader(Action action)
        {
            _action = action;
        }

        public override string ReadLine()
        {
            // Every call runs the action again and returns null, which readers take as the end of
            // input.
            _action();
            return null;
        }
    }

    /// <summary>Serves the files of a folder over HTTP on a loopback port.</summary>
    internal sealed class StaticServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public StaticServer(string root)
        {
            Root = root;
            Address = new Uri("http://127.0.0.1:" + TestSupport.FreePort() + "/");
            _listener.Prefixes.Add(Address.ToString());
            _listener.Start();
            // A background thread does not keep the test process alive once the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Root { get; private set; }
        public Uri Address { get; private set; }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // Dispose closes the listener, which makes GetContext throw and ends this loop.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                // AbsolutePath leaves out the query, so /secret.html?from=x serves secret.html;
                // escaped characters are decoded before the path is joined to Root.
                var path = Path.Combine(Root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (File.Exists(path))
                {
                    var bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // A missing file gets a 404 with an empty body.
                    context.Response.StatusCode = 404;
                }
                // Closing sends the response; requests are handled one at a time on this single
                // thread.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    /// <summary>Runs the central server stand-in of stubs/ with a blacklist, and keeps what it prints.</summary>
    internal sealed class CentralServer : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public CentralServer(params string[] blacklist)
        {
            var blacklistFile = Path.GetTempFileName();
            // Each blacklist entry becomes one line of a temporary file, whose path is passed to
            // the script along with the port.
            File.WriteAllLines(blacklistFile, blacklist);
            Address = new Uri("http://127.0.0.1:" + TestSupport.FreePort() + "/");
            var script = Path.Combine(TestSupport.RepositoryRoot, "stubs", "central-server", "central_server.py");
            _process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" \"" + blacklistFile + "\" " + Address.Port) { UseShellExecute = false, RedirectStandardOutput = true });
            var listening = new ManualResetEvent(false);
            _process.OutputDataReceived += (sender, args) =>
            {
                // The handler runs on another thread, so the list is locked here and in
                // LinesContaining.
                lock (_lines) if (args.Data != null) _lines.Add(args.Data);
                // Any output event, including the null that marks the end of output, releases the
                // wait below, so the first printed line is taken as the sign that the server is
                // up.
                listening.Set();
            };
            _process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(10000), "The central server stand-in did not start.");
        }

        public Uri Address { get; private set; }

        /// <summary>The lines printed so far that contain the text, waiting a while for the expected number.</summary>
        public string[] LinesContaining(string text, int expected = 1)
        {
            // Polls up to 51 times, 100 ms apart, so about five seconds in all; after that it
            // returns what it has, even if that is fewer than expected, and leaves the caller's
            // assertion to report the count.
            for (var attempt = 0; ; attempt++)
            {
                string[] lines;
                lock (_lines) lines = _lines.Where(line => line.Contains(text)).ToArray();
                if (lines.Length >= expected || attempt == 50) return lines;
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
