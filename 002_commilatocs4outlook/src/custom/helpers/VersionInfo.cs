/*
 * Supplies display strings for the Windows, Outlook and add-in versions, each computed on first
 * access and cached in a static field. A failed lookup produces an 'Unknown ...' text instead of
 * an exception.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace com.milato.cs4outlook.custom.helpers
{
    class VersionInfo
    {
        private static Logger log = LogManager.GetCurrentClassLogger();
        private static string _windows;
        private static string _outlook;
        private static string _addIn;

        public static string Windows
        {
            get
            {
                // The fallback text is set first so that it remains if the registry read fails.
                if (string.IsNullOrEmpty(_windows))
                {
                    _windows = "Unknown Windows Version";
                    try
                    {
                        // Registry.GetValue returns the supplied default when the value name is
                        // missing and null when the key is missing. A null then fails in ToString,
                        // and the fallback stays.
                        _windows = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", _windows).ToString();
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, "Failed to get current version from windows registry!");
                    }
                }
                return _windows;
            }
        }

        public static string Outlook
        {
            get
            {
                try
                {
                    // A cached label skips the Outlook call. An unrecognised major version returns
                    // its text without being cached, so the next access asks Outlook again.
                    if (string.IsNullOrEmpty(_outlook))
                    {
                        var ver = AddinModule.CurrentInstance.OutlookApp.Version;
                        // Only the major version is checked, so several Outlook releases under 16
                        // share one label.
                        if (ver.StartsWith("16."))
                            _outlook = "Outlook 2016 / 2019 / 365";
                        else if (ver.StartsWith("15."))
                            _outlook = "Outlook 2013";
                        else if (ver.StartsWith("14."))
                            _outlook = "Outlook 2010";
                        else return "Unknown Outlook Version";
                    }
                }
                catch (Exception ex)
                {
                    // An exception caches the unknown text, so later reads do not retry.
                    _outlook = "Unknown Outlook Version";
                    log.Warn(ex, "Failed to get current version of outlook!");
                }
                return _outlook;
            }
        }

        public static string Addin
        {
            get
            {
                if (string.IsNullOrEmpty(_addIn))
                {
                    try
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);
                        // This is the file version resource of the add-in assembly file, not the
                        // assembly version.
                        _addIn = fileVersion.FileVersion;
                    }
                    catch (Exception ex)
                    {
                        _addIn = "Unknown Add-in Version";
                        log.Warn(ex, "Failed to get current version from the addin!");
                    }
                }
                return _addIn;
            }
        }
    }
}
