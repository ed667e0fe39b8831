using System;
using System.Globalization;
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.models.main
{
    /// <summary>
    /// Server-controlled settings per account (SettingsList, keyed by SMTP address, then by
    /// setting name), the settings view's binding object and its group visibilities.
    /// </summary>
    public class DynamicDataModelSettings : ModelBase, IServerSettingsService
    {
        public static DynamicDataModelSettings Instance { get; } = new DynamicDataModelSettings();

        private SettingsBindObj _settingsBindObj = new SettingsBindObj();
        private bool _transferSettingsVisibilityGrp = true;
        private bool _attachmentsSettingsVisibilityGrp = true;
        private bool _languageSettingsVisibilityGrp = true;
        private bool _termsSettingsVisibilityGrp = true;
        private bool _verificationSettingsVisibilityGrp = true;
        private bool _passwordSettingsVisibilityGrp = true;
        private bool _logSettingsVisibilityGrp = true;
        private bool _settingsSyncIsBusy;

        public SerializableDictionary<string, SerializableDictionary<string, ServerOptionValue>> SettingsList { get; set; }
            = new SerializableDictionary<string, SerializableDictionary<string, ServerOptionValue>>();

        public SettingsBindObj SettingsBindObj
        {
            get => _settingsBindObj;
            set { _settingsBindObj = value; OnPropertyChanged(); }
        }

        public bool TransferSettingsVisibilityGrp
        {
            get => _transferSettingsVisibilityGrp;
            set { _transferSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool AttachmentsSettingsVisibilityGrp
        {
            get => _attachmentsSettingsVisibilityGrp;
            set { _attachmentsSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool LanguageSettingsVisibilityGrp
        {
            get => _languageSettingsVisibilityGrp;
            set { _languageSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool TermsSettingsVisibilityGrp
        {
            get => _termsSettingsVisibilityGrp;
            set { _termsSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool VerificationSettingsVisibilityGrp
        {
            get => _verificationSettingsVisibilityGrp;
            set { _verificationSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool PasswordSettingsVisibilityGrp
        {
            get => _passwordSettingsVisibilityGrp;
            set { _passwordSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public bool LogSettingsVisibilityGrp
        {
            get => _logSettingsVisibilityGrp;
            set { _logSettingsVisibilityGrp = value; OnPropertyChanged(); }
        }

        public int GlobLogLevel { get; set; }

        public string LogFilter { get; set; }

        public bool SettingsSyncIsBusy
        {
            get => _settingsSyncIsBusy;
            set { _settingsSyncIsBusy = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The value of a setting of an account, converted to T; an account without settings yet
        /// gets the default.
        /// </summary>
        public T GetDictValue<T>(string userSmtp, string propName)
        {
            ServerOptionValue option = userSmtp != null && SettingsList.ContainsKey(userSmtp)
                ? SettingsList[userSmtp][propName]
                : ConstantsModel.SERVER_SETTINGS_DEFAULT_VALUES[propName];
            return (T)Convert.ChangeType(option.Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
