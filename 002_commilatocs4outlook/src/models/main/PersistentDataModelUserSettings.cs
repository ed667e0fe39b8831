/*
 * Holds the user's add-in settings as one observable object. Persisted values include accounts,
 * last transfer settings, SMS gateway and download settings, global settings and the available GUI
 * languages, and runtime-only state is marked [XmlIgnore]. A single instance is shared through the
 * static Instance property, which other code reads, for example for the UI language. Many numeric
 * and text settings keep a nullable or raw backing field, and their getters substitute a default
 * when nothing was set, so stored data without those entries still yields usable values. Only some
 * setters raise PropertyChanged, so only those changes reach bound views.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.main.dataobjects;
using NLog;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.controllers;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.models.main
{
    public class PersistentDataModelUserSettings : ModelBase, IUserSettingsService
    {
        /***********************************************************************************
        *  Use this region for all private properties that are part of persistent settings *
        ***********************************************************************************/
        #region PersistentProperties

        private ObservableCollection<AccountSettingsObj> _userAccounts = new ObservableCollection<AccountSettingsObj>();
        private TransferSettingsObj _lastTransferSettings = new TransferSettingsObj();
        /// <summary>
        /// Auto-properties with initializers start as empty objects, so reading them never yields
        /// null unless null is assigned.
        /// </summary>
        public SmsGatewaySettings SmsGatewaySettings { get; set; } = new SmsGatewaySettings();
        public DownloadSettings DownloadSettings { get; set; } = new DownloadSettings();
        private GlobalUserSettings _globalUserSettings = new GlobalUserSettings();
        private SerializableDictionary<string, LangValuePair> _availableGuiLanguages = new SerializableDictionary<string, LangValuePair>();

        #endregion PersistentProperties

        #region VolatileProperties

        /// <summary>
        /// Nullable backing fields separate "never set" from a real value, and each matching getter
        /// below replaces null with its own default.
        /// </summary>
        private AccountSettingsObj _activeUserAccount = new AccountSettingsObj();
        private ObservableCollection<AccountListObj> _availableOutlookAccounts = new ObservableCollection<AccountListObj>();
        private bool _circularProgressBarIsVisible;
        private int _swapAttachmentsDelay;
        private bool _useDefaultAccountOnly;
        private int? _maximumSearchDaysSinceShutdown;
        private int? _maximumItemsToSearch;
        private int? _searchDelayTimerSecondsDelegateMailbox;
        private int? _searchDelayTimerSecondsNewNotifications;
        private bool _hideCompletedDownloads;
        private int? _hideCompletedDownloadsDelaySeconds;
        private int? _maximumZipItemsToList;
        private int? _defaultTransferManagerListSize;
        
        private string _mailDecryptionCategoryName;
        private int? _mailDecryptionCategoryColor;
        private string _mailDecryptionCategorySubjectPrefix;

        private string _sentItemSubjectPrefix;
        
        private string _uiLanguage;

        #endregion VolatileProperties

        /// <summary>
        /// The property is static and settable and is not filled here, so code that reads Instance,
        /// such as QuickRecoveryInformation, depends on it being assigned first.
        /// </summary>
        public static PersistentDataModelUserSettings Instance { get; set; }

        public DateTime DateOfValidity { get; set; }
        public int LastTransferManagerView { get; set; }

        /// <summary>
        /// Setters like this one assign first and then raise PropertyChanged without comparing the
        /// old and new values, so assigning the same value still notifies.
        /// </summary>
        public ObservableCollection<AccountSettingsObj> UserAccounts
        {
            set { _userAccounts = value; OnPropertyChanged("UserAccounts"); }
            get { return _userAccounts; }
        }

        public TransferSettingsObj LastTransferSettings
        {
            set { _lastTransferSettings = value; OnPropertyChanged("LastTransferSettings"); }
            get { return _lastTransferSettings; }
        }

        public GlobalUserSettings GlobalUserSettings
        {
            set { _globalUserSettings = value; OnPropertyChanged("GlobalUserSettings"); }
            get { return _globalUserSettings; }
        }

        public SerializableDictionary<string, LangValuePair> AvailableGuiLanguages
        {
            set { _availableGuiLanguages = value; OnPropertyChanged("AvailableGuiLanguages"); }
            get { return _availableGuiLanguages; }
        }

        /// <summary>
        /// [XmlIgnore] keeps this out of stored XML, so the active account exists only at runtime
        /// and starts as an empty AccountSettingsObj.
        /// </summary>
        [XmlIgnore]
        public AccountSettingsObj ActiveUserAccount
        {
            set { _activeUserAccount = value; OnPropertyChanged("ActiveUserAccount"); }
            get { return _activeUserAccount; }
        }

        [XmlIgnore]
        public ObservableCollection<AccountListObj> AvailableOutlookAccounts
        {
            set { _availableOutlookAccounts = value; OnPropertyChanged("AvailableOutlookAccounts"); }
            get { return _availableOutlookAccounts; }
        }

        [XmlIgnore]
        public bool CircularProgressBarIsVisible
        {
            set { _circularProgressBarIsVisible = value; OnPropertyChanged("CircularProgressBarIsVisible"); }
            get { return _circularProgressBarIsVisible; }
        }

        public bool EmbedLinkedImages { get; set; }

        public int SwapAttachmentsDelay
        {
            set { _swapAttachmentsDelay = value; }
            // Zero or negative values count as unset and read as 2000; for example, a stored 0
            // returns 2000 while 500 returns 500.
            get { return _swapAttachmentsDelay > 0 ? _swapAttachmentsDelay : 2000; }
        }

        public bool SuppressSentSizeWarning { get; set; }

        public bool UseDefaultAccountOnly
        {
            set { _useDefaultAccountOnly = value; OnPropertyChanged("UseDefaultAccountOnly"); }
            get { return _useDefaultAccountOnly; }
        }

        public DateTime DateOfLastOutlookShutdown { get; set; }

        public int MaximumSearchDaysSinceShutdown
        {
            // Only null falls back to 30, so an explicit 0 is kept, unlike SwapAttachmentsDelay.
            get => _maximumSearchDaysSinceShutdown ?? 30;
            set => _maximumSearchDaysSinceShutdown = value;
        }

        public int MaximumItemsToSearch
        {
            get => _maximumItemsToSearch ?? 500;
            set => _maximumItemsToSearch = value;
        }

        public bool UseDefaultEmailAccountOnly { get; set; }

        public int SearchDelayTimerSecondsDelegateMailbox
        {
            // Falls back to 900 when unset, while the new-notification delay below falls back to
            // 10.
            get => _searchDelayTimerSecondsDelegateMailbox ?? 900;
            set => _searchDelayTimerSecondsDelegateMailbox = value;
        }

        public int SearchDelayTimerSecondsNewNotifications
        {
            get => _searchDelayTimerSecondsNewNotifications ?? 10;
            set => _searchDelayTimerSecondsNewNotifications = value;
        }

        public bool SuppressAutomaticDownloadManagerActivation { get; set; }

        public bool HideCompletedDownloads
        {
            set { _hideCompletedDownloads = value; OnPropertyChanged("HideCompletedDownloads"); }
            get => _hideCompletedDownloads;
        }

        /// <summary>
        /// Raises PropertyChanged so the value can be bound, and reads 60 when it was never set.
        /// </summary>
        public int HideCompletedDownloadsDelaySeconds
        {
            set { _hideCompletedDownloadsDelaySeconds = value; OnPropertyChanged("HideCompletedDownloadsDelaySeconds"); }
            get => _hideCompletedDownloadsDelaySeconds ?? 60;
        }

        public int MaximumZipItemsToList
        {
            get => _maximumZipItemsToList ?? 100;
            set => _maximumZipItemsToList = value;
        }

        public bool UseCustomUriScheme { get; set; }
        public string UriSchemeCustomUrl { get; set; }
        public bool SuppressUserCredentialsDialog { get; set; }

        /// <summary>
        /// Declared int?, but the getter replaces null with 25, so reads never return null and
        /// assigning null restores the default.
        /// </summary>
        public int? DefaultTransferManagerListSize
        {
            get => _defaultTransferManagerListSize ?? 25;
            set => _defaultTransferManagerListSize = value;
        }

        public string MailDecryptionCategoryName
        {
            // A null name and an empty name both read as the default, so the category name can
            // never be blank.
            get => string.IsNullOrEmpty(_mailDecryptionCategoryName) ? "DECRYPTED" : _mailDecryptionCategoryName;
            set => _mailDecryptionCategoryName = value;
        }

        public int? MailDecryptionCategoryColor
        {
            get => _mailDecryptionCategoryColor ?? 2;
            set => _mailDecryptionCategoryColor = value;
        }

        public string MailDecryptionCategorySubjectPrefix
        {
            // Only null reads as the default here, so an empty string stored on purpose gives no
            // prefix, unlike the category name above.
            get => _mailDecryptionCategorySubjectPrefix ?? "DECRYPTED ";
            set => _mailDecryptionCategorySubjectPrefix = value;
        }

        public string MailDecryptionCategorySubjectSuffix { get; set; }

        public string SentItemSubjectPrefix
        {
            // When unset, the prefix is rebuilt from the current localization on every read rather
            // than cached, so it follows a language change; the trailing space separates it from
            // the subject.
            get => _sentItemSubjectPrefix ?? (LanguageDictionary.Current.Translate<string>("SentWithCryptshareLabel", "Text") + " ");
            set => _sentItemSubjectPrefix = value;
        }

        public string SentItemSubjectSuffix { get; set; }
        /// <summary>
        /// These initializers supply the value whenever the object is created with new and the
        /// property is not assigned afterwards, for example when stored data lacks the entry.
        /// </summary>
        public bool OpenRevokeMailDraft { get; set; } = true;
        public bool MarkSentItemForDeletion { get; set; } = false;
        public bool UseSimplifiedRibbonButtons { get; set; } = true;
        public bool ForcePopOutOnReply { get; set; } = true;
        public bool ActivateVisibilityWorkaround { get; set; } = false;
        public bool TrustLocalDirectories { get; set; } = false;
        public bool TrustDownloadedFiles { get; set; } = false;
        public bool DoNotAttachConfidentialMessageToSentItem { get; set; }
        public bool DoNotActivateCryptshareWhenInteractingWithSensitiveInformation { get; set; }

        public bool ActivateRequestResponseFeature { get; set; } = true;
        public bool HideSettingsButton { get; set; }
        public bool HideContactSupportButton { get; set; }
        public bool HideActivateQuickButton { get; set; }
        public bool HideMakeAWishButton { get; set; }
        public bool HideSendWithCryptshareButton { get; set; }

        public string UILanguage
        {
            get
            {
                // The first read asks LanguageController for a supported language and caches the
                // result in the field.
                if (_uiLanguage == null)
                    _uiLanguage = LanguageController.GetSupportedUILanguage();
                return _uiLanguage;
            }
            set
            {
                // An unsupported value is never stored. It is replaced by LanguageController's
                // supported language and a warning is logged.
                if (LanguageController.IsSupportedUILanguage(value))
                {
                    Logger.Info("Setting UI language to '" + value + "'.");
                    _uiLanguage = value;
                }
                else
                {
                    var fallback = LanguageController.GetSupportedUILanguage();
                    Logger.Warn("Invalid UI language '" + value + "' specified, falling back to '" + fallback + "'.");
                    _uiLanguage = fallback;
                }
            }
        }

        /// <summary>
        /// Evaluated once when the instance is built, and it holds unless a later assignment or
        /// stored value replaces it.
        /// </summary>
        public string ClientStoreLocation { get; set; } = ControllerSystemIOStatic.GetAppDataFolder();

        /// <summary>
        /// Being static, the logger is initialised before any instance exists, and the UILanguage
        /// setter logs through it.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
