/*
 * Bindable settings model in which most options form a group of properties: a value, an on/off
 * switch, and visibility and enabled flags for the UI. Every setter stores its field and raises a
 * change for its own name through OnPropertyChanged. For numeric options, a FinalValue field
 * remembers the last number assigned. Turning the switch off writes a sentinel into the live
 * value, and turning it back on restores the remembered number. LogLevel and LogLevelBool instead
 * keep each other in step, reducing the level to 0 or 1.
 */
using com.milato.cs4outlook.custom;
using System.Xml.Serialization;

namespace com.milato.cs4outlook.models
{
    public class SettingsBindObj : ModelBase
    {
        #region Private variables

        /// <summary>
        /// Automatic verification timespan in ms
        /// </summary>
        private int _automaticVerificationTimespanFinalValue;
        /// <summary>
        /// Live value returned by AutomaticVerificationTimespan; it equals the FinalValue field
        /// while the switch is on and is 0 while it is off.
        /// </summary>
        private int _automaticVerificationTimespan;
        /// <summary>
        /// Switch state; it changes only through AutomaticVerificationTimespanBool, never by
        /// assigning the number.
        /// </summary>
        private bool _automaticVerificationTimespanBool;
        /// <summary>
        /// The IsVisible and IsEnabled fields here and in every group below are plain UI flags;
        /// their setters never touch the stored value.
        /// </summary>
        private bool _automaticVerificationTimespanIsVisible;
        private bool _automaticVerificationTimespanIsEnabled;

        /// <summary>
        /// Grace period for upload history in days
        /// </summary>
        private int _uploadHistoryGracePeriodFinalValue;
        /// <summary>
        /// Live value; it drops to 0 when the switch is off, like the verification timespan, while
        /// the remembered days stay in the FinalValue field.
        /// </summary>
        private int _uploadHistoryGracePeriod;
        private bool _uploadHistoryGracePeriodBool;
        private bool _uploadHistoryGracePeriodIsVisible;
        private bool _uploadHistoryGracePeriodIsEnabled;

        /// <summary>
        /// Keep attachments for incoming files if they are smaller than value in KiB
        /// </summary>
        private int _keepIncomingAttachmentSizeMaxFinalValue;
        /// <summary>
        /// Live value; it becomes -1 rather than 0 when its switch is off, as do the other size
        /// fields below.
        /// </summary>
        private int _keepIncomingAttachmentSizeMax;
        private bool _keepIncomingAttachmentSizeMaxBool;
        private bool _keepIncomingAttachmentSizeMaxIsVisible;
        private bool _keepIncomingAttachmentSizeMaxIsEnabled;

        /// <summary>
        /// Keep attachments for outgoing files if they are smaller than value in KiB
        /// </summary>
        private int _keepOutgoingAttachmentSizeMaxFinalValue;
        /// <summary>
        /// Paired with _keepOutgoingAttachmentSizeMaxFinalValue in the same way as the incoming
        /// maximum; switching off gives -1.
        /// </summary>
        private int _keepOutgoingAttachmentSizeMax;
        private bool _keepOutgoingAttachmentSizeMaxBool;
        private bool _keepOutgoingAttachmentSizeMaxIsVisible;
        private bool _keepOutgoingAttachmentSizeMaxIsEnabled;

        /// <summary>
        /// Prompt to keep incoming files if they are smaller than value in KiB
        /// </summary>
        private int _keepIncomingAttachmentSizePromptFinalValue;
        /// <summary>
        /// Live prompt threshold; it is -1 when off like the maximum sizes, but it is stored apart
        /// from them, so toggling a prompt leaves the maximum unchanged.
        /// </summary>
        private int _keepIncomingAttachmentSizePrompt;
        private bool _keepIncomingAttachmentSizePromptBool;
        private bool _keepIncomingAttachmentSizePromptIsVisible;
        private bool _keepIncomingAttachmentSizePromptIsEnabled;

