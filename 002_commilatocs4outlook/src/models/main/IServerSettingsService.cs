/*
 * Contract for the server settings: a nested options dictionary, a bind object, visibility flags
 * for each settings group, logging level and filter, and a busy flag for syncing.
 */
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.models.main
{
    public interface IServerSettingsService
    {
        /// <summary>
        /// Two levels of string keys lead to a ServerOptionValue.
        /// </summary>
        SerializableDictionary<string, SerializableDictionary<string, ServerOptionValue>> SettingsList { get; set; }
        SettingsBindObj SettingsBindObj { get; set; }
        bool TransferSettingsVisibilityGrp { get; set; }
        bool AttachmentsSettingsVisibilityGrp { get; set; }
        bool LanguageSettingsVisibilityGrp { get; set; }
        bool TermsSettingsVisibilityGrp { get; set; }
        bool VerificationSettingsVisibilityGrp { get; set; }
        bool PasswordSettingsVisibilityGrp { get; set; }
        bool LogSettingsVisibilityGrp { get; set; }
        int GlobLogLevel { get; set; }
        string LogFilter { get; set; }
        bool SettingsSyncIsBusy { get; set; }
        /// <summary>
        /// Takes a user SMTP string and a property name and returns the value typed as T.
        /// </summary>
        T GetDictValue<T>(string userSmtp, string propName);
    }
}
