using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using Cryptshare.API;

namespace com.milato.cs4outlook.models
{
    /// <summary>
    /// A transfer the user sends: the mail it comes from, its files and recipients, its progress
    /// and how it ended. Kept in the transfer history (XML); the running client is not.
    /// </summary>
    public class TransferUploadInfoObj : ModelBase, ITransferInfoObject
    {
        private bool _inProgress;
        private double _currentProgress;
        private bool _processingOnServer;
        private bool _canceled;
        private bool _successSent;
        private bool _uploadAvailable;
        private string _trackingId;
        private bool? _passwordBased;

        /// <summary>We need an empty default constructor for the XML serialization</summary>
        public TransferUploadInfoObj() { }

        public TransferUploadInfoObj(string uploadId)
        {
            UploadID = uploadId;
        }

        public string UploadID { get; set; }
        public string DraftMessageEntryID { get; set; }
        public string SentMessageEntryID { get; set; }
        public string Subject { get; set; }
        public string EncryptedSubject { get; set; }
        public string FolderPath { get; set; }
        public string ServerUrl { get; set; }
        public string SenderSmtpAddress { get; set; }
        public string SentOnBehalfSmtpAddress { get; set; }
        public string DelegationMailboxSenderName { get; set; }
        public string RecipientLanguage { get; set; }
        public List<string> RecipientsTO { get; set; } = new List<string>();
        public List<string> RecipientsCC { get; set; } = new List<string>();
        public List<string> RecipientsBCC { get; set; } = new List<string>();
        public string ClassificationLabel { get; set; }
        public int ClassificationColorID { get; set; }
        /// <summary>The transfer password, encrypted.</summary>
        public string TransferPassword { get; set; }
        public bool TransferPasswordIsNotLogged { get; set; }
        public bool ShowNoPasswordHint { get; set; }
        public bool ShowFileNamesInNotificationEmail { get; set; }
        public bool PureQuickTransfer { get; set; }
        public DateTime AvailableToDate { get; set; }
        public DateTime SentDateStart { get; set; }
        public DateTime SentDateStop { get; set; }
        public string SentDateDuration { get; set; }

        public SerializableDictionary<string, bool> QuickEnabledRecipients { get; set; } = new SerializableDictionary<string, bool>();
        public ObservableCollection<TransferUploadFileInfoObj> FileList { get; set; } = new ObservableCollection<TransferUploadFileInfoObj>();
        public ObservableCollection<RecipientAddressBookEntryWrapperObj> RecipientListAddressBookEntries { get; set; } = new ObservableCollection<RecipientAddressBookEntryWrapperObj>();
        public TransferUploadErrorStatus ErrorStatus { get; set; } = new TransferUploadErrorStatus();

        /// <summary>The files by name, for the progress callbacks of the running upload.</summary>
        [XmlIgnore]
        public Dictionary<string, TransferUploadFileInfoObj> FileListUpdate { get; } = new Dictionary<string, TransferUploadFileInfoObj>();

        [XmlIgnore]
        public ObservableCollection<AttachmentObj> AttachmentList { get; set; }

        [XmlIgnore]
        public Client ClientReference { get; set; }

        /// <summary>Bytes of all files of the transfer.</summary>
        public double TotalSize { get { return FileList.Sum(x => x.FileSize); } }

        public bool QuickTransfer { get { return QuickEnabledRecipients.Any(x => x.Value); } }

        /// <summary>Notifications held back until the user decides on removed files.</summary>
        public string PendingEmailLocation { get { return Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "pending-emails", UploadID ?? ""); } }

        public string FilterAddress { get { return SenderSmtpAddress ?? ""; } }

        [XmlIgnore]
        public UploadErrorState ErrorState
        {
            get { return ErrorStatus.State; }
            set
            {
                ErrorStatus.State = value;
                OnPropertyChanged();
            }
        }

        public string TrackingId { get { return _trackingId; } set { Set(ref _trackingId, value); } }
        public bool InProgress { get { return _inProgress; } set { Set(ref _inProgress, value); } }
        public double CurrentProgress { get { return _currentProgress; } set { Set(ref _currentProgress, value); } }
        public bool ProcessingOnServer { get { return _processingOnServer; } set { Set(ref _processingOnServer, value); } }
        public bool Canceled { get { return _canceled; } set { Set(ref _canceled, value); } }
        public bool SuccessSent { get { return _successSent; } set { Set(ref _successSent, value); } }
        public bool UploadAvailable { get { return _uploadAvailable; } set { Set(ref _uploadAvailable, value); } }

        public bool? PasswordBased
        {
            get { return _passwordBased; }
            set
            {
                _passwordBased = value;
                UpdateViews();
            }
        }

        [XmlIgnore]
        public Visibility IsQuickTransferIndicatorVisibility { get { return QuickTransfer ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility IsOneTimePasswordTransferIndicatorVisibility { get { return !QuickTransfer && PasswordBased == true ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility IsNoPasswordTransferIndicatorVisibility { get { return PasswordBased == false ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility LegacyIndicatorVisibility { get { return PasswordBased == null ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>Tells the views that any value may have changed.</summary>
        public void UpdateViews()
        {
            OnPropertyChanged(string.Empty);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