        /// <summary>
        /// Prompt to keep outgoing files if they are smaller than value in KiB
        /// </summary>
        private int _keepOutgoingAttachmentSizePromptFinalValue;
        /// <summary>
        /// Outgoing counterpart of the incoming prompt, with its own remembered value and the same
        /// -1 when off.
        /// </summary>
        private int _keepOutgoingAttachmentSizePrompt;
        private bool _keepOutgoingAttachmentSizePromptBool;
        private bool _keepOutgoingAttachmentSizePromptIsVisible;
        private bool _keepOutgoingAttachmentSizePromptIsEnabled;

        /// <summary>
        /// Preset for the language that is used for the emails sent to other Cryptshare users with their corresponding Cryptshare-Upload-Information URL.
        /// This language will also be used by the Cryptshare infrastructure when notifying the recipients about the upload.
        /// </summary>
        private string _recipientLanguagePreset;
        /// <summary>
        /// Only visibility and enabled flags accompany this preset; there is no switch or
        /// remembered value.
        /// </summary>
        private bool _recipientLanguagePresetIsVisible;
        private bool _recipientLanguagePresetIsEnabled;

        /// <summary>
        /// Preset for the language that is used for the emails linking to the landing page of Cryptshare Webclient.
        /// Where the landing page shows additional information about the product and how to use it.
        /// </summary>
        private string _uiLanguagePreset;
        private bool _uiLanguagePresetIsVisible;
        private bool _uiLanguagePresetIsEnabled;

        /// <summary>
        /// Sets minimal attachments size in KiB to trigger Cryptshare upload on send.
        /// Set -1 to disable.
        /// </summary>
        private int _forceCryptshareAttachmentSizeMinFinalValue;
        /// <summary>
        /// Live value; switching off writes -1, the same value the doc comment above gives for
        /// disabling the check.
        /// </summary>
        private int _forceCryptshareAttachmentSizeMin;
        private bool _forceCryptshareAttachmentSizeMinBool;
        private bool _forceCryptshareAttachmentSizeMinIsVisible;
        private bool _forceCryptshareAttachmentSizeMinIsEnabled;

        /// <summary>
        /// Enable storing passwords entered in the transfer dialog.
        /// When enabled, passwords entered in transfer UI are automatically stored in Windows Credential Manager.
        /// </summary>
        private bool _storePasswords;
        /// <summary>
        /// Plain on/off setting with no number behind it, so there is neither a remembered value
        /// nor a sentinel.
        /// </summary>
        private bool _storePasswordsIsVisible;
        private bool _storePasswordsIsEnabled;


        /// <summary>
        /// Regulates, if the "Terms of Use" are shown again to the user, or if the user has already
        /// denied to be shown again.
        /// </summary>
        private bool _showTermsOfUse;
        private bool _showTermsOfUseIsVisible;
        private bool _showTermsOfUseIsEnabled;

        /// <summary>
        /// Regulates, if the "Paperclip Hint" are shown again to the user, or if the user has already
        /// denied to be shown again.
        /// </summary>
        private bool _showPaperclipHint;
        private bool _showPaperclipHintIsVisible;
        private bool _showPaperclipHintIsEnabled;

        /// <summary>
        /// Regulates, if the settigns from the property files (Cryptshare.properties) can be used.
        /// </summary>
        private bool _allowSettingsFromPropertyFiles;
        private bool _allowSettingsFromPropertyFilesIsVisible;
        private bool _allowSettingsFromPropertyFilesIsEnabled;

        /// <summary>
        /// Regulates, the log level if FALSE --> log level "Info" if TRUE --> log level "Debug"
        /// </summary>
        private int _logLevel;
        /// <summary>
        /// Kept in step with _logLevel: after either setter runs, this is true exactly when
        /// _logLevel is 1.
        /// </summary>
        private bool _logLevelBool;
        private bool _logLevelIsVisible;
        private bool _logLevelIsEnabled;
        #endregion

