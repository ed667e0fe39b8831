using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace tests
{
    public class Part001Tests
    {
        [Fact]
        public void MainWritesTheSendToShortcutPointingAtTheShareExe()
        {
            string home = Path.Combine(Path.GetTempPath(), "t001-" + Guid.NewGuid().ToString("N"));
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                Assembly exe = typeof(com.milato.createsendtocontextentryexe.Program).Assembly;
                exe.EntryPoint.Invoke(null, new object[] { new string[0] });

                string sendTo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "SendTo");
                string link = Directory.GetFiles(sendTo, "*.lnk").Single();
                string expectedStart = System.Globalization.CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "de" ? "Mit " : "Send with ";
                Assert.StartsWith(expectedStart, Path.GetFileName(link));
                string folder = Path.GetDirectoryName(new Uri(exe.CodeBase).LocalPath);
                string[] lines = File.ReadAllLines(link);
                Assert.Contains("TargetPath=" + folder + @"\com.milato.csshareexe.exe", lines);
                Assert.Contains("WindowStyle=1", lines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            }
        }
    }
}
