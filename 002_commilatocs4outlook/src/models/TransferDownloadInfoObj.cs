using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;

namespace com.milato.cs4outlook.models
{
    /// <summary>
    /// A transfer received through a notification mail: where it comes from, where it is
    /// downloaded from and what became of it. Kept in the transfer history (XML).
    /// </summary>
    public class TransferDownloadInfoObj : ModelBase, ITransferInfoObject
    {
        private bool _dataDownloaded;
        private bool _inProgress;
        private double _currentProgress;
        private bool _isInvisibleInSideBar;
        private bool? _passwordBased;

        public string TrackingId { get; set; }

        /// <summary>EntryID of the notification mail the transfer came with.</summary>
        public string ReceivedMessageEntryID { get; set; }

        public string Subject { get; set; }
        public string SenderSmtpAddress { get; set; }
        public string RecipientSmtpAddress { get; set; }
        public string DownloadUrl { get; set; }
        public string TransferSize { get; set; }
        public DateTime AvailableToDate { get; set; }
        public bool QuickEnabled { get; set; }
        public DateTime ReceivedDate { get; set; }

        /// <summary>Folder the files were saved to, and the files.</summary>
        public string DownloadFolder { get; set; }
        public List<string> DownloadedFiles { get; set; } = new List<string>();

        /// <summary>EntryID of the mail imported from the transfer's encrypted message.</summary>
        public string ImportedMessageEntryID { get; set; }

        public string FilterAddress { get { return RecipientSmtpAddress ?? ""; } }

        public bool DataDownloaded { get { return _dataDownloaded; } set { Set(ref _dataDownloaded, value); } }

        public bool DownloadExpired { get { return AvailableToDate != default(DateTime) && AvailableToDate.Date < DateTime.Now.Date; } }

        public bool IsInvisibleInSideBar { get { return _isInvisibleInSideBar; } set { Set(ref _isInvisibleInSideBar, value); } }

        [XmlIgnore]
        public bool InProgress { get { return _inProgress; } set { Set(ref _inProgress, value); } }

        [XmlIgnore]
        public double CurrentProgress { get { return _currentProgress; } set { Set(ref _currentProgress, value); } }

        /// <summary>Null until the server has said whether the transfer needs a password.</summary>
        public bool? PasswordBased
        {
            get { return _passwordBased; }
            set
            {
                Set(ref _passwordBased, value);
                OnPropertyChanged(string.Empty);
            }
        }

        [XmlIgnore]
        public Visibility IsQuickTransferIndicatorVisibility { get { return QuickEnabled ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility IsOneTimePasswordTransferIndicatorVisibility { get { return !QuickEnabled && PasswordBased == true ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility IsNoPasswordTransferIndicatorVisibility { get { return PasswordBased == false ? Visibility.Visible : Visibility.Collapsed; } }
        [XmlIgnore]
        public Visibility LegacyIndicatorVisibility { get { return PasswordBased == null ? Visibility.Visible : Visibility.Collapsed; } }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