        #region Public getter/setter
        /// <summary>
        /// Assigning the number updates both the live value and the remembered FinalValue, so a
        /// later switch-on restores it; the switch itself is left as it is.
        /// </summary>
        public int AutomaticVerificationTimespan
        {
            get { return _automaticVerificationTimespan; }
            set
            {
                _automaticVerificationTimespan = value;
                _automaticVerificationTimespanFinalValue = value;
                OnPropertyChanged("AutomaticVerificationTimespan");
            }
        }

        /// <summary>
        /// Example: AutomaticVerificationTimespan = 30000 stores 30000 in both fields. Setting this
        /// to false makes the getter return 0 while FinalValue keeps 30000, and setting it to true
        /// returns 30000 again.
        /// </summary>
        public bool AutomaticVerificationTimespanBool
        {
            get { return _automaticVerificationTimespanBool; }
            set
            {
                _automaticVerificationTimespanBool = value;

                // If no number was ever assigned, switching on restores 0, the field's default.
                if (_automaticVerificationTimespanBool)
                    _automaticVerificationTimespan = _automaticVerificationTimespanFinalValue;
                else
                    _automaticVerificationTimespan = 0;

                OnPropertyChanged("AutomaticVerificationTimespanBool");
            }
        }

        public bool AutomaticVerificationTimespanIsVisible
        {
            get { return _automaticVerificationTimespanIsVisible; }
            set
            {
                _automaticVerificationTimespanIsVisible = value;
                OnPropertyChanged("AutomaticVerificationTimespanIsVisible");
            }
        }

        public bool AutomaticVerificationTimespanIsEnabled
        {
            get { return _automaticVerificationTimespanIsEnabled; }
            set
            {
                _automaticVerificationTimespanIsEnabled = value;
                OnPropertyChanged("AutomaticVerificationTimespanIsEnabled");
            }
        }

        /// <summary>
        /// Assigning days updates the live and remembered values together and leaves
        /// UploadHistoryGracePeriodBool as it was.
        /// </summary>
        public int UploadHistoryGracePeriod
        {
            get { return _uploadHistoryGracePeriod; }
            set
            {
                // When loading values, assign the number before the switch. Assigning it after
                // switching off replaces the 0 with the number while UploadHistoryGracePeriodBool
                // still reads false.
                _uploadHistoryGracePeriod = value;
                _uploadHistoryGracePeriodFinalValue = value;
                OnPropertyChanged("UploadHistoryGracePeriod");
            }
        }

        public bool UploadHistoryGracePeriodBool
        {
            get { return _uploadHistoryGracePeriodBool; }
            set
            {
                _uploadHistoryGracePeriodBool = value;

                // Example: UploadHistoryGracePeriod = 14 stores 14 days in both fields; false then
                // reads 0, and true reads 14 again.
                if (_uploadHistoryGracePeriodBool)
                    _uploadHistoryGracePeriod = _uploadHistoryGracePeriodFinalValue;
                else
                    _uploadHistoryGracePeriod = 0;

                OnPropertyChanged("UploadHistoryGracePeriodBool");
            }
        }

        public bool UploadHistoryGracePeriodIsVisible
        {
            get { return _uploadHistoryGracePeriodIsVisible; }
            set
            {
                _uploadHistoryGracePeriodIsVisible = value;
                OnPropertyChanged("UploadHistoryGracePeriodIsVisible");
            }
        }

        public bool UploadHistoryGracePeriodIsEnabled
        {
            get { return _uploadHistoryGracePeriodIsEnabled; }
            set
            {
                _uploadHistoryGracePeriodIsEnabled = value;
                OnPropertyChanged("UploadHistoryGracePeriodIsEnabled");
            }
        }

        public int KeepIncomingAttachmentSizeMax
        {
            get { return _keepIncomingAttachmentSizeMax; }
            set
            {
                // Example: KeepIncomingAttachmentSizeMax = 512 stores 512 twice; switching off
                // reads -1 and switching on reads 512. Assigning 256 while off makes the live
                // value 256 though the switch still reads false.
                _keepIncomingAttachmentSizeMax = value;
                _keepIncomingAttachmentSizeMaxFinalValue = value;
                OnPropertyChanged("KeepIncomingAttachmentSizeMax");
            }
        }

