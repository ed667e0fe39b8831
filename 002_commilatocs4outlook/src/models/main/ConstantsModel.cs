using System.Collections.Generic;
using com.milato.cs4outlook.models.main.dataobjects;
using Cryptshare.API;

namespace com.milato.cs4outlook.models.main
{
    /// <summary>
    /// Fixed values: defaults of the server-controlled settings, names of the confidential
    /// message file, classification colours and texts per recipient language.
    /// </summary>
    public static class ConstantsModel
    {
        /// <summary>
        /// Defaults of the settings a server may control, used until the server sends its values;
        /// each read gives new instances, so every account holds its own.
        /// </summary>
        public static IDictionary<string, ServerOptionValue> SERVER_SETTINGS_DEFAULT_VALUES => new Dictionary<string, ServerOptionValue>
        {
            { "automaticVerificationTimespan", Default("0") },
            { "showPaperclipHint", Default("true") },
            { "showTermsOfUse", Default("true") },
            { "storePasswords", Default("true") },
            { "uiLanguagePreset", Default("en_GB") },
            { "recipientLanguagePreset", Default("en_GB") },
            { "logLevel", Default("0") },
            { "uploadHistoryGracePeriod", Default("30") },
            { "keepIncomingAttachmentSizeMax", Default("0") },
            { "keepIncomingAttachmentSizePrompt", Default("0") },
            { "keepOutgoingAttachmentSizeMax", Default("0") },
            { "keepOutgoingAttachmentSizePrompt", Default("0") },
            { "allowSettingsFromPropertyFiles", Default("false") },
            { "forceCryptshareAttachmentSizeMin", Default("-1") },
        };

        private static ServerOptionValue Default(string value)
        {
            return new ServerOptionValue { Value = value, Restriction = AddonOptionRestriction.Editable };
        }

        /// <summary>File names the confidential message is attached under.</summary>
        public static readonly IEnumerable<string> CONFIDENTIAL_MESSAGE_NAMING = new[] { "encrypted_message.eml" };

        /// <summary>Colours of classification ColorId 1..25.</summary>
        public static readonly string[] CLASSIFICATION_COLOR_VALUES =
        {
            "#e81123", "#ff8c00", "#fff100", "#00b294", "#00bcf2", "#0078d7", "#5c2d91", "#b4009e", "#e3008c", "#ea4300",
            "#bad80a", "#009e49", "#00b7c3", "#004b50", "#002050", "#32145a", "#68217a", "#4c1e05", "#7a7574", "#393939",
            "#a80000", "#d83b01", "#107c10", "#004e8c", "#000000"
        };

        public static readonly IDictionary<string, string> TRANSLATION_ENCRYPTED_SUBJECT = new Dictionary<string, string>
        {
            { "en-GB", "Encrypted subject" },
            { "en-US", "Encrypted subject" },
            { "de-DE", "Verschlüsselter Betreff" },
        };

        public static readonly IReadOnlyDictionary<string, string> TRANSLATION_RESPONSE_SUBJECT = new Dictionary<string, string>
        {
            { "en-GB", "Please send me your files securely" },
            { "en-US", "Please send me your files securely" },
            { "de-DE", "Bitte senden Sie mir Ihre Dateien sicher" },
        };

        /// <summary>{0} sender name, {1} upload link, {2} recipient address.</summary>
        public static readonly IReadOnlyDictionary<string, string> TRANSLATION_RESPONSE_TEMPLATE = new Dictionary<string, string>
        {
            { "en-GB", "<p>Hello {0},</p><p>please send your files securely to {2} through this link:</p><p><a href=\"{1}\">{1}</a></p>" },
            { "en-US", "<p>Hello {0},</p><p>please send your files securely to {2} through this link:</p><p><a href=\"{1}\">{1}</a></p>" },
            { "de-DE", "<p>Hallo {0},</p><p>bitte senden Sie Ihre Dateien sicher an {2} über diesen Link:</p><p><a href=\"{1}\">{1}</a></p>" },
        };
    }
}
