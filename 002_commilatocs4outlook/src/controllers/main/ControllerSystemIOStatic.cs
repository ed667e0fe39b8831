using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using Ionic.Zip;
using NLog;

namespace com.milato.cs4outlook.controllers.main
{
    /// <summary>
    /// Files and folders of the add-in: user settings, temp folders, shipped snippets, start-up
    /// and shut-down work. (Part 003 keeps its own class of this name for its folders.)
    /// </summary>
    public static partial class ControllerSystemIOStatic
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private const string UserConfigFileName = "CS4OutlookUserConfig.xml";

        /// <summary>Per-user folder of settings, logs, language packs and the client store.</summary>
        public static string GetAppDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CS4Outlook");
        }

        /// <summary>Folder of the add-in assembly, where the shipped files lie.</summary>
        public static string GetApplicationLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        public static string GetCommonApplicationDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CS4Outlook");
        }

        /// <summary>Temp folder of attachments being handled, one subfolder per mail.</summary>
        internal static string GetTempFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\CS4O-Temp\";
        }

        /// <summary>Reads the user settings; without the file the settings start empty.</summary>
        public static void LoadUserSettings(string fileName)
        {
            if (File.Exists(fileName))
            {
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    PersistentDataModelUserSettings.Instance = (PersistentDataModelUserSettings)new XmlSerializer(typeof(PersistentDataModelUserSettings)).Deserialize(stream);
                log.Info("User settings loaded from {0}", fileName);
            }
            else
            {
                PersistentDataModelUserSettings.Instance = new PersistentDataModelUserSettings();
                log.Info("No user settings at {0}; starting with defaults.", fileName);
            }
        }

        /// <summary>
        /// A first start without user settings takes the preset settings shipped beside the add-in.
        /// </summary>
        public static void ProcessPresetConfigStart()
        {
            string presetFile = Path.Combine(GetApplicationLocation(), UserConfigFileName);
            if (File.Exists(Path.Combine(GetAppDataFolder(), UserConfigFileName)) || !File.Exists(presetFile))
                return;
            log.Info("Applying the preset user settings {0}", presetFile);
            LoadUserSettings(presetFile);
        }

        /// <summary>Writes the user settings to the app data folder.</summary>
        public static void SaveSettings()
        {
            CreateFolderStructure(GetAppDataFolder());
            using (var stream = new FileStream(Path.Combine(GetAppDataFolder(), UserConfigFileName), FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(PersistentDataModelUserSettings)).Serialize(stream, PersistentDataModelUserSettings.Instance);
            log.Debug("User settings saved.");
        }

        /// <summary>
        /// Start-up work off the UI thread: folders, the Outlook accounts, and the takeover of an
        /// earlier version's settings on a first start.
        /// </summary>
        public static void AddInStartup(ObservableCollection<AccountListObj> availableAccounts)
        {
            CreateFolderStructure(GetAppDataFolder());
            CreateFolderStructure(GetTempFolder());
            PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts = availableAccounts ?? new ObservableCollection<AccountListObj>();

            if (PersistentDataModelUserSettings.Instance.UserAccounts.Count == 0)
            {
                try
                {
                    string productCode = ControllerCryptshareForOutlookV1.SearchRegistryForCS4OV1();
                    if (productCode != null)
                    {
                        log.Info("Earlier version found ({0}); taking over its settings.", productCode);
                        // The import goes first: a registry that refuses the switch-off (a normal
                        // user under HKLM) leaves the settings taken over all the same.
                        ControllerCryptshareForOutlookV1.ImportCryptshareForOutlookV1Settings(
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar);
                        ControllerCryptshareForOutlookV1.DeactivateCryptshareForOutlookV1(productCode);
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e, "Failed to look for or take over an earlier version.");
                }
            }
        }

        /// <summary>Notes the shut-down time (the download search starts there) and saves.</summary>
        public static void AddInShutDown()
        {
            try
            {
                PersistentDataModelUserSettings.Instance.DateOfLastOutlookShutdown = DateTime.Now;
                SaveSettings();
            }
            catch (Exception e)
            {
                log.Error(e, "Add-in shut-down failed.");
            }
        }

        internal static void CreateFolderStructure(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                log.Info("Folder created: {0}", path);
            }
        }

        /// <summary>Removes the temp folder of a mail (named by its EntryID).</summary>
        public static void DeleteTempFolder(string entryId)
        {
            string folder = Path.Combine(GetTempFolder(), entryId ?? "");
            if (!string.IsNullOrEmpty(entryId) && Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>Text of an HTML snippet shipped in the add-in's html folder.</summary>
        public static string LoadHtmlElementFromFile(string fileName)
        {
            return File.ReadAllText(Path.Combine(GetApplicationLocation(), "html", fileName));
        }

        /// <summary>A file name Windows accepts: not blank, none of the reserved characters.</summary>
        public static bool IsValidFilename(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                   && fileName.IndexOfAny(Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray()) < 0;
        }

        /// <summary>Names of the entries of a zip file.</summary>
        public static List<string> GetZipContent(string zipPath)
        {
            using (ZipFile zip = ZipFile.Read(zipPath))
                return zip.Entries.Where(x => !x.IsDirectory).Select(x => x.FileName).ToList();
        }
    }
}