        public bool KeepIncomingAttachmentSizeMaxBool
        {
            get { return _keepIncomingAttachmentSizeMaxBool; }
            set
            {
                _keepIncomingAttachmentSizeMaxBool = value;

                if (_keepIncomingAttachmentSizeMaxBool)
                    _keepIncomingAttachmentSizeMax = _keepIncomingAttachmentSizeMaxFinalValue;
                else
                    _keepIncomingAttachmentSizeMax = -1;

                OnPropertyChanged("KeepIncomingAttachmentSizeMaxBool");
            }
        }

        public bool KeepIncomingAttachmentSizeMaxIsVisible
        {
            get { return _keepIncomingAttachmentSizeMaxIsVisible; }
            set
            {
                _keepIncomingAttachmentSizeMaxIsVisible = value;
                OnPropertyChanged("KeepIncomingAttachmentSizeMaxIsVisible");
            }
        }

        public bool KeepIncomingAttachmentSizeMaxIsEnabled
        {
            get { return _keepIncomingAttachmentSizeMaxIsEnabled; }
            set
            {
                _keepIncomingAttachmentSizeMaxIsEnabled = value;
                OnPropertyChanged("KeepIncomingAttachmentSizeMaxIsEnabled");
            }
        }

        /// <summary>
        /// Assigns both the live and the remembered outgoing maximum; the switch is not touched.
        /// </summary>
        public int KeepOutgoingAttachmentSizeMax
        {
            get { return _keepOutgoingAttachmentSizeMax; }
            set
            {
                _keepOutgoingAttachmentSizeMax = value;
                _keepOutgoingAttachmentSizeMaxFinalValue = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizeMax");
            }
        }

        public bool KeepOutgoingAttachmentSizeMaxBool
        {
            get { return _keepOutgoingAttachmentSizeMaxBool; }
            set
            {
                _keepOutgoingAttachmentSizeMaxBool = value;

                // Same toggle rule as the incoming maximum: true restores
                // _keepOutgoingAttachmentSizeMaxFinalValue, false writes -1.
                if (_keepOutgoingAttachmentSizeMaxBool)
                    _keepOutgoingAttachmentSizeMax = _keepOutgoingAttachmentSizeMaxFinalValue;
                else
                    _keepOutgoingAttachmentSizeMax = -1;

                OnPropertyChanged("KeepOutgoingAttachmentSizeMaxBool");
            }
        }

        public bool KeepOutgoingAttachmentSizeMaxIsVisible
        {
            get { return _keepOutgoingAttachmentSizeMaxIsVisible; }
            set
            {
                _keepOutgoingAttachmentSizeMaxIsVisible = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizeMaxIsVisible");
            }
        }

        public bool KeepOutgoingAttachmentSizeMaxIsEnabled
        {
            get { return _keepOutgoingAttachmentSizeMaxIsEnabled; }
            set
            {
                _keepOutgoingAttachmentSizeMaxIsEnabled = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizeMaxIsEnabled");
            }
        }

        /// <summary>
        /// Assigns both fields of the incoming prompt threshold; it never reads or changes the
        /// switch.
        /// </summary>
        public int KeepIncomingAttachmentSizePrompt
        {
            get { return _keepIncomingAttachmentSizePrompt; }
            set
            {
                _keepIncomingAttachmentSizePrompt = value;
                _keepIncomingAttachmentSizePromptFinalValue = value;
                OnPropertyChanged("KeepIncomingAttachmentSizePrompt");
            }
        }

