/*
 * Reads one typed value from the local machine's registry. It returns false instead of data when
 * the key, the value or the expected value kind is absent.
 */
using System;
using Microsoft.Win32;
using System.Globalization;

namespace com.milato.cs4outlook.custom.helpers
{
    class RegistryHelper
    {
        public static bool GetRegistryValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data)
        {
            data = default(T);

            // An empty machine name opens the local machine's hive.
            using (RegistryKey localKey = RegistryKey.OpenRemoteBaseKey(hive, string.Empty))
            {
                if (localKey == null) return false;

                using (RegistryKey subKey = localKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (subKey == null) return false;
                    // GetValueKind throws when the value name does not exist, so a missing value
                    // is detected first and reported as false.
                    if (subKey.GetValue(value, null) == null) return false;
                    RegistryValueKind valueKind = subKey.GetValueKind(value);
                    // The kind must match exactly, e.g. a value stored as String is rejected when
                    // DWord was requested.
                    if (valueKind != kind) return false;

                    var keyValue = subKey.GetValue(value, null);
                    if (keyValue == null) return false;

                    // Invariant culture keeps conversion of numeric text independent of the user's
                    // locale; a value that cannot convert to T throws rather than returning false.
                    data = (T)Convert.ChangeType(keyValue, typeof(T), CultureInfo.InvariantCulture);
                }
            }

            return true;
        }
    }
}
