using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.milato.cs4outlook.models.main;
using Cryptshare.API;

namespace com.milato.cs4outlook.models.emailclassification
{
    /// <summary>
    /// One classification label of the classification file. A null option keeps the server
    /// policy's value; a set one overrides it.
    /// </summary>
    [Serializable]
    public class EmailClassificationSettingsObj : ICloneable
    {
        public string ID { get; set; }
        public string Label { get; set; }
        public string ToolTip { get; set; }
        public string DescriptionText { get; set; }
        /// <summary>Index into the classification icons (0..25) and CLASSIFICATION_COLOR_VALUES (1-based).</summary>
        public int ColorId { get; set; }

        public bool? UseCryptshare { get; set; }
        public bool? ShowInfoText { get; set; }
        public bool? SkipTransferDialog { get; set; }

        public string HeaderName { get; set; }
        public string HeaderValue { get; set; }
        public string SubjectPrefix { get; set; }
        public string SubjectSuffix { get; set; }
        public List<string> RecipientWhiteList { get; set; }
        public List<string> RecipientBlackList { get; set; }

        public bool? EncryptedMessageForced { get; set; }
        public bool? EncryptedMessageForcedChangeable { get; set; }
        public bool? EncryptedMessageForcedVisible { get; set; }
        public bool? EncryptedSubjectForced { get; set; }
        public bool? EncryptedSubjectForcedChangeable { get; set; }
        public bool? EncryptedSubjectForcedVisible { get; set; }
        public bool? ConfirmDelivery { get; set; }
        public bool? ConfirmDeliveryChangeable { get; set; }
        public bool? ConfirmDeliveryVisible { get; set; }
        public bool? ShowFileNames { get; set; }
        public bool? ShowFileNamesChangeable { get; set; }
        public bool? ShowFileNamesVisible { get; set; }
        public bool? ShowZipContentClassification { get; set; }
        public bool? ShowZipContentClassificationChangeable { get; set; }
        public bool? ShowZipContentClassificationVisible { get; set; }
        public string RecipientLanguage { get; set; }
        public bool? RecipientLanguageChangeable { get; set; }
        public bool? RecipientLanguageVisible { get; set; }
        public int? RetentionPeriod { get; set; }
        public bool? RetentionPeriodChangeable { get; set; }
        public bool? RetentionPeriodVisible { get; set; }
        public bool? UseSmsGateway { get; set; }
        public bool? UseSmsGatewayChangeable { get; set; }
        public bool? UseSmsGatewayVisible { get; set; }
        /// <summary>Password modes the label allows; null keeps the policy's list.</summary>
        public List<PasswordMode> PasswordModeClassificationIntermediate { get; set; }

        public bool ShowClassificationInNotificationMailAbove { get; set; }
        public bool ShowClassificationInNotificationMailBelow { get; set; }
        public string ClassificationColorOverwrite { get; set; }
        public string ClassificationColorTextOverwrite { get; set; }
        public string ClassificationColorBackgroundOverwrite { get; set; }

        /// <summary>The label's colour, taken from its ColorId.</summary>
        [XmlIgnore]
        public string ClassificationHexColor => ConstantsModel.CLASSIFICATION_COLOR_VALUES[ColorId - 1];

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