        public bool KeepIncomingAttachmentSizePromptBool
        {
            get { return _keepIncomingAttachmentSizePromptBool; }
            set
            {
                _keepIncomingAttachmentSizePromptBool = value;

                // Example: KeepIncomingAttachmentSizePrompt = 100, then false reads -1 and true
                // reads 100 again, with KeepIncomingAttachmentSizeMax untouched throughout.
                if (_keepIncomingAttachmentSizePromptBool)
                    _keepIncomingAttachmentSizePrompt = _keepIncomingAttachmentSizePromptFinalValue;
                else
                    _keepIncomingAttachmentSizePrompt = -1;

                OnPropertyChanged("KeepIncomingAttachmentSizePromptBool");
            }
        }

        public bool KeepIncomingAttachmentSizePromptIsVisible
        {
            get { return _keepIncomingAttachmentSizePromptIsVisible; }
            set
            {
                _keepIncomingAttachmentSizePromptIsVisible = value;
                OnPropertyChanged("KeepIncomingAttachmentSizePromptIsVisible");
            }
        }

        public bool KeepIncomingAttachmentSizePromptIsEnabled
        {
            get { return _keepIncomingAttachmentSizePromptIsEnabled; }
            set
            {
                _keepIncomingAttachmentSizePromptIsEnabled = value;
                OnPropertyChanged("KeepIncomingAttachmentSizePromptIsEnabled");
            }
        }

        /// <summary>
        /// Outgoing prompt threshold; it gets the same dual write as the other numbers, so a value
        /// assigned while its switch is off becomes live at once.
        /// </summary>
        public int KeepOutgoingAttachmentSizePrompt
        {
            get { return _keepOutgoingAttachmentSizePrompt; }
            set
            {
                _keepOutgoingAttachmentSizePrompt = value;
                _keepOutgoingAttachmentSizePromptFinalValue = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizePrompt");
            }
        }

        public bool KeepOutgoingAttachmentSizePromptBool
        {
            get { return _keepOutgoingAttachmentSizePromptBool; }
            set
            {
                _keepOutgoingAttachmentSizePromptBool = value;

                if (_keepOutgoingAttachmentSizePromptBool)
                    _keepOutgoingAttachmentSizePrompt = _keepOutgoingAttachmentSizePromptFinalValue;
                else
                    _keepOutgoingAttachmentSizePrompt = -1;

                OnPropertyChanged("KeepOutgoingAttachmentSizePromptBool");
            }
        }

        public bool KeepOutgoingAttachmentSizePromptIsVisible
        {
            get { return _keepOutgoingAttachmentSizePromptIsVisible; }
            set
            {
                _keepOutgoingAttachmentSizePromptIsVisible = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizePromptIsVisible");
            }
        }

        public bool KeepOutgoingAttachmentSizePromptIsEnabled
        {
            get { return _keepOutgoingAttachmentSizePromptIsEnabled; }
            set
            {
                _keepOutgoingAttachmentSizePromptIsEnabled = value;
                OnPropertyChanged("KeepOutgoingAttachmentSizePromptIsEnabled");
            }
        }

        /// <summary>
        /// No validation and no switch; null or any other string is stored and announced as given.
        /// </summary>
        public string RecipientLanguagePreset
        {
            get { return _recipientLanguagePreset; }
            set
            {
                _recipientLanguagePreset = value;
                OnPropertyChanged("RecipientLanguagePreset");
            }
        }

        public bool RecipientLanguagePresetIsVisible
        {
            get { return _recipientLanguagePresetIsVisible; }
            set
            {
                _recipientLanguagePresetIsVisible = value;
                OnPropertyChanged("RecipientLanguagePresetIsVisible");
            }
        }

        public bool RecipientLanguagePresetIsEnabled
        {
            get { return _recipientLanguagePresetIsEnabled; }
            set
            {
                _recipientLanguagePresetIsEnabled = value;
                OnPropertyChanged("RecipientLanguagePresetIsEnabled");
            }
        }

        /// <summary>
        /// Like RecipientLanguagePreset, the value is stored and announced as given, and nothing
        /// restores an earlier value.
        /// </summary>
        public string UiLanguagePreset
        {
            get { return _uiLanguagePreset; }
            set
            {
                _uiLanguagePreset = value;
                OnPropertyChanged("UiLanguagePreset");
            }
        }

