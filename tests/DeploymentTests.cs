/*
 * Tests the Guardian's self-updating deployment end to end. DeploymentFixture serves a temporary
 * folder over HTTP and leaves, beside the test assembly, a deployed copy whose local manifest is
 * version 1.0.0. Each test then drives ApplicationDeployment.Current against that copy, so its
 * files, manifest and current version carry over from test to test. For that reason each update
 * test serves the current version plus one major and first resets the local files it checks.
 * Manifests are built as XML text, and file identities are SHA-256 hashes of the served copies.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Xml;
using Peldevio.Guardian.Core;
using Peldevio.Guardian.Deployment;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Infrastructure.Mathematics.Hashing;
using Xunit;

namespace Peldevio.Tests
{
    /// <summary>
    /// A deployment server on a loopback port, and a deployed copy in the folder of the Guardian's
    /// executable (the tests' own folder), whose manifest lists a file and a lazy assembly.
    /// </summary>
    public sealed class DeploymentFixture : IDisposable
    {
        public DeploymentFixture()
        {
            Server = new StaticServer(TestSupport.NewTemporaryDirectory());
            // Emits a small assembly named LazyLoaded that holds one public type,
            // LazyLoaded.Marker, and saves it into the server folder.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("LazyLoaded"), AssemblyBuilderAccess.Save, Server.Root);
            assembly.DefineDynamicModule("LazyLoaded.dll", "LazyLoaded.dll").DefineType("LazyLoaded.Marker", TypeAttributes.Public).CreateType();
            assembly.Save("LazyLoaded.dll");
            // Tampered.dll is a byte copy of LazyLoaded.dll, but the manifest gives it
            // validated.txt's hash, so its identity never matches what the server sends.
            File.Copy(Path.Combine(Server.Root, "LazyLoaded.dll"), Path.Combine(Server.Root, "Tampered.dll"));
            File.WriteAllText(Path.Combine(Server.Root, "validated.txt"), "validated");
            // The deployed validated.txt starts out equal to the served one; unhashed.txt exists
            // only on the server until an update or a validation fetches it.
            File.Copy(Path.Combine(Server.Root, "validated.txt"), Local("validated.txt"), true);
            File.WriteAllText(Path.Combine(Server.Root, "unhashed.txt"), "unhashed");
            File.WriteAllText(Local(ApplicationDeployment.DeploymentManifestName), Manifest(new Version(1, 0, 0), ""));
        }

        internal StaticServer Server { get; private set; }

        public static string Local(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Peldevio.Guardian.Program).Assembly.Location), name);
        }

        public static string Hash(string path)
        {
            return HashCalculators.SHA256.CalculateHash(File.ReadAllBytes(path));
        }

        /// <summary>A manifest of the root folder (the lazy assembly, a lazy Tampered.dll whose identity does not match it,
        /// validated.txt, unhashed.txt without identity and the given entries) and other folders.</summary>
        public string Manifest(Version version, string entries, string folders = "")
        {
            // Entries go inside the root folder element and extra folders go beside it. The root's
            // relativePath is a single backslash, and deploymentUri points at the fixture's
            // server.
            return "<deployment xmlns='urn:schemas-pritator-com:deploymentmanifest' version='" + version + "' deploymentUri='" + Server.Address + "'>" +
                   "<folders><folder relativePath='\\'><assembly name='LazyLoaded.dll' version='1.0.0' lazy='true'>" + Identity("LazyLoaded.dll") + "</assembly>" +
                   "<assembly name='Tampered.dll' version='1.0.0' lazy='true'>" + Identity("validated.txt") + "</assembly>" +
                   "<file name='validated.txt'>" + Identity("validated.txt") + "</file><file name='unhashed.txt' />" +
                   entries + "</folder>" + folders + "</folders></deployment>";
        }

        private string Identity(string name)
        {
            // Hashes the server's copy, so a served entry always matches what downloading it
            // returns.
            return "<identity hash='" + Hash(Path.Combine(Server.Root, name)) + "' hashType='sha256' />";
        }

        /// <summary>Serves a manifest one version above the deployed copy's, with the given entries.</summary>
        public Version ServeNextVersion(string entries, string folders = "")
        {
            var current = ApplicationDeployment.Current.CurrentVersion;
            // Only the major part is raised: from 1.0.0 the next version is 2.0.0, and after an
            // update to 2.0.0 the next call serves 3.0.0.
            var next = new Version(current.Major + 1, 0, 0);
            File.WriteAllText(Path.Combine(Server.Root, ApplicationDeployment.DeploymentManifestName), Manifest(next, entries, folders));
            return next;
        }

        /// <summary>Puts a file on the server and returns its manifest entry.</summary>
        public string ServeFile(string name, string content, string folder = "")
        {
            // folder is relative to the server root; with the default empty folder, Path.Combine
            // leaves just the name.
            Directory.CreateDirectory(Path.Combine(Server.Root, folder));
            var path = Path.Combine(Server.Root, folder, name);
            File.WriteAllText(path, content);
            // The entry holds only the name, so the caller must wrap a file from a sub-folder in a
            // folder element with the matching relativePath.
            return "<file name='" + name + "'>" + Identity(Path.Combine(folder, name)) + "</file>";
        }

        public void Dispose()
        {
            // Only the local manifest is removed; files written by the tests stay in the deployed
            // folder.
            File.Delete(Local(ApplicationDeployment.DeploymentManifestName));
            Server.Dispose();
        }
    }

    public class DeploymentTests : IClassFixture<DeploymentFixture>
    {
        private readonly DeploymentFixture _fixture;

        public DeploymentTests(DeploymentFixture fixture)
        {
            _fixture = fixture;
            // xUnit makes a new instance for each test, so this restores the current directory
            // that the manifest test moves.
            Environment.CurrentDirectory = Path.GetDirectoryName(DeploymentFixture.Local("x"));
        }

        [Fact]
        public void FromDirectoryMakesAManifestThatFromFileAccepts()
        {
            var folder = TestSupport.NewTemporaryDirectory();
            // name is the temporary folder's last path part; FromDirectory takes it relative to
            // the parent folder, which is set as the current directory below.
            var name = Path.GetFileName(folder);
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "text");
            // A sub-folder whose name holds the root folder's name keeps it.
            Directory.CreateDirectory(Path.Combine(folder, "sub" + name));
            // Library.dll is a copy of the deployment library's own assembly, so it is listed as
            // an assembly with that assembly's version.
            File.Copy(typeof(DeploymentManifest).Assembly.Location, Path.Combine(folder, "sub" + name, "Library.dll"));

            Environment.CurrentDirectory = Path.GetDirectoryName(folder);
            // The manifest file is written into the folder only after FromDirectory has run, so
            // readme.txt stays the root's single file.
            var manifest = DeploymentManifest.FromDirectory(name, true, HashCalculators.SHA256);
            manifest.Deployment.DeploymentUri = new Uri("http://127.0.0.1:8000/");
            var file = Path.Combine(folder, "app.deployment.manifest");
            using (var writer = XmlWriter.Create(file, DeploymentManifest.RecommendedWriterSettings)) manifest.WriteTo(writer);

            var loaded = DeploymentManifest.FromFile(file).Deployment;
            var root = loaded.Folders.Single(f => f.RelativePath == "\\");
            var sub = loaded.Folders.Single(f => f.RelativePath == "\\sub" + name);
            Assert.Equal(Hash(Path.Combine(folder, "readme.txt")), root.Files.Single().Identity.Hash);
            // ResolveUri joins deploymentUri with the folder's relative path, with slashes in
            // place of backslashes.
            Assert.Equal("http://127.0.0.1:8000/readme.txt", root.Files.Single().ResolveUri().ToString());
            Assert.Equal("http://127.0.0.1:8000/sub" + name + "/Library.dll", sub.Assemblies.Single().ResolveUri().ToString());
            Assert.Equal(typeof(DeploymentManifest).Assembly.GetName().Version.ToString(3), sub.Assemblies.Single().Version.ToString(3));
        }

        private static string[] Leftovers(string name)
        {
            // Lists deployed files named as the given file plus a dot and more, such as
            // update.txt.tmp for update.txt; the update tests expect none.
            return Directory.GetFiles(DeploymentFixture.Local("")).Where(f => Path.GetFileName(f).StartsWith(name + ".")).ToArray();
        }

        private static string Hash(string path)
        {
            return DeploymentFixture.Hash(path);
        }

        [Theory]
        [InlineData("<deployment xmlns='urn:schemas-pritator-com:deploymentmanifest' version='1.0.0'><folders /></deployment>")]
        [InlineData("<deployment xmlns='urn:schemas-pritator-com:deploymentmanifest' version='1.0.0' deploymentUri='http://127.0.0.1/'><folders><folder relativePath='\\'><assembly name='a.dll' /></folder></folders></deployment>")]
        public void TheSchemaRejectsAManifestThatLacksWhatTheMappingsRead(string xml)
        {
            Assert.Throws<DeploymentException>(() => DeploymentManifest.FromString(xml));
        }

        [Fact]
        public void ANewerVersionOnTheServerIsSeenAndAnnounced()
        {
            var next = _fixture.ServeNextVersion("");
            var deployment = ApplicationDeployment.Current;
            // IsUpdateAvailable and LatestVersion read the manifest that the server now serves.
            Assert.True(deployment.IsUpdateAvailable);
            Assert.Equal(next, deployment.LatestVersion);

            // The check runs at once, on another thread.
            Version announced = null;
            var heard = new ManualResetEvent(false);
            Action<Version> handler = version => { announced = version; heard.Set(); };
            deployment.UpdateAvailable += handler;
            // Waits at most 10 seconds for the event; unsubscribing afterwards keeps this handler
            // out of later tests.
            Assert.True(heard.WaitOne(10000));
            deployment.UpdateAvailable -= handler;
            Assert.Equal(next, announced);
        }

        [Fact]
        public void UpdateReplacesChangedFilesAndWritesTheNewManifest()
        {
            // The starting state is set each time, because the deployed folder keeps files from
            // earlier tests and runs.
            File.WriteAllText(DeploymentFixture.Local("update.txt"), "old");
            File.WriteAllText(DeploymentFixture.Local("unhashed.txt"), "old");
            File.Delete(DeploymentFixture.Local("added.txt"));
            if (Directory.Exists(DeploymentFixture.Local("nested"))) Directory.Delete(DeploymentFixture.Local("nested"), true);
            var nested = "<folder relativePath='\\nested\\deeper'>" + _fixture.ServeFile("file.txt", "nested", Path.Combine("nested", "deeper")) + "</folder>";
            // Serves a changed file, a new file and a file two folders deep.
            var next = _fixture.ServeNextVersion(_fixture.ServeFile("update.txt", "new") + _fixture.ServeFile("added.txt", "added"), nested);

            ApplicationDeployment.Current.Update();

            Assert.Equal("new", File.ReadAllText(DeploymentFixture.Local("update.txt")));
            Assert.Equal("added", File.ReadAllText(DeploymentFixture.Local("added.txt")));
            // A file without an identity is fetched again on update, so its local change is
            // replaced.
            Assert.Equal("unhashed", File.ReadAllText(DeploymentFixture.Local("unhashed.txt")));
            Assert.Equal("nested", File.ReadAllText(DeploymentFixture.Local(Path.Combine("nested", "deeper", "file.txt"))));
            Assert.Equal(next, ApplicationDeployment.Current.CurrentVersion);
            Assert.Equal(next, ApplicationDeployment.GetLocalDeploymentManifest().Deployment.Version);
            // No extra copy of the replaced file is left behind.
            Assert.Empty(Leftovers("update.txt"));
        }

        [Fact]
        public void AFailedDownloadRollsTheUpdateBack()
        {
            File.WriteAllText(DeploymentFixture.Local("rollback.txt"), "old");
            var current = ApplicationDeployment.Current.CurrentVersion;
            // The second entry names a file that the server does not have, so the update's
            // download fails.
            _fixture.ServeNextVersion(_fixture.ServeFile("rollback.txt", "new") + "<file name='not-on-the-server.txt' />");

            Assert.Throws<WebException>(() => ApplicationDeployment.Current.Update());

            // rollback.txt keeps its old text, no extra copy remains, and both the version and the
            // local manifest stay as before.
            Assert.Equal("old", File.ReadAllText(DeploymentFixture.Local("rollback.txt")));
            Assert.Empty(Leftovers("rollback.txt"));
            Assert.Equal(current, ApplicationDeployment.Current.CurrentVersion);
            Assert.Equal(current, ApplicationDeployment.GetLocalDeploymentManifest().Deployment.Version);
        }

        [Fact]
        public void AnUpdateThatWritesOutsideTheDeploymentFolderIsRefused()
        {
            var outside = Path.GetFullPath(DeploymentFixture.Local(Path.Combine("..", "escaped.txt")));
            // Removes a copy that an earlier run may have left, so the check after the update is
            // meaningful.
            File.Delete(outside);
            var current = ApplicationDeployment.Current.CurrentVersion;
            // Only the quoted name becomes '../escaped.txt'; the identity still hashes the served
            // file, so the entry is refused for its path alone.
            _fixture.ServeNextVersion(_fixture.ServeFile("escaped.txt", "escaped").Replace("'escaped.txt'", "'../escaped.txt'"));

            Assert.Throws<MalformedManifestException>(() => ApplicationDeployment.Current.Update());

            Assert.False(File.Exists(outside));
            Assert.Equal(current, ApplicationDeployment.Current.CurrentVersion);
        }

        [Fact]
        public void ValidateDownloadsMissingAndCorruptedFilesAgain()
        {
            File.WriteAllText(DeploymentFixture.Local("validated.txt"), "corrupted");
            File.WriteAllText(DeploymentFixture.Local("unhashed.txt"), "changed");
            // Validate restores a hashed file whose content differs, and it restores the file
            // without an identity as well.
            ApplicationDeployment.Current.Validate();
            Assert.Equal("validated", File.ReadAllText(DeploymentFixture.Local("validated.txt")));
            Assert.Equal("unhashed", File.ReadAllText(DeploymentFixture.Local("unhashed.txt")));

            File.Delete(DeploymentFixture.Local("validated.txt"));
            // A file that is missing altogether is fetched too.
            ApplicationDeployment.Current.Validate();
            Assert.Equal("validated", File.ReadAllText(DeploymentFixture.Local("validated.txt")));
        }

        [Fact]
        public void ResolveAssemblyLoadsAListedAssemblyFromTheServer()
        {
            // LazyLoaded is listed as lazy in the manifest, so it is fetched on request and its
            // Marker type can be found.
            var assembly = ApplicationDeployment.Current.ResolveAssembly("LazyLoaded, Version=1.0.0.0");
            Assert.NotNull(assembly.GetType("LazyLoaded.Marker"));
            Assert.Throws<DeploymentException>(() => ApplicationDeployment.Current.ResolveAssembly("NotListed, Version=1.0.0.0"));
            // Tampered is listed, but its hash does not match, so it is refused just like an
            // unlisted name.
            Assert.Throws<DeploymentException>(() => ApplicationDeployment.Current.ResolveAssembly("Tampered, Version=1.0.0.0"));
        }

        [Fact]
        public void AMissingAssemblyIsLoadedThroughTheDeployment()
        {
            // After Main has run with no arguments and its output captured, loading LazyLoaded by
            // name is expected to succeed.
            TestSupport.CaptureOutput(() => Peldevio.Guardian.Program.Main(new string[0]));
            Assert.Equal("LazyLoaded", Assembly.Load("LazyLoaded").GetName().Name);
            // A name that the deployment cannot resolve fails as any missing assembly does.
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("NotListed"));

            var manifest = DeploymentFixture.Local(ApplicationDeployment.DeploymentManifestName);
            // With the local manifest moved away, a missing name must still fail with
            // FileNotFoundException; the finally puts the manifest back for later tests and for
            // the fixture's Dispose.
            File.Move(manifest, manifest + ".away");
            try
            {
                Assert.Throws<FileNotFoundException>(() => Assembly.Load("NotDeployedAnywhere"));
            }
            finally
            {
                File.Move(manifest + ".away", manifest);
            }
        }

        [Fact]
        public void TheUpdaterServiceAppliesAnUpdateFromTheServer()
        {
            File.Delete(DeploymentFixture.Local("by-service.txt"));
            var next = _fixture.ServeNextVersion(_fixture.ServeFile("by-service.txt", "from the updater"));
            // Console.In is saved here and restored in the finally, because the service's debug
            // console is given a reader in its place.
            var original = Console.In;
            // Stops the service once the update, which runs on another thread, is applied.
            Console.SetIn(new ActingReader(() => SpinWait.SpinUntil(() => ApplicationDeployment.Current.CurrentVersion == next, 10000)));
            try
            {
                // StartDebugging is expected to return 0 once the reader lets it stop.
                TestSupport.CaptureOutput(() => Assert.Equal(0, ServiceDebugConsole.StartDebugging(new UpdaterService(), new string[0])));
            }
            finally
            {
                Console.SetIn(original);
            }

            Assert.Equal("from the updater", File.ReadAllText(DeploymentFixture.Local("by-service.txt")));
            Assert.Equal(next, ApplicationDeployment.Current.CurrentVersion);
        }
    }
}
