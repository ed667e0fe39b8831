/*
 * Declares PasswordOptions in the settings data-object namespace, and in the main models namespace
 * the user settings contract. The contract covers the Outlook and user account lists, the active
 * account, download and SMS gateway settings, URI scheme options, a notification search delay and
 * the last Outlook shutdown date.
 */
using System;
using System.Collections.ObjectModel;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;

namespace com.milato.cs4outlook.models.settingsdialog.dataobjects
{
    /// <summary>
    /// Password modes: none, generated or chosen by the user.
    /// </summary>
    public enum PasswordOptions 
    {
        None,
        Generated,
        Own
    }
}

namespace com.milato.cs4outlook.models.main
{
    /// <summary>
    /// The observable collections let bound views follow added or removed accounts.
    /// </summary>
    public interface IUserSettingsService
    {
        ObservableCollection<AccountListObj> AvailableOutlookAccounts { get; set; }

        ObservableCollection<AccountSettingsObj> UserAccounts { get; set; }

        bool HideCompletedDownloads { get; set; }

        bool UseCustomUriScheme { get; set; }

        string UriSchemeCustomUrl { get; set; }

        string ClientStoreLocation { get; set; }

        AccountSettingsObj ActiveUserAccount { get; set; }

        SmsGatewaySettings SmsGatewaySettings { get; set; }

        DownloadSettings DownloadSettings { get; set; }

        int SearchDelayTimerSecondsNewNotifications { get; set; }

        DateTime DateOfLastOutlookShutdown { get; set; }
        bool OpenRevokeMailDraft { get; set; }
    }
}