        public bool UiLanguagePresetIsVisible
        {
            get { return _uiLanguagePresetIsVisible; }
            set
            {
                _uiLanguagePresetIsVisible = value;
                OnPropertyChanged("UiLanguagePresetIsVisible");
            }
        }

        public bool UiLanguagePresetIsEnabled
        {
            get { return _uiLanguagePresetIsEnabled; }
            set
            {
                _uiLanguagePresetIsEnabled = value;
                OnPropertyChanged("UiLanguagePresetIsEnabled");
            }
        }

        public int ForceCryptshareAttachmentSizeMin
        {
            get { return _forceCryptshareAttachmentSizeMin; }
            set
            {
                // Assigning -1 here also stores -1 as the remembered value, so switching on
                // afterwards restores -1 rather than an earlier threshold.
                _forceCryptshareAttachmentSizeMin = value;
                _forceCryptshareAttachmentSizeMinFinalValue = value;
                OnPropertyChanged("ForceCryptshareAttachmentSizeMin");
            }
        }

        public bool ForceCryptshareAttachmentSizeMinBool
        {
            get { return _forceCryptshareAttachmentSizeMinBool; }
            set
            {
                _forceCryptshareAttachmentSizeMinBool = value;

                // Switching off writes -1 into the live value only; the number kept in
                // _forceCryptshareAttachmentSizeMinFinalValue survives for the next switch-on.
                if (_forceCryptshareAttachmentSizeMinBool)
                    _forceCryptshareAttachmentSizeMin = _forceCryptshareAttachmentSizeMinFinalValue;
                else
                    _forceCryptshareAttachmentSizeMin = -1;

                OnPropertyChanged("ForceCryptshareAttachmentSizeMinBool");
            }
        }

        public bool ForceCryptshareAttachmentSizeMinIsVisible
        {
            get { return _forceCryptshareAttachmentSizeMinIsVisible; }
            set
            {
                _forceCryptshareAttachmentSizeMinIsVisible = value;
                OnPropertyChanged("ForceCryptshareAttachmentSizeMinIsVisible");
            }
        }

        public bool ForceCryptshareAttachmentSizeMinIsEnabled
        {
            get { return _forceCryptshareAttachmentSizeMinIsEnabled; }
            set
            {
                _forceCryptshareAttachmentSizeMinIsEnabled = value;
                OnPropertyChanged("ForceCryptshareAttachmentSizeMinIsEnabled");
            }
        }

        /// <summary>
        /// Only the flag is stored here; any use of the Windows Credential Manager happens outside
        /// this class.
        /// </summary>
        public bool StorePasswords
        {
            get { return _storePasswords; }
            set
            {
                _storePasswords = value;
                OnPropertyChanged("StorePasswords");
            }
        }

        public bool StorePasswordsIsVisible
        {
            get { return _storePasswordsIsVisible; }
            set
            {
                _storePasswordsIsVisible = value;
                OnPropertyChanged("StorePasswordsIsVisible");
            }
        }

        public bool StorePasswordsIsEnabled
        {
            get { return _storePasswordsIsEnabled; }
            set
            {
                _storePasswordsIsEnabled = value;
                OnPropertyChanged("StorePasswordsIsEnabled");
            }
        }
        
        /// <summary>
        /// The three flags from here to AllowSettingsFromPropertyFiles have no sentinel logic: each
        /// setter stores and announces exactly the given value.
        /// </summary>
        public bool ShowTermsOfUse
        {
            get { return _showTermsOfUse; }
            set
            {
                _showTermsOfUse = value;
                OnPropertyChanged("ShowTermsOfUse");
            }
        }

        public bool ShowTermsOfUseIsVisible
        {
            get { return _showTermsOfUseIsVisible; }
            set
            {
                _showTermsOfUseIsVisible = value;
                OnPropertyChanged("ShowTermsOfUseIsVisible");
            }
        }

