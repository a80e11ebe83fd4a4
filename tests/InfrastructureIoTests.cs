/*
 * Exercises the I/O layer on the local machine, with TCP sockets on loopback ports from
 * TestSupport.FreePort and folders from TestSupport.NewTemporaryDirectory. Connections pass
 * through a redirecting factory and a counting decorator, and a socket selector reports accept,
 * read and write readiness. The local and isolated file systems, stream copying run as a task
 * sequence, and small file, stream and buffer helpers are checked against the files and bytes they
 * produce. Hashing, interpolation, a live collection view over XML child elements and the periodic
 * task scheduler complete the set.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.IO;
using Peldevio.Infrastructure.IO.FileSystems;
using Peldevio.Infrastructure.IO.FileSystems.Isolated;
using Peldevio.Infrastructure.IO.FileSystems.Local;
using Peldevio.Infrastructure.IO.Networking.Connections;
using Peldevio.Infrastructure.IO.Networking.Connections.Sockets;
using Peldevio.Infrastructure.Mathematics;
using Peldevio.Infrastructure.Mathematics.Hashing;
using Peldevio.Infrastructure.Tasks;
using Peldevio.Infrastructure.Xml;
using Xunit;
using Selection = Peldevio.Infrastructure.IO.Networking.Connections.ConnectionSelector.SelectionFlags;

namespace Peldevio.Tests
{
    internal sealed class CountingConnection : AbstractConnectionDecorator
    {
        public int Sent;
        public CountingConnection(IConnection inner) : base(inner, true) { }
        /// <summary>
        /// Adds count before sending, so Sent reflects the bytes asked for, whatever the inner Send
        /// returns.
        /// </summary>
        public override int Send(byte[] buffer, int offset, int count) { Sent += count; return base.Send(buffer, offset, count); }
    }

    internal sealed class Item : XWrapper
    {
        public Item(XElement element) : base(element) { }
        /// <summary>
        /// Reads the name attribute from the wrapped element on each access, so it follows later
        /// edits to the XML.
        /// </summary>
        public string Name { get { return InnerElement.GetFirstAttribute("name").Value; } }
    }

    public class InfrastructureIoTests
    {
        /// <summary>
        /// Binds an IPv4 listener to loopback on a free port and hands back the endpoint so clients
        /// can connect to it.
        /// </summary>
        private static SocketConnectionListener Listen(out EndPoint endpoint)
        {
            endpoint = new IPEndPoint(IPAddress.Loopback, TestSupport.FreePort());
            return new SocketConnectionListener(endpoint, SocketCreationOptions.TcpIp4);
        }

        [Fact]
        public void ConnectionsCarryDataThroughRedirectsAndDecorators()
        {
            EndPoint endpoint;
            using (var listener = Listen(out endpoint))
            using (var factory = new RedirectingConnectionFactory(_ => endpoint, new SocketConnectionFactory(SocketCreationOptions.TcpIp4)))
            using (var client = new CountingConnection(factory.BuildConnection(new IPEndPoint(IPAddress.Parse("192.0.2.1"), 1))))
            using (var server = listener.AcceptConnection())
            {
                // SendAll through the decorator adds 5 to Sent, and ReadAll on the server fills
                // the whole 5-byte buffer.
                client.SendAll(Encoding.ASCII.GetBytes("hello"));
                var buffer = new byte[5];
                Assert.Equal(5, server.ReadAll(buffer));
                Assert.Equal("hello", Encoding.ASCII.GetString(buffer));
                Assert.Equal(5, client.Sent);
                Assert.True(client.IsConnected);
            }
        }

        [Fact]
        public void TheSelectorReportsWhatEachRegistrationCanDo()
        {
            EndPoint endpoint;
            using (var listener = Listen(out endpoint))
            {
                var selector = new SocketConnectionSelector();
                // With only Accept requested and no client yet, SelectNow returns an empty set
                // without blocking.
                selector.Register(listener).SetFlags(Selection.Accept);
                Assert.Empty(selector.SelectNow());

                using (var client = new SocketConnectionFactory(SocketCreationOptions.TcpIp4).BuildConnection(endpoint))
                {
                    // Select waits up to five seconds for the pending connection; the listener's
                    // entry reports CanAccept but not CanRead.
                    var accept = selector.Select(TimeSpan.FromSeconds(5)).Single();
                    Assert.True(accept.CanAccept);
                    Assert.False(accept.CanRead);
                    Assert.Same(listener, accept.Object);

                    using (var server = listener.AcceptConnection())
                    {
                        // A newly accepted socket is writable at once but has nothing to read yet,
                        // so only CanWrite is set.
                        var registration = selector.Register(server).SetFlags(Selection.Read | Selection.Write);
                        var writable = selector.SelectNow().Single(s => s.Object == server);
                        Assert.True(writable.CanWrite);
                        Assert.False(writable.CanRead);

                        client.SendAll(new byte[] { 1 });
                        // Select with a timeout waits for the single byte to arrive and then
                        // reports CanRead.
                        Assert.True(selector.Select(TimeSpan.FromSeconds(5)).Single(s => s.Object == server).CanRead);

                        // Disposing the registration takes the socket out of later selections.
                        registration.Dispose();
                        Assert.DoesNotContain(selector.SelectNow(), s => s.Object == server);
                    }
                }
            }
        }

        [Fact]
        public void LocalFileSystemKeepsFilesAndCopiesAndDeletesWholeFolders()
        {
            var root = TestSupport.NewTemporaryDirectory();
            var folder = LocalFileSystem.Instance.GetFolder(root);
            Directory.CreateDirectory(Path.Combine(root, "a", "b"));
            File.WriteAllText(Path.Combine(root, "a", "b", "deep.txt"), "deep");
            File.WriteAllText(Path.Combine(root, "a", "top.txt"), "keep me");

            // Opening the existing file through the folder leaves its 7 bytes, the length of "keep
            // me", in place.
            using (var stream = folder.GetFile(Path.Combine("a", "top.txt"), true).Open(FileAccess.ReadWrite)) Assert.Equal(7, stream.Length);
            Assert.Equal(Path.Combine(root, "a", "top.txt"), LocalFileSystem.Instance.GetFileInfo(Path.Combine(root, "a", "top.txt")).Path);

            // CopyFolder carries nested subfolders across, and DeleteFolder removes the source
            // with its contents.
            folder.CopyFolder("a", "copy");
            Assert.Equal("deep", File.ReadAllText(Path.Combine(root, "copy", "b", "deep.txt")));
            folder.DeleteFolder("a");
            Assert.False(folder.FolderExists("a"));

            // Only top.txt comes back; deep.txt in subfolder b is not returned, so the search
            // covers only the folder itself.
            IFileProvider provider = new MultipleFileProvider(folder.GetFolder("copy"), "*.txt");
            Assert.Equal(new[] { "top.txt" }, provider.Get().Select(f => Path.GetFileName(f.Path)).ToArray());
            // SingleFileProvider yields the file it was given, and hashing that file matches the
            // SHA-256 of the bytes written.
            Assert.Equal(HashCalculators.SHA256.CalculateHash(Encoding.ASCII.GetBytes("keep me")),
                         HashCalculators.SHA256.CalculateHash(new SingleFileProvider(provider.Get().Single()).Get().Single()));
        }

        [Fact]
        public void IsolatedStorageStoresFiles()
        {
            // A random name keeps this file apart from files left by other runs in isolated
            // storage.
            var name = "peldevio-" + Guid.NewGuid().ToString("N") + ".txt";
            using (var writer = new StreamWriter(IsolatedStorage.Current.GetFile(name, true).Open(FileAccess.Write))) writer.Write("isolated");
            Assert.True(IsolatedStorage.Current.FileExists(name));
            using (var reader = new StreamReader(IsolatedStorage.Current.GetFile(name, false).Open(FileAccess.Read))) Assert.Equal("isolated", reader.ReadToEnd());
        }

        [Fact]
        public void CopyAsyncRunsThroughTheTaskFactoryAndWritesOnlyWhatWasRead()
        {
            var source = new MemoryStream(Encoding.ASCII.GetBytes("12345"));
            var target = new MemoryStream();
            // With a 4-byte buffer the 5 bytes cannot come in one read, so a target holding
            // exactly 12345 shows the last partial read was written at its real length.
            Task.Factory.FromSequence(source.CopyAsync(target, ByteMeasure.FromBytes(4))).Wait();
            Assert.Equal("12345", Encoding.ASCII.GetString(target.ToArray()));
        }

        [Fact]
        public void FileAndStreamHelpersDoWhatTheySay()
        {
            string path;
            using (var handle = new TemporaryDirectoryHandle(TestSupport.NewTemporaryDirectory()))
            {
                // The handle converts to its path; disposing it deletes the directory and its
                // file, as the check after the block shows.
                path = handle;
                File.WriteAllText(Path.Combine(path, "x"), "x");
                using (var stream = FileEx.AttemptOpen(Path.Combine(path, "x"), FileMode.Open, FileAccess.Read, FileShare.Read)) Assert.Equal(1, stream.Length);
            }
            Assert.False(Directory.Exists(path));

            var memory = new MemoryStream(new byte[10]);
            // Disposing the token puts the position back to where it was when the token was made,
            // here 0.
            using (new StreamResetToken(memory)) memory.Position = 7;
            Assert.Equal(0, memory.Position);

            // Offset 2 and count 6; dropping 1 from the start gives offset 3, count 5; dropping 2
            // from the end gives count 3.
            var segment = new ArraySegment<byte>(new byte[10], 2, 6).ReduceFromStart(1).ReduceFromEnd(2);
            Assert.Equal(new[] { 3, 3 }, new[] { segment.Offset, segment.Count });
            // One kilobyte counts as 1024 bytes, so two make 2048.
            Assert.Equal(2048, (ByteMeasure.FromKilobytes(1) * 2).Bytes);

            // Each allocated buffer has the fixed 16-byte size, and Release returns it before the
            // pool is disposed.
            using (var pool = new FixedSizeBufferPool(1, 2, ByteMeasure.FromBytes(16)))
            {
                var buffer = pool.Allocate();
                Assert.Equal(16, buffer.Length);
                pool.Release(buffer);
            }
            var root = TestSupport.NewTemporaryDirectory();
            foreach (var folder in new[] { "keep", "skip" })
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                File.WriteAllText(Path.Combine(root, folder, "a.txt"), "a");
            }
            // Both folders hold a.txt and so fit the structure; the keep* pattern is what leaves
            // only keep.
            Assert.Equal(new[] { Path.Combine(root, "keep") }, DirectoryStructure.MatchStructure(DirectoryStructure.FromContents("a.txt"), root, "keep*", 1.0f));
            // Reads the schema embedded in the guardian deployment assembly as UTF-8 text by its
            // resource name.
            Assert.Contains("urn:schemas-pritator-com:deploymentmanifest", typeof(Peldevio.Guardian.Deployment.DeploymentException).Assembly.GetTextResource("Peldevio.Guardian.Deployment.Manifest.DeploymentManifest.xsd", Encoding.UTF8));
        }

        [Fact]
        public void HashingInterpolationAndXmlViews()
        {
            // The hex string is lowercased so the comparison does not depend on the case
            // CalculateHash uses.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", HashCalculators.SHA256.CalculateHash(Encoding.ASCII.GetBytes("abc")).ToLowerInvariant());
            // Asking for MD5 throws instead of returning a calculator.
            Assert.Throws<InvalidOperationException>(() => HashCalculators.Select(HashType.MD5));
            // Linear blends 2 and 3 at 0.5: 2 + (3 - 2) * 0.5 = 2.5.
            Assert.Equal(2.5, Interpolate.Linear(2, 3, 0.5));

            var list = new XElement("list");
            // The view maps item elements to Item wrappers and writes additions into the list
            // element itself.
            var items = list.AsCollection("item", e => new Item(e));
            items.Add(new Item(new XElement("item", new XAttribute("name", "a"))));
            list.Add(new XElement("other"));
            Assert.Equal("a", items.Single().Name);
            Assert.True(list.ContainsElement("other"));
            // The list holds one item and one other element, while the view shows only the item.
            Assert.Equal(2, list.Elements().Count());
            items.Add(new Item(new XElement("item", new XAttribute("name", "b"))));
            var copied = items.ToList();
            Assert.Equal(new[] { "a", "b" }, copied.Select(i => i.Name));
            // Removing a wrapper from the copied list succeeds once and returns false the second
            // time, when its element is already gone.
            Assert.True(items.Remove(copied[0]));
            Assert.False(items.Remove(copied[0]));
            Assert.Equal("b", items.Single().Name);
            // Clear removes only item elements, so other survives.
            items.Clear();
            Assert.Empty(items);
            Assert.True(list.ContainsElement("other"));
        }

        [Fact]
        public void TheTaskSchedulerRunsTasksUntilTheyAreDisposed()
        {
            // The scheduler gets a 10 ms value and the task a 20 ms interval, short enough to run
            // several times within 300 ms.
            using (var scheduler = new Peldevio.Infrastructure.Tasks.TaskScheduler(TimeSpan.FromMilliseconds(10)))
            {
                var runs = 0;
                var task = scheduler.ScheduleTask(TimeSpan.FromMilliseconds(20), () => runs++);
                System.Threading.Thread.Sleep(300);
                // At least two runs instead of an exact count, because timing varies under load.
                Assert.True(runs >= 2);
                // Disposing the task's handle stops it, so the count holds still over the next 100
                // ms.
                task.Dispose();
                var after = runs;
                System.Threading.Thread.Sleep(100);
                Assert.Equal(after, runs);
            }
        }
    }
}
