/*
 * Holds per-transfer options: recipient language, download notification, password delivery,
 * encryption, post-download actions and a classification. Only RecipientLang, NotifyAboutDownload,
 * ShowNameOfAttachments and SendPasswordViaSmsGateway raise change notifications through
 * ModelBase. The rest are plain storage, so a view bound to them does not refresh when code sets
 * them. Two properties are marked XmlIgnore and are left out of XML serialization.
 */
using System;
using System.Xml.Serialization;
using com.milato.cs4outlook.models.emailclassification;

namespace com.milato.cs4outlook.models.settingsdialog.dataobjects
{
    public class TransferSettingsObj : ModelBase, ICloneable
    {
        private string _recipientLang = null;
        private bool _notifyAboutDownload;
        private bool _showNameOfAttachments = false;
        private bool _sendPasswordViaSmsGateway = false;
        private bool _saveDataAfterDownload;
        private bool _saveEmlAfterDownload;
        private bool _importDataAfterDownload;
        private bool _importEmlAfterDownload;
        private string _downloadTargertDirectory;
        /// <summary>
        /// ImportDataToEmlAfterDownload is the only download flag that starts true; the other
        /// boolean download flags start false and DeleteNotificationMailAfterDownload starts null.
        /// </summary>
        private bool _importDataToEmlAfterDownload = true;
        private string _deleteNotificationMailAfterDownload;

        public string RecipientLang
        {
            get => _recipientLang;
            set
            {
                _recipientLang = value;
                OnPropertyChanged("RecipientLang");
            }
        }
        public bool NotifyAboutDownload
        {
            get => _notifyAboutDownload;
            set
            {
                _notifyAboutDownload = value;
                OnPropertyChanged("NotifyAboutDownload");
            }
        }
        public bool ShowNameOfAttachments
        {
            get => _showNameOfAttachments;
            set
            {
                _showNameOfAttachments = value;
                OnPropertyChanged("ShowNameOfAttachments");
            }
        }
        public bool SendPasswordViaSmsGateway
        {
            get => _sendPasswordViaSmsGateway;
            set
            {
                _sendPasswordViaSmsGateway = value;
                OnPropertyChanged("SendPasswordViaSmsGateway");
            }
        }
        /// <summary>
        /// MemberwiseClone copies each field value, so reference-typed members such as
        /// TransferClassification are shared by the clone and the original rather than copied.
        /// </summary>
        public object Clone()
        {
            // shallow clone
            return this.MemberwiseClone();
        }

        public bool ShowZipContent { get; set; }
        public bool EncryptMessage { get; set; }
        public bool EncryptSubject { get; set; }
        public PasswordOptions PasswordOption { get; set; }
        /// <summary>
        /// Excluded from XML serialization, so after an XML load it is back at false.
        /// </summary>
        [XmlIgnore]
        public bool AddAttachmentToSentItem { get; set; } = false;
        /// <summary>
        /// Also excluded from XML, so after a load it holds DateTime's default value until code
        /// sets it.
        /// </summary>
        [XmlIgnore]
        public DateTime DateRetentionPeriod { get; set; }
        public bool ImportDataToEmlAfterDownload 
        { 
            get => _importDataToEmlAfterDownload;
            set => _importDataToEmlAfterDownload = value;
        }
        public bool SaveDataAfterDownload
        {
            get => _saveDataAfterDownload;
            set => _saveDataAfterDownload = value;
        }
        public bool SaveEmlAfterDownload
        {
            get => _saveEmlAfterDownload;
            set => _saveEmlAfterDownload = value;
        }
        public bool ImportDataAfterDownload
        {
            get => _importDataAfterDownload;
            set => _importDataAfterDownload = value;
        }
        public bool ImportEmlAfterDownload
        {
            get => _importEmlAfterDownload;
            set => _importEmlAfterDownload = value;
        }
        public string DownloadTargertDirectory 
        {
            get => _downloadTargertDirectory;
            set =>  _downloadTargertDirectory = value;
        }
        /// <summary>
        /// Typed as a string, unlike the boolean flag of the same name in the download settings
        /// classes.
        /// </summary>
        public string DeleteNotificationMailAfterDownload 
        { 
            get => _deleteNotificationMailAfterDownload;
            set => _deleteNotificationMailAfterDownload = value; 
        }

        public EmailClassificationSettingsObj TransferClassification { get; set; }
    }
}
