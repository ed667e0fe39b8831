/*
 * Writes a block of runtime diagnostics to the given logger between two separator lines. The block
 * covers the assembly version, program path, current Windows user, culture and date format, OS
 * version and edition, processor architecture and terminal-server status. Any exception is logged
 * at trace level and swallowed, so the header can never stop startup, and the lines written before
 * the failure remain in the log.
 */
using NLog;
using System;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using com.milato.sharedresources;

namespace com.milato.csshareexe.helper
{
    class LogHelper
    {
        public static void WriteLogHeader(Logger log)
        {
            try
            {
                log.Info("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

                log.Info("OfficeShare exe version: {0}", LibHelper.GetAssemblyVersion(Assembly.GetExecutingAssembly()));
                log.Info("OfficeShare exe program path: {0}", LibHelper.GetProgPath());

                log.Info("Domain/User: {0}", WindowsIdentity.GetCurrent().Name);


                var ci = System.Threading.Thread.CurrentThread.CurrentCulture;
                log.Info("System culture: {0}, which is {1}", ci, ci.EnglishName);
                // Formatting default(DateTime), the first day of year one, gives a fixed sample
                // date in the culture's format.
                log.Info("System date format: {0}, example: {1}", ci.DateTimeFormat.ShortDatePattern, default(DateTime).ToString(ci));

                log.Info("Windows version number (Major.Minor.Build.RevisionVersion): {0}", OSVersionInfo.VersionString);
                log.Info("Windows version name (edition): {0} ({1})", OSVersionInfo.Name, OSVersionInfo.Edition);
                // Reads the machine-level variable, and if it is absent the ToString call throws
                // and the catch below handles it.
                String architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine).ToString();
                // Any value starting with x86 is reported as 32Bit, and every other value, such as
                // AMD64, as 64bit.
                log.Info("Windows Architecture: {0}", architecture.StartsWith("x86") ? "32Bit" : "64bit");
                log.Info("TerminalserverSession: {0}", SystemInformation.TerminalServerSession);

                log.Info("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            }
            catch(Exception e)
            {
                log.Trace(e, "Exception in WriteTraceFileHeader");
            }
        }
    }
}
