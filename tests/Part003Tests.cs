/*
 * Tests the Office document-sharing add-in in two ways. In process, StartWord builds a Word
 * application object for a document and a language id, loads the add-in module into it and raises
 * start-up completion; the test then checks the captions and the temp folder. Out of process,
 * RunHost runs officehost.exe under mono with commands on standard input. Its environment points
 * the data folder, the displayed mails and the PATH into the per-instance folder, and the send
 * tests read the mail file left in "shown" and the document copy in the temp folder. Child
 * processes inherit that folder, so Dispose finds and kills them through /proc.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using com.milato.csofficeshare;
using com.milato.csofficeshare.controllers;
using com.milato.csofficeshare.helper;
using Xunit;

namespace tests
{
    /// <summary>
    /// Shares the collection of the Part002 tests, so xUnit does not run these tests in parallel
    /// with them.
    /// </summary>
    [Collection("Outlook stand-in process")]
    public class Part003Tests : IDisposable
    {
        private const string SendButton = "adxBackstageRegularButton1_sendWithSyvario";
        private static readonly string binFolder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "t003-" + Guid.NewGuid().ToString("N"));

        public Part003Tests()
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>Ends the processes the host runs left (004 and the stand-in Outlook): their environment names this test's folder.</summary>
        public void Dispose()
        {
            // Only the numeric entries of /proc are processes, and environ holds each process's
            // environment. A match on this instance's folder marks the processes these tests
            // started. Processes that have ended or cannot be read throw and are skipped.
            foreach (string proc in Directory.GetDirectories("/proc").Where(d => Path.GetFileName(d).All(char.IsDigit)))
                try
                {
                    if (File.ReadAllText(Path.Combine(proc, "environ")).Contains(folder))
                        Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
                }
                catch (Exception) { }
        }

        private string NewDocument(string name)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        private static AddinModule StartWord(string document, int languageId)
        {
            // The language id picks the start-up culture through LanguageIdHash. 1031 gives German
            // captions, and 9999, which is not in the table, falls back to en-GB.
            var word = new Microsoft.Office.Interop.Word.ApplicationClass(document, languageId);
            var module = (AddinModule)ADXAddinModule.Load(typeof(AddinModule).Assembly.Location, word, ADXOfficeHostApp.ohaWord, 16);
            module.RaiseAddinStartupComplete();
            return module;
        }

        private static string[] Captions(AddinModule module)
        {
            return new[]
            {
                module.adxBackstageLabelControl1_bulletPointOne.Caption, module.adxBackstageLabelControl2_bulletPointOne.Caption,
                module.adxBackstageLabelControl1_bulletPointTwo.Caption, module.adxBackstageLabelControl2_bulletPointTwo.Caption,
                module.adxBackstageRegularButton1_sendWithSyvario.Caption, module.adxBackstageRegularButton2_sendWithSyvario.Caption,
                module.adxBackstageTaskFormGroup_Button.Caption
            };
        }

        /// <summary>Runs the host example on the document with the commands typed in, until it ends.</summary>
        private void RunHost(string document, string commands)
        {
            // The document and the add-in DLL go to the host as its two quoted arguments.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(binFolder, "officehost.exe") + "\" \"" + document + "\" \"" + Path.Combine(binFolder, "com.milato.csofficeshare.dll") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder, "data");
            start.EnvironmentVariables["OUTLOOK_STANDIN_DISPLAY_DIR"] = Path.Combine(folder, "shown");
            // ':' is the Unix PATH separator. The outlookexe folder comes first, so programs
            // started by name are found there before any other copy.
            start.EnvironmentVariables["PATH"] = Path.Combine(binFolder, "outlookexe") + ":" + Environment.GetEnvironmentVariable("PATH");
            using (Process host = Process.Start(start))
            {
                // Closing standard input ends the command list. WaitForExit fails the test if the
                // host is still running after 60 s, and Dispose then ends it.
                host.StandardInput.Write(commands);
                host.StandardInput.Close();
                Assert.True(host.WaitForExit(60000));
            }
        }

        [Fact]
        public void StartupCreatesTheTempFolderAndSetsTheCaptionsInTheHostLanguage()
        {
            string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The temp folder is derived from XDG_DATA_HOME at start-up, so the variable points at
            // this test's folder and is restored in finally.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                AddinModule module = StartWord(NewDocument("report.docx"), 1031);

                // The path is built with backslashes after the data folder, while the directory
                // check uses the platform separator; the test asserts both.
                Assert.Equal(folder + @"\Temp\CS4O-Temp\", com.milato.csofficeshare.model.DynamicModel.TempDirectory);
                Assert.True(Directory.Exists(Path.Combine(folder, "Temp", "CS4O-Temp")));
                Assert.Equal(new[]
                {
                    "Sendet eine Kopie dieses Dokuments als sicheren Transfer.", "Sendet eine Kopie dieses Dokuments als sicheren Transfer.",
                    "Die Kopie öffnet sich in einer neuen Mail in Outlook.", "Die Kopie öffnet sich in einer neuen Mail in Outlook.",
                    "Sicher senden", "Sicher senden", "Teilen"
                }, Captions(module));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
            }
        }

        [Fact]
        public void StartupFallsBackToEnglishForAnUnknownLanguageId()
        {
            AddinModule module = StartWord(NewDocument("report.docx"), 9999);

            Assert.Equal("en-GB", Tomers.WPF.Localization.LanguageContext.Instance.Culture.Name);
            Assert.Equal("Send securely", module.adxBackstageRegularButton1_sendWithSyvario.Caption);
            Assert.Equal("Share", module.adxBackstageTaskFormGroup_Button.Caption);
        }

        [Theory]
        [InlineData("report.docx")]
        [InlineData("sheet.xlsx")]
        [InlineData("deck.pptx")]
        public void SendCopiesTheDocumentAndStartsTheShareExeWithTheCopyAndCleanUp(string name)
        {
            string document = NewDocument(name);

            RunHost(document, "click " + SendButton + "\nquit\n");

            string shown = Path.Combine(folder, "shown");
            // Waits up to 120 times 500 ms (60 s) for the displayed mail, which another process
            // may write after the host has ended.
            for (int i = 0; i < 120 && !(Directory.Exists(shown) && Directory.GetFiles(shown).Any()); i++)
                System.Threading.Thread.Sleep(500);
            string mail = Directory.GetFiles(shown).Single();
            // The copy's path follows the 24-character prefix "UserProperty CS4OPROPS: " (12 + 1 +
            // 10 + 1), and trailing ';' are cut.
            string copy = File.ReadAllLines(mail).Single(l => l.StartsWith("UserProperty CS4OPROPS: ")).Substring(24).TrimEnd(';');
            string tempFolder = Path.Combine(folder, "data") + @"\Temp\CS4O-Temp\";
            Assert.StartsWith(tempFolder, copy);
            Assert.EndsWith(@"\" + name, copy);
            Assert.Equal("content of " + name, File.ReadAllText(copy));
            // 004 leaves the clean-up marker only when it was given "true".
            string marker = copy.Substring(0, copy.LastIndexOf('\\') + 1) + "#CS4O#" + Path.GetFileNameWithoutExtension(mail);
            // For a copy ending in \report.docx and a mail file m.txt, the marker is in the same
            // folder and is named "#CS4O#m".
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void SendWithAFailedSaveStartsNothing()
        {
            string document = NewDocument("report.docx");
            // Deleting the document before the run makes the host's save fail.
            File.Delete(document);

            RunHost(document, "click " + SendButton + "\nquit\n");

            string tempFolder = Path.Combine(folder, "data", "Temp", "CS4O-Temp");
            // GetFiles throws if the temp folder is missing, so this also requires that start-up
            // created it. No copy may be left at any depth.
            Assert.Empty(Directory.GetFiles(tempFolder, "*", SearchOption.AllDirectories));
            Assert.False(Directory.Exists(Path.Combine(folder, "shown")));
            Assert.DoesNotContain(Directory.GetDirectories("/proc"), proc =>
            {
                try { return File.ReadAllText(Path.Combine(proc, "cmdline")).Contains("com.milato.csshareexe.exe") && File.ReadAllText(Path.Combine(proc, "environ")).Contains(folder); }
                catch (Exception) { return false; }
            });
        }

        [Fact]
        public void LanguageIdHashMapsEveryIdOfTheFileToItsCulture()
        {
            string[] entries = File.ReadAllText(Path.Combine(binFolder, "configurationfiles", "LanguageIDs.txt")).Split(';');

            // Splitting on ';' gives one entry per id, so the counts match only if each entry maps
            // to its own key. A trailing ';' would add an empty entry.
            Assert.Equal(entries.Length, ControllerSystemIOStatic.LanguageIdHash.Count);
            Assert.Equal("de-DE", ControllerSystemIOStatic.LanguageIdHash[1031]);
            Assert.Equal("en-GB", ControllerSystemIOStatic.LanguageIdHash[1033]);
            Assert.Equal("uk-UA", ControllerSystemIOStatic.LanguageIdHash[1058]);
            // An absent id yields null rather than an exception.
            Assert.Null(ControllerSystemIOStatic.LanguageIdHash[9999]);
        }

        [Fact]
        public void CopyReadOnlyFileAttributeCopiesOnlyTheReadOnlyFlag()
        {
            string readOnly = NewDocument("readonly.docx"), writable = NewDocument("writable.docx");
            string copyOfReadOnly = NewDocument("copy1.docx"), copyOfWritable = NewDocument("copy2.docx");
            // All four files start writable, and only the first source is then made read-only.
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);

            FileHelper.CopyReadOnlyFileAttribute(readOnly, copyOfReadOnly);
            FileHelper.CopyReadOnlyFileAttribute(writable, copyOfWritable);
            // A missing source must not throw, and it leaves the target writable as it was.
            FileHelper.CopyReadOnlyFileAttribute(Path.Combine(folder, "missing.docx"), copyOfWritable);

            Assert.True(File.GetAttributes(copyOfReadOnly).HasFlag(FileAttributes.ReadOnly));
            Assert.False(File.GetAttributes(copyOfWritable).HasFlag(FileAttributes.ReadOnly));
        }
    }
}
