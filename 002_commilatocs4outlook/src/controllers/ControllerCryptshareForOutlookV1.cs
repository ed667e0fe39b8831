/*
 * Detects an earlier version of the add-in and carries its setup into the current one through the
 * Windows registry and the older version's XML files. Detection walks the machine-wide uninstall
 * entries, and deactivation edits machine-wide Outlook add-in keys. The import step reads two XML
 * files from the given folder into a fresh GlobalUserSettings and one AccountSettingsObj, then
 * hands both to the PersistentDataModelUserSettings singleton. The methods share no state, and the
 * code sets no order for calling them.
 */
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using Microsoft.Win32;
using System;
using System.IO;
using System.Xml;

namespace com.milato.cs4outlook.controllers
{
    class ControllerCryptshareForOutlookV1
    {
        /// <summary>
        /// Check if Cryptshare For Outlook V1 is installed, is backwards compatible with V1.
        /// </summary>
        /// <returns>Returns the product code of installed Cryptshare for Outlook V1. Returns null if nothing found</returns>
        public static String SearchRegistryForCS4OV1()
        {
            // Each subkey here is one installed program, and the subkey name itself is what gets
            // returned as the product code.
            String registryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath))
            {
                foreach (String subKeyName in key.GetSubKeyNames())
                {
                    using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                    {
                        // Entries without a display name get an empty name and never match.
                        object detectDisplayName = subKey.GetValue("DisplayName");
                        String displayName = "";
                        if (detectDisplayName != null)
                        {
                            displayName = detectDisplayName.ToString();
                        }
                        // An entry matches when its display name contains the product text but not
                        // "V2", so V2 entries are skipped; the first match in enumeration order
                        // ends the search.
                        if (displayName.Contains("Cryptshare for Outlook") && !displayName.Contains("V2"))
                        {
                            Console.WriteLine(subKey.GetValue("DisplayName"));
                            String keyName = subKeyName.ToString();
                            if (!String.IsNullOrEmpty(keyName))
                            {
                                return keyName;
                            }
                        }
                    }
                }
            }
            // Reached only when no uninstall entry matched.
            return null;
        }

        /// <summary>
        /// Prevents Cryptshare for Outlook V1 from being loaded.
        /// </summary>
        /// <param name="progId"></param>
        public static void DeactivateCryptshareForOutlookV1(String progId)
        {
            // Only machine-wide add-in registrations under LocalMachine are searched and changed
            // here.
            String key = @"Software\Microsoft\Office\Outlook\Addins\";
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                // With no Addins key there is nothing to deactivate, so the method returns without
                // changes.
                if (registryKey == null)
                {
                    return;
                }
                foreach (String subKeyName in registryKey.GetSubKeyNames())
                {
                    // A substring match, so every subkey whose name contains this fragment is
                    // changed, not just the first.
                    if (subKeyName.Contains("CS4Outlook.AddinModule"))
                    {
                        // Opened with write access because SetValue needs it.
                        using (RegistryKey subKey = registryKey.OpenSubKey(subKeyName, true))
                        {
                            // A LoadBehavior of 0 tells Outlook not to load the add-in.
                            subKey.SetValue("LoadBehavior", 0);
                        }
                    }
                }
            }
        }

        public static void DeinstallCryptshareForOutlookV1(String productCode)
        {
        }

        /// <summary>
        /// Import CS4O V1 settings.
        /// </summary>
        /// <param name="appdataFolder"></param>
        public static void ImportCryptshareForOutlookV1Settings(String appdataFolder)
        {
            // The folder name is appended directly, so appdataFolder must end with a path
            // separator, e.g. "C:\Data\" gives "C:\Data\Cryptshare for Outlook".
            String cs4OV1Folder = appdataFolder + @"Cryptshare for Outlook";
            String configFilePath = cs4OV1Folder + @"/CS4OutlookUserConfig.xml";
            String prefFilePath = cs4OV1Folder + @"/CS4OutlookUserPref.xml";
            // If the folder is missing, nothing is imported and the singleton stays untouched.
            if (Directory.Exists(cs4OV1Folder))
            {
                GlobalUserSettings settings = new GlobalUserSettings();
                AccountSettingsObj acc = new AccountSettingsObj();
                // Config File Handling
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops external resources referenced by the XML from being
                // fetched while loading.
                doc.XmlResolver = null;
                if (File.Exists(configFilePath))
                {
                    doc.Load(configFilePath);
                    // System proxy is the default; it becomes DefinedProxy only when a
                    // proxy_checked entry has the exact, case-sensitive text "true".
                    settings.ProxyType = ProxyTypes.SystemProxy;
                    // Walks the children of the first "configuration" element under the root;
                    // every child must carry "id" and "userenabled" attributes, and userenabled
                    // must parse as a boolean.
                    foreach (XmlNode node in doc.DocumentElement.SelectSingleNode("configuration"))
                    {
                        String innerText = node.InnerText;

                        String idName = node.Attributes["id"].InnerText;
                        String name = node.Attributes["userenabled"].InnerText;
                        if (idName.Equals("url"))
                        {
                            acc.ServerUrl = innerText;
                            acc.IsUserenabledServerUrl = Convert.ToBoolean(name);
                        }
                        else if (idName.Equals("proxy_url"))
                        {
                            settings.ProxyUrl = innerText;
                            settings.IsUserenabledProxyUrl = Convert.ToBoolean(name);
                        }
                        else if (idName.Equals("proxy_port"))
                        {
                            // A blank port leaves ProxyPort at its default, while non-numeric text
                            // throws from Convert.ToInt32.
                            if (!String.IsNullOrWhiteSpace(innerText))
                            {
                                settings.ProxyPort = Convert.ToInt32(innerText);
                            }
                            settings.IsUserenabledProxyPort = Convert.ToBoolean(name);
                        }
                        else if (idName.Equals("proxy_checked") && innerText.Equals("true"))
                        {
                            settings.ProxyType = ProxyTypes.DefinedProxy;
                        }
                    }
                }
                //Prefs File Handling
                if (File.Exists(prefFilePath))
                {
                    XmlDocument doc2 = new XmlDocument();
                    doc2.XmlResolver = null;
                    doc2.Load(prefFilePath);
                    // Of the preference entries only "phone" is used; other ids are ignored.
                    foreach (XmlNode node in doc2.DocumentElement.SelectSingleNode("preferences"))
                    {
                        String innerText = node.InnerText;

                        String name = node.Attributes["id"].InnerText;
                        if (name.Equals("phone"))
                        {
                            acc.SenderPhone = innerText;
                        }
                    }
                    // The e-mail address is filled in only when the preferences file exists.
                    String email = RedemptionHelper.GetStandardAccount();
                    acc.EMailAddress = email;
                }

                // The global settings are replaced wholesale, while the account is appended, so
                // importing twice adds two accounts.
                PersistentDataModelUserSettings.Instance.GlobalUserSettings = settings;
                PersistentDataModelUserSettings.Instance.UserAccounts.Add(acc);
            }
        }
    }
}
