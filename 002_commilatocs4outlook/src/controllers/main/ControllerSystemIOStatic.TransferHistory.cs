/*
 * Saves and loads the transfer manager's singleton list as XML in the per-user app data folder.
 * Both methods take TransferHistoryLock, so a load never reads a file that a save is still
 * writing. A missing or unreadable file gives a fresh empty list instead of an exception, while a
 * failed save throws to its caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using com.milato.cs4outlook.models;

namespace com.milato.cs4outlook.controllers.main
{
    public static partial class ControllerSystemIOStatic
    {
        private const string TransferHistoryFileName = "CS4OutlookTransferHistory.xml";
        private static readonly object TransferHistoryLock = new object();

        /// <summary>Writes the uploads and downloads of the transfer manager to the app data folder.</summary>
        public static void SaveTransferHistory()
        {
            DynamicDataModelTransferManagerList history = DynamicDataModelTransferManagerList.Instance;
            lock (TransferHistoryLock)
            {
                CreateFolderStructure(GetAppDataFolder());
                // FileMode.Create truncates an existing file, so a shorter history leaves no tail
                // of the older, longer XML behind.
                using (var stream = new FileStream(Path.Combine(GetAppDataFolder(), TransferHistoryFileName), FileMode.Create, FileAccess.Write))
                    new XmlSerializer(typeof(DynamicDataModelTransferManagerList)).Serialize(stream, history);
            }
            log.Debug("Transfer history saved.");
        }

        /// <summary>The saved transfer history; an empty one when there is none or it cannot be read.</summary>
        internal static DynamicDataModelTransferManagerList LoadTransferHistory()
        {
            string fileName = Path.Combine(GetAppDataFolder(), TransferHistoryFileName);
            try
            {
                // A missing file skips the read and falls through to the empty list below, without
                // logging an error.
                if (File.Exists(fileName))
                    lock (TransferHistoryLock)
                        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                            return (DynamicDataModelTransferManagerList)new XmlSerializer(typeof(DynamicDataModelTransferManagerList)).Deserialize(stream);
            }
            catch (Exception e)
            {
                // Any open or XML error lands here, a corrupt or half-written file included.
                log.Error(e, "Failed to read the transfer history {0}; starting with an empty one.", fileName);
            }
            return new DynamicDataModelTransferManagerList();
        }
    }
}
