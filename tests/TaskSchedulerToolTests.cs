/*
 * Drives the task scheduler tool's Main with command-line arguments and checks its console output
 * and effects. It covers killing by process name, stop and delete against a folder of files that
 * stands in for the root task folder, and how arguments are handled. Each task file's content is
 * its state, so the folder's listing after a run shows which tasks were stopped and which were
 * deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using Tool = Peldevio.Guardian.Utilities.TaskScheduler.Program;

namespace Peldevio.Tests
{
    public class TaskSchedulerToolTests
    {
        [Fact]
        public void KillEndsTheProcessesOfThatName()
        {
            // Copying sleep under a unique name gives a process whose name matches only the name
            // passed to kill.
            var sleep = Path.Combine(TestSupport.NewTemporaryDirectory(), "pgtest-sleep");
            File.Copy("/bin/sleep", sleep);
            Process.Start("chmod", "+x " + sleep).WaitForExit();
            var process = Process.Start(sleep, "60");
            try
            {
                var output = TestSupport.CaptureOutput(() => Tool.Main(new[] { "-action", "kill", "-taskName", "pgtest-sleep" }));
                Assert.Contains("Killing: pgtest-sleep", output);
                // Waits up to ten seconds for the killed process to end.
                Assert.True(process.WaitForExit(10000));
            }
            finally
            {
                // Ends the 60-second sleep if kill left it running, so no stray process outlives
                // the test.
                if (!process.HasExited) process.Kill();
            }
        }

        /// <summary>
        /// The cases expect stop and delete to match a whole name ignoring case, and stopany and
        /// deleteany to match contained text with case kept: "update" stops nothing, and "Guardian"
        /// deletes nothing because it is not a whole name.
        /// </summary>
        [Theory]
        [InlineData("stop", "guardianupdate", "GuardianUpdate=Stopped GuardianUpdater=Running Other=Running")]
        [InlineData("stopany", "Update", "GuardianUpdate=Stopped GuardianUpdater=Stopped Other=Running")]
        [InlineData("delete", "GUARDIANUPDATE", "GuardianUpdater=Running Other=Running")]
        [InlineData("deleteany", "Update", "Other=Running")]
        [InlineData("stopany", "update", "GuardianUpdate=Running GuardianUpdater=Running Other=Running")]
        [InlineData("delete", "Guardian", "GuardianUpdate=Running GuardianUpdater=Running Other=Running")]
        public void StopAndDeleteActOnRootFolderTasksByNameOrContainedText(string action, string taskName, string expected)
        {
            var folder = TestSupport.NewTemporaryDirectory();
            foreach (var task in new[] { "GuardianUpdate", "GuardianUpdater", "Other" }) File.WriteAllText(Path.Combine(folder, task), "Running");
            // Points the tool at the temporary folder in place of the real root task folder.
            Environment.SetEnvironmentVariable("TASKSCHEDULER_ROOT", folder);

            TestSupport.CaptureOutput(() => Tool.Main(new[] { "-action", action, "-taskName", taskName }));

            // Ordinal ordering keeps the joined listing in a fixed order for comparison.
            var tasks = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => Path.GetFileName(f) + "=" + File.ReadAllText(f));
            Assert.Equal(expected, string.Join(" ", tasks));
        }

        [Fact]
        public void AnUnknownActionIsReportedAndAMissingArgumentDoesNothing()
        {
            // Action names are matched with case, so "Kill" is reported as unrecognized; without
            // either argument nothing is printed.
            Assert.Equal("Unrecognized action: Kill" + Environment.NewLine, TestSupport.CaptureOutput(() => Tool.Main(new[] { "-action", "Kill", "-taskName", "x" })));
            Assert.Equal("", TestSupport.CaptureOutput(() => Tool.Main(new[] { "-action", "kill" })));
            Assert.Equal("", TestSupport.CaptureOutput(() => Tool.Main(new[] { "-taskName", "x" })));
        }
    }
}
