/*
 * Reads Windows version facts from HKLM's CurrentVersion key, one value per Read call. Read gives
 * null for a missing key or value, or when reading throws. Each property falls back to
 * Environment.OSVersion, or to empty, on null.
 */
using System;
using Microsoft.Win32;

namespace com.milato.sharedresources
{
    /// <summary>
    /// Windows version as the registry states it (Environment.OSVersion reports 6.2 to programs
    /// without a manifest); Environment.OSVersion where the key is missing.
    /// </summary>
    public static class OSVersionInfo
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static string VersionString
        {
            get
            {
                object major = Read("CurrentMajorVersionNumber");
                if (major == null)
                    return Environment.OSVersion.Version.ToString();
                // Example: major 10, minor 0, build 22631 and UBR 2861 give "10.0.22631.2861". A
                // missing UBR ends the string in ".0", and a missing minor leaves the space
                // between two dots empty.
                return major + "." + Read("CurrentMinorVersionNumber") + "." + Read("CurrentBuildNumber") + "." + (Read("UBR") ?? 0);
            }
        }

        public static string Name
        {
            get
            {
                string name = Read("ProductName") as string;
                if (name == null)
                    return Environment.OSVersion.VersionString;
                int build;
                // Windows 11 still names itself "Windows 10" in ProductName; its builds start at 22000.
                if (int.TryParse(Read("CurrentBuildNumber") as string, out build) && build >= 22000)
                    name = name.Replace("Windows 10", "Windows 11");
                return name;
            }
        }

        public static string Edition
        {
            get { return Read("EditionID") as string ?? string.Empty; }
        }

        private static object Read(string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey))
                    return key?.GetValue(valueName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
