/*
 * Carries one classification's transfer policy. Most options come as a value, a Changeable flag
 * saying whether the user may alter it and a Visible flag saying whether it is shown. The rest is
 * system data such as label, colour, transfer limit, quick mode and the allowed password modes.
 * Apart from the constructor's defaults there is no logic, so consumers read and set the flags
 * directly.
 */
using System.Collections.Generic;
using Cryptshare.API;

namespace com.milato.cs4outlook.models.emailclassification
{
    [System.Serializable]
    public class WrapperPolicyObj
    {
        /// <summary>
        /// Most options are made visible and several changeable. Any bool not set here starts
        /// false, so EncryptedSubjectChangeable, ShowFilenamesChangeable and every SmsGateway flag
        /// begin off. EncryptedSubject is the only option value preset to true. Formatters that
        /// honour [Serializable] restore stored fields without running this constructor.
        /// </summary>
        public WrapperPolicyObj()
        {
            AllowConfidentialMessageVisible = true;;
            EncryptedSubject = true;
            DownloadNotificationChangeable = true;;
            EncryptedSubjectVisible = true;
            DownloadNotificationVisible = true;
            ShowFilenamesVisible = true;
            ShowZipContentChangeable = true;
            ShowZipContentVisible = true;
            StorageDurationChangeable = true;
            StorageDurationVisible = true;
            PasswordModeVisible = true;
            RecipientLanguageChangeable = true;
            RecipientLanguageVisible = true;
        }

        public bool UseSmsGateway { get; set; }
        public bool UseSmsGatewayChangeable { get; set; }
        public bool UseSmsGatewayVisible { get; set; }

        public bool NumberMandatoryForAllRecipients { get; set; }

        public bool ForceConfidentialMessage { get; set; }

        public bool AllowConfidentialMessage { get; set; }
        public bool AllowConfidentialMessageVisible { get; set; }

        public bool EncryptedSubject { get; set; }
        public bool EncryptedSubjectChangeable { get; set; }
        public bool EncryptedSubjectVisible { get; set; }

        public bool DownloadNotification { get; set; }
        public bool DownloadNotificationChangeable { get; set; }
        public bool DownloadNotificationVisible { get; set; }

        public bool ShowFilenames { get; set; }
        public bool ShowFilenamesChangeable { get; set; }
        public bool ShowFilenamesVisible { get; set; }

        public bool ShowZipContent { get; set; }
        public bool ShowZipContentChangeable { get; set; }
        public bool ShowZipContentVisible { get; set; }

        /// <summary>
        /// Unlike the neighbouring groups, the value here is a number, and it starts at zero.
        /// </summary>
        public int StorageDuration { get; set; }
        public bool StorageDurationChangeable { get; set; }
        public bool StorageDurationVisible { get; set; }

        public string RecipientLanguage { get; set; }
        public bool RecipientLanguageChangeable { get; set; }
        public bool RecipientLanguageVisible { get; set; }

        public bool PasswordModeVisible { get; set; }

        // system 
        public string ClassificationLabel { get; set; }
        public string DescriptionText { get; set; }
        public bool ShowInfoText { get; set; }

        public int ColorId { get; set; }
        public bool SkipTransferDialog { get; set; }
        public int TransferLimit { get; set; }

        /// <summary>
        /// Starts null, like every collection in this class, because the constructor does not
        /// create it.
        /// </summary>
        public ICollection<string> FailedEmailAddresses { get; set; }

        public bool AllowCustomRecipientMessage { get; set; }

        public bool QuickModeChangeable { get; set; }
        public QuickMode QuickMode { get; set; }

        /// <summary>
        /// Standard and quick transfers each get their own list of permitted password modes, and
        /// both stay null until assigned.
        /// </summary>
        public ICollection<PasswordMode> AllowedStandardPasswordModes { get; set; }
        public ICollection<PasswordMode> AllowedQuickPasswordModes { get; set; }

        public bool IsVerificationQuickEnabled { get; set; }

        public bool RecoveryRequired { get; set; }
    }
}