        public bool ShowTermsOfUseIsEnabled
        {
            get { return _showTermsOfUseIsEnabled; }
            set
            {
                _showTermsOfUseIsEnabled = value;
                OnPropertyChanged("ShowTermsOfUseIsEnabled");
            }
        }

        /// <summary>
        /// Same plain pattern as ShowTermsOfUse: store the value, then announce this one name.
        /// </summary>
        public bool ShowPaperclipHint
        {
            get { return _showPaperclipHint; }
            set
            {
                _showPaperclipHint = value;
                OnPropertyChanged("ShowPaperclipHint");
            }
        }

        public bool ShowPaperclipHintIsVisible
        {
            get { return _showPaperclipHintIsVisible; }
            set
            {
                _showPaperclipHintIsVisible = value;
                OnPropertyChanged("ShowPaperclipHintIsVisible");
            }
        }

        public bool ShowPaperclipHintIsEnabled
        {
            get { return _showPaperclipHintIsEnabled; }
            set
            {
                _showPaperclipHintIsEnabled = value;
                OnPropertyChanged("ShowPaperclipHintIsEnabled");
            }
        }

        /// <summary>
        /// Stores the flag only; this class does not consult it when other values are set.
        /// </summary>
        public bool AllowSettingsFromPropertyFiles
        {
            get { return _allowSettingsFromPropertyFiles; }
            set
            {
                _allowSettingsFromPropertyFiles = value;
                OnPropertyChanged("AllowSettingsFromPropertyFiles");
            }
        }

        public bool AllowSettingsFromPropertyFilesIsVisible
        {
            get { return _allowSettingsFromPropertyFilesIsVisible; }
            set
            {
                _allowSettingsFromPropertyFilesIsVisible = value;
                OnPropertyChanged("AllowSettingsFromPropertyFilesIsVisible");
            }
        }

        public bool AllowSettingsFromPropertyFilesIsEnabled
        {
            get { return _allowSettingsFromPropertyFilesIsEnabled; }
            set
            {
                _allowSettingsFromPropertyFilesIsEnabled = value;
                OnPropertyChanged("AllowSettingsFromPropertyFilesIsEnabled");
            }
        }
        public int LogLevel
        {
            get { return _logLevel; }
            set
            {
                _logLevel = value;
                // Any positive value ends as 1 and zero or below as 0, because assigning
                // LogLevelBool rewrites _logLevel. Example: LogLevel = 5 reads back 1; LogLevel =
                // -3 reads back 0.
                if (_logLevel > 0)
                    LogLevelBool = true;
                else
                    LogLevelBool = false;
                // By this point LogLevelBool's change has already been announced from inside its
                // own setter.
                OnPropertyChanged("LogLevel");
            }
        }
        /// <summary>
        /// Setting this true forces LogLevel to exactly 1, so a higher level assigned earlier is
        /// lost.
        /// </summary>
        public bool LogLevelBool
        {
            get { return _logLevelBool; }
            set
            {
                _logLevelBool = value;
                // Writes the field rather than the LogLevel property, whose setter assigns
                // LogLevelBool and would call back into this setter endlessly.
                if (_logLevelBool)
                    _logLevel = 1;
                else
                    _logLevel = 0;
                OnPropertyChanged("LogLevelBool");
            }
        }
        /// <summary>
        /// UI flag only; changing it touches neither _logLevel nor _logLevelBool.
        /// </summary>
        public bool LogLevelIsVisible
        {
            get { return _logLevelIsVisible; }
            set
            {
                _logLevelIsVisible = value;
                OnPropertyChanged("LogLevelIsVisible");
            }
        }
        public bool LogLevelIsEnabled
        {
            get { return _logLevelIsEnabled; }
            set
            {
                _logLevelIsEnabled = value;
                OnPropertyChanged("LogLevelIsEnabled");
            }
        }
        #endregion
        /// <summary>
        /// MemberwiseClone copies every field by value. This class's own fields are ints, bools and
        /// strings, so setting values on the copy leaves the original's fields as they were.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
