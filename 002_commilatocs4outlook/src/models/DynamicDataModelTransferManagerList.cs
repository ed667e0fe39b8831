using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Serialization;
using com.milato.cs4outlook.controllers.main;
using Cryptshare.API;

namespace com.milato.cs4outlook.models
{
    /// <summary>
    /// The transfers of the transfer manager: the history of uploads and downloads (saved by
    /// ControllerSystemIOStatic.SaveTransferHistory, read on first use) and the transfers running
    /// now, which hold Outlook open on exit.
    /// </summary>
    public class DynamicDataModelTransferManagerList
    {
        private static DynamicDataModelTransferManagerList _instance;
        private static readonly object InstanceLock = new object();

        public static DynamicDataModelTransferManagerList Instance
        {
            get
            {
                lock (InstanceLock)
                    return _instance ?? (_instance = ControllerSystemIOStatic.LoadTransferHistory());
            }
            set
            {
                lock (InstanceLock)
                    _instance = value;
            }
        }

        public ObservableCollection<TransferUploadInfoObj> ListOfUploads { get; set; } = new ObservableCollection<TransferUploadInfoObj>();

        public ObservableCollection<TransferDownloadInfoObj> ListOfDownloads { get; set; } = new ObservableCollection<TransferDownloadInfoObj>();

        /// <summary>
        /// Key base of the passwords and credentials the add-in stores encrypted; made once per
        /// user and kept with the history.
        /// </summary>
        public string AlphaNumericSequence { get; set; } = NewAlphaNumericSequence();

        /// <summary>Running uploads by the EntryID of their draft.</summary>
        [XmlIgnore]
        public Dictionary<string, Tuple<TransferUploadInfoObj, Client>> ListOfUploadClients { get; } = new Dictionary<string, Tuple<TransferUploadInfoObj, Client>>();

        /// <summary>Running downloads by the EntryID of their notification mail.</summary>
        [XmlIgnore]
        public Dictionary<string, WebClient> ListOfDownloadWebClients { get; } = new Dictionary<string, WebClient>();

        /// <summary>Accounts the transfer manager filters by (the first entry stands for all).</summary>
        [XmlIgnore]
        public ObservableCollection<string> AvailableAccounts { get; } = new ObservableCollection<string>();

        /// <summary>The user gave the right Windows credentials lately (no new prompt).</summary>
        [XmlIgnore]
        public bool WindowsLoginCorrect { get; set; }

        /// <summary>The transfer password last copied to the clipboard.</summary>
        [XmlIgnore]
        public string CopiedPassword { get; set; }

        /// <summary>The user closed the transfer manager pane; it stays hidden.</summary>
        [XmlIgnore]
        public bool KeepInvisible { get; set; }

        private static string NewAlphaNumericSequence()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
        }
    }
}
