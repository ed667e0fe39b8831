/*
 * Writes a block of Info lines describing the running environment: add-in version and path, user,
 * culture and date format, Windows version and architecture, terminal session, host application,
 * its UI language id and the installed COM add-ins. The host is found by checking the Excel, Word
 * and PowerPoint application objects in turn. The COM objects obtained for language settings and
 * add-ins are released once read. Any exception ends the header and is logged only at Trace level.
 */
using AddinExpress.MSO;
using com.milato.csofficeshare;
using com.milato.sharedresources;
using Microsoft.Office.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;

namespace com.milato.csofficeshare.helper
{
    /// <summary>
    /// Basic class to support the creation of the startup part of the log4csharp.txt
    /// </summary>
    class LogHelper
    {
        /// <summary>
        /// Writes the header of the logging file.
        /// </summary>
        /// <param name="log">The log object</param>
        static public void WriteLogHeader(Logger log)
        {
            try
            {
                log.Info("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                LanguageSettings lanSettings = null;
                COMAddIns comAddIns = null;
                String hostApp = "";
                    // These checks run in sequence without else, so if more than one application
                    // object is set, the last match wins, in the order PowerPoint, then Word, then
                    // Excel.
                    if (AddinModule.CurrentInstance.ExcelApp != null)
                    {
                        hostApp = "Excel";
                        lanSettings = AddinModule.CurrentInstance.ExcelApp.LanguageSettings;
                        comAddIns = AddinModule.CurrentInstance.ExcelApp.COMAddIns;

                    }
                if (AddinModule.CurrentInstance.WordApp != null)
                    {
                        lanSettings = AddinModule.CurrentInstance.WordApp.LanguageSettings;
                        comAddIns = AddinModule.CurrentInstance.WordApp.COMAddIns;
                        hostApp = "Word";
                    }
                if (AddinModule.CurrentInstance.PowerPointApp != null)
                {
                    lanSettings = AddinModule.CurrentInstance.PowerPointApp.LanguageSettings;
                    comAddIns = AddinModule.CurrentInstance.PowerPointApp.COMAddIns;
                    hostApp = "PowerPoint";
                }

                log.Info("OfficeShare version: {0}", com.milato.sharedresources.LibHelper.GetAssemblyVersion(Assembly.GetExecutingAssembly()));
                log.Info("OfficeShare program path: {0}", com.milato.sharedresources.LibHelper.GetProgPath());
                log.Info("Domain/User: {0}", WindowsIdentity.GetCurrent().Name);

                CultureInfo sysCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                log.Info("System culture: {0}, which is {1}", sysCulture, sysCulture.EnglishName);
                // new DateTime() is the minimum date value, used here only as a sample formatted
                // with the current culture.
                log.Info("System date format: {0}, example: {1}", sysCulture.DateTimeFormat.ShortDatePattern, new DateTime().ToString(sysCulture));
                log.Info("Windows version number (Major.Minor.Build.RevisionVersion): {0}", OSVersionInfo.VersionString);
                log.Info("Windows version name (edition): {0} ({1})", OSVersionInfo.Name, OSVersionInfo.Edition);


                // The variable is read from machine scope. If it is missing, ToString throws into
                // the catch, and the remaining header lines are not written.
                String enviromentvariable = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE", EnvironmentVariableTarget.Machine).ToString();//x86 means 32bit or Wow64
                // Any value starting with x86 is logged as 32Bit; everything else is logged as
                // 64bit.
                log.Info("Windows Architecture: {0}", enviromentvariable.StartsWith("x86") ? "32Bit" : "64bit");
                log.Info("TerminalserverSession: {0}", SystemInformation.TerminalServerSession);
                log.Info("Microsoft Office Application: {0}", hostApp);
                log.Info("OfficeVersionNumber: {0}", AddinModule.CurrentInstance.HostMajorVersion);
                log.Info("Outlook Bitness: {0}", AddinModule.CurrentInstance.HostBitness);

                String language = "";
                if (lanSettings != null)
                    {
                        language = lanSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI) + "";
                        // The language object is released right after its id is read, since
                        // nothing below uses it again.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(lanSettings);
                        log.Info("Outlook UI LanguageID: {0}", language);
                    }
                    else
                    {
                        log.Warn("Office application language id could not be detected.");
                    }
                
                log.Info(" -- List of COM Add-ins --");
                COMAddIn cOMAddin = null;
                // COM collections are 1-based. When comAddIns is null, comparing against the
                // lifted null Count is false, so the loop body never runs.
                for (int i = 1; i <= comAddIns?.Count; i++)
                {
                    cOMAddin = comAddIns.Item(i);
                    log.Info("{0} - ProgID = {1}, Connected = {2}, Description = {3}", i, cOMAddin.ProgId, cOMAddin.Connect, cOMAddin.Description);
                    // Each add-in object is released inside the loop, right after it is logged.
                    if (cOMAddin != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(cOMAddin); }
                }
                if (comAddIns != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(comAddIns); }
                log.Info("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            }
            catch (Exception ex)
            {
                log.Trace(ex, "Exception in WriteTraceFileHeader");
            }
        }
    }
}
