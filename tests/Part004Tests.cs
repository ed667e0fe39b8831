/*
 * Tests Controller's argument parsing and mail creation against files written to a fresh temporary
 * folder. The argument test checks where the flag may sit, how a folder expands, and which inputs
 * are rejected. The mail test points PATH and a display-directory variable at an OUTLOOK
 * executable shipped with the tests, then inspects the mail file it writes and the marker file
 * left beside the arguments. Dispose kills OUTLOOK processes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using com.milato.csshareexe.controllers;
using Xunit;

namespace tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, so only one test at a time
    /// starts or kills OUTLOOK.
    /// </summary>
    [Collection("Outlook stand-in process")]
    public class Part004Tests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives each test instance its own empty folder, so the folder expansion
        /// sees only that test's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "t004-" + Guid.NewGuid().ToString("N"));

        public Part004Tests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // This kills every process named OUTLOOK, not only those the test started.
            foreach (Process outlook in Process.GetProcessesByName("OUTLOOK"))
                try { outlook.Kill(); } catch (Exception) { }
        }

        private string NewFile(string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, name);
            return path;
        }

        [Fact]
        public void ProcessArgumentsFollowsTheArgumentContract()
        {
            string a = NewFile("a.txt"), b = NewFile("b.txt");

            // The flag may sit between paths and "TRUE" counts as true; Item2 keeps the paths in
            // the given order.
            var several = Controller.ProcessArguments(new[] { a, "TRUE", b });
            Assert.True(several.Item1);
            Assert.Equal(new List<string> { a, b }, several.Item2);

            var one = Controller.ProcessArguments(new[] { a });
            Assert.False(one.Item1);
            Assert.Equal(new List<string> { a }, one.Item2);

            string sub = Path.Combine(folder, "sub");
            Directory.CreateDirectory(sub);
            File.WriteAllText(Path.Combine(sub, "deep.txt"), "x");
            // Only files directly in the folder count, so sub/deep.txt is left out; the result is
            // sorted because its order is not asserted.
            var fromFolder = Controller.ProcessArguments(new[] { folder, "false" });
            Assert.False(fromFolder.Item1);
            Assert.Equal(new[] { a, b }, fromFolder.Item2.OrderBy(p => p));

            Assert.Throws<ArgumentException>(() => Controller.ProcessArguments(new[] { "true" }));
            Assert.Throws<ArgumentException>(() => Controller.ProcessArguments(new string[0]));
            Assert.Throws<ArgumentException>(() => Controller.ProcessArguments(new[] { Path.Combine(folder, "missing"), "true" }));
        }

        [Fact]
        public void CreateMailShowsTheFilesAndLeavesTheCleanUpMarker()
        {
            string a = NewFile("a.txt"), b = NewFile("b.txt");
            string shown = Path.Combine(folder, "shown");
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("OUTLOOK_STANDIN_DISPLAY_DIR", shown);
            // ":" is the Unix PATH separator, so outlookexe under the test binaries is searched
            // first.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outlookexe") + ":" + oldPath);
            try
            {
                var arguments = Controller.ProcessArguments(new[] { a, b, "true" });
                // Mono refuses to release the stand-in's objects as COM objects, after the mail is shown.
                Assert.Throws<ArgumentException>(() => Controller.CreateMail(arguments.Item2));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
                Environment.SetEnvironmentVariable("OUTLOOK_STANDIN_DISPLAY_DIR", null);
            }

            // Single fails unless exactly one mail was shown; its file name without extension is
            // the entry id.
            string mail = Directory.GetFiles(shown).Single();
            string entryId = Path.GetFileNameWithoutExtension(mail);
            // Each attachment path is followed by ";", including the last.
            Assert.Contains("UserProperty CS4OPROPS: " + a + ";" + b + ";", File.ReadAllLines(mail));
            string marker = Path.Combine(folder, Controller.ENTRYID_MAPPING_PREFIX + entryId);
            Assert.True(File.Exists(marker));
        }
    }
}
