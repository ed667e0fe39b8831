/*
 * Coordinates the Outlook mail inspector's Cryptshare side pane: the send button, files dropped
 * onto the attachment manager, and the conditions that keep Cryptshare on or off. A button press
 * checks the mail body format, resolves the sender's account settings and checks the primary
 * account, credentials, server status and terms of use. It then replaces the attachment-size close
 * condition and either toggles the side pane or starts a background sequence object. Dropped files
 * are checked first, then either added directly or packed into one zip on a background worker.
 * Save-progress events update the pane's progress text while the zip is written. The fields
 * _accSetObj, zip, filesSaved, filesTotal and ZipWorker carry state between these steps.
 */
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.views.main;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Tomers.WPF.Localization;
using System.Windows;
using com.milato.cs4outlook.windows;
using Ionic.Zip;
using Ionic.Zlib;
using com.milato.cs4outlook.controllers.transferdialog;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls;
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.controllers.settingswizard;
using Cryptshare.API;
using com.milato.cs4outlook.controllers.main;
using AddinExpress.OL;
using static Microsoft.Office.Interop.Outlook._Accounts;
using System.Windows.Interop;
using System.Xml.Linq;
using com.milato.cs4outlook.models.emailclassification;

namespace com.milato.cs4outlook.controllers.attachmentmanager
{
    /// <summary>
    /// Controller for the mail inspector.
    /// </summary>
    public class ControllerMailInspector
    {
        #region readonly members

        /// <summary>
        /// The log.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The _server settings manager.
        /// </summary>
        private readonly IServerSettingsService _serverSettingsService;

        /// <summary>
        /// The _user settings manager.
        /// </summary>
        private readonly IUserSettingsService _userSettingsService;

        /// <summary>
        /// The _cryptshare manager.
        /// </summary>
        private readonly ICryptshareService _cryptshareService;

        /// <summary>
        /// The wpf sub pane host object.
        /// </summary>
        private readonly WPFSubpaneHost _wpfSubPaneHost;

        #endregion readonly members

        /// <summary>
        /// The sequence object that performs the Cryptshare sending in the background.
        /// </summary>
        private CryptshareInspectorSequenceObj _cryInsSeqObj = null;

        /// <summary>
        /// Account settings resolved by SendWithCryptshareButtonPressed for the current sender.
        /// They are also passed to the transfer dialog and to the background sequence object. The
        /// worker's completion handler sets this to null, so every button press resolves the
        /// account again.
        /// </summary>
        private AccountSettingsObj _accSetObj = null;

        /// <summary>
        /// Conditions evaluated by CryptshareHasToStayActivated. The list stays null until
        /// AddCloseCondition first creates it, and callers check for null before using it.
        /// </summary>
        public List<ICondition> CloseConditionList { get; set; }

        /// <summary>
        /// Conditions evaluated by CryptshareHasToStayDeactivated. The list is created lazily by
        /// AddStartCondition and is null until then.
        /// </summary>
        public List<ICondition> StartConditionList { get; set; }        

        /// <summary>
        /// Worker that writes the zip archive. DropFilesToAttachmentManager replaces it on every
        /// zip request, and CancelZipProcess and SaveProgress read its cancellation state.
        /// </summary>
        public BackgroundWorker ZipWorker { get; set; }

        /// <summary>
        /// Archive currently being saved. SaveProgress sets it to null when cancellation is
        /// pending, and the completion handler treats null as "cancelled". For that reason disposal
        /// uses a separate local reference instead of this field.
        /// </summary>
        private ZipFile zip = null;

        /// <summary>
        /// Number of non-directory entries written so far. It is reset before each zip run and
        /// incremented in SaveProgress for the "(saved/total)" progress text.
        /// </summary>
        private int filesSaved = 0;

        /// <summary>
        /// Number of files expected in the archive, counted while entries are added. SaveProgress
        /// falls back to the library's entry total when this is still zero.
        /// </summary>
        private int filesTotal = 0;

        public delegate ConditionResultValue ConditionDelegate();

        /// <summary>
        /// Byte count compared against each file's length, but only on a 32-bit operating system.
        /// Exceeding it does not reject the file; it sets the flag passed to WindowZipDialog.
        /// </summary>
        private const long FILE_SIZE_THRESHOLD = 4509715660;

        /// <summary>
        /// Leaves the host and the three services null, because only the other constructor assigns
        /// them. Methods that read them need an instance built with that constructor.
        /// </summary>
        public ControllerMailInspector() 
        {
        
        }

        /// <summary>
        /// Stores the injected host and services unchanged, without checking them for null.
        /// </summary>
        public ControllerMailInspector(
            WPFSubpaneHost wpfSubPaneHost, 
            IServerSettingsService serverSettingsService, 
            IUserSettingsService userSettingsService,
            ICryptshareService cryptshareService)
        {
            _wpfSubPaneHost = wpfSubPaneHost;
            _serverSettingsService = serverSettingsService;
            _userSettingsService = userSettingsService;            
            _cryptshareService = cryptshareService;
        }

        /// <summary>
        /// The checks run in a fixed order, and each one can end the procedure early: body format,
        /// account lookup, primary-account restriction, credential completeness, server status and
        /// terms of use. The close condition is replaced next, then pane visibility is handled. The
        /// background send starts only if SetSidePaneVisibility returns false. changeVisibility =
        /// false skips the pane toggle and goes straight to the send.
        /// </summary>
        public void SendWithCryptshareButtonPressed(ADXOlFormsCollectionItem formsCollection, InspectorSubpaneHost form, bool changeVisibility = true)
        {
            Microsoft.Office.Interop.Outlook.Inspector olInspector = null;

            try
            {
                log.Info("Pressed 'SendWithCryptshare' Button.");

                // If the inspector's current item is not a MailItem, the as cast yields null, the
                // BodyFormat access throws, and the catch block below reports the error.
                olInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                Microsoft.Office.Interop.Outlook.MailItem mailItem = olInspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                // Check for supported email body format...
                if (mailItem.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText)
                {
                    // Rich text bodies are rejected before any account state changes. The user
                    // sees only a warning box.
                    log.Warn($"Selected body format ({nameof(Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatRichText)}) is not supported! " +
                        $"Operation will be aborted.");

                    MessageBox.Show(LanguageDictionary.Current.Translate<string>("RtfWarningMsgBox", "Text"),
                        LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    return;
                }
                
                // Getting email of current outlook user
                string email = EmailDataHelper.GetCurrentUserSmtpAddress(false);

                // The lookup below compares EMailAddress case-insensitively and takes the first
                // match. If UserAccounts holds two entries for one address, the earlier one wins.
                log.Debug($"Currently used SMTP address: {email}");

                // Getting account settings object for email of current user
                _accSetObj = _userSettingsService.UserAccounts.FirstOrDefault(x => x.EMailAddress.Equals(email, StringComparison.OrdinalIgnoreCase));

                // Creating a new AccountSettingsObj if the AccountSettingsObj is null
                // A null-object means that the is no entry or a corrupted entry for the given email-account
                if (_accSetObj == null)
                {
                    log.Debug($"Corresponding {nameof(AccountSettingsObj)} could not be found and will be created...");

                    // This new object is only assigned to the field and the active account. It is
                    // not inserted into UserAccounts here.
                    _accSetObj = new AccountSettingsObj();
                    _accSetObj.EMailAddress = email;
                }

                // The active account is set before the primary-account check below. Even an
                // attempt that is then blocked leaves this account as ActiveUserAccount.
                log.Debug($"The {nameof(AccountSettingsObj)} could be found by using the given email address ({email}).");

                // Setting user account settings object to active...
                _userSettingsService.ActiveUserAccount = _accSetObj;

                // Checking if the user is forced to use the primary mail account only...
                if (PreventUsingCryptshareBecauseOfDefaultMailAccountOnly(email))
                {
                    log.Warn("Because the add-in is forced to use the default mailbox account only, the procedure will be aborted.");
                    return;
                }

                // Validate if email account credentials are complete. If some credentials are missing the 
                // configuration wizard should be started automatically to get all information from the user.
                if (CheckCredentialsComplete(_accSetObj))
                {
                    // Settings are written only when CheckCredentialsComplete accepts them. Every
                    // value passed comes from the same _accSetObj, which is also handed over as
                    // the target object.
                    log.Debug("Persisting user settings...");

                    // Write current settings to underlying user-settings-provider 
                    // and save it if it has changed...
                    ControllerSettingsWizard.WriteSettingsToPersitentModel(
                        _accSetObj.EMailAddress,
                        _accSetObj.ServerUrl,
                        _accSetObj.FirstName,
                        _accSetObj.LastName,
                        _accSetObj.SenderPhone,
                        _accSetObj.ResponsibleOutlookAccountSMTP,
                        _accSetObj);
                }
                else
                {
                    log.Info($"Some credentials for the given account ({email}) are missing. Starting configuration wizard...");

                    // The wizard receives the forms collection item and the form so it can
                    // continue from there. This method returns after the dialog whatever its
                    // result, so sending needs another button press.
                    WindowConfigurationWizard content = new WindowConfigurationWizard(
                        email,
                        _accSetObj,
                        formsCollection,
                        form);

                    content.ShowDialog();

                    // Finally closing this procedure until the credentials are complete...
                    return;
                }

                // Check server license availability and compability
                // with the current add-in version. If something goes wrong, abort current procedure...
                if (!ValidateServerStatus(_accSetObj) && !form.Visible)
                {
                    // Reached only when validation failed while the side pane is hidden. With the
                    // pane visible, a failed validation falls through and processing continues.
                    // ValidateServerStatus has already shown its message box in both cases.
                    log.Trace("Because the add-in is deactivated or the server state is invalid, the procedure will be aborted.");

                    // Hint: This external property is mandatory to prevent showing the popup with the 
                    // corresponding application settings for only outlook security enhancement...
                    _wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = false;

                    return;
                }

                // Check if terms of use have to be shown and maybe must be accpeted...
                // Returning at this point means: Don't accept terms of use, don't send the email 
                // with cryptshare... 
                // This is the latest point where we can stop processing anything...
                System.Nullable<DateTime> acceptedTermsOfUse = TermsOfUseMustBeAccepted(_accSetObj);
                if (acceptedTermsOfUse.HasValue)
                {
                    // A non-null result is the server's LastChanged time for the terms, and it is
                    // handed to the overlay. A null result skips the overlay entirely.
                    log.Debug("Show terms of use overlay, because they must be accepted...");

                    WindowTermsOfUseOverlay content = new WindowTermsOfUseOverlay(olInspector, _userSettingsService, acceptedTermsOfUse.Value);

                    // This is an important reference for the close condition evaluation process...
                    DynamicModelInspectorAssignement.Instance.TermsOfUseWindowList.Add(content);

                    // ShowDialog returns a nullable bool, so both false and null (window closed
                    // without a result) abort the send.
                    if (content.ShowDialog() != true)
                    {
                        log.Info("Terms of user has been declined. Operation will be aborted.");
                        return;
                    }
                }

                // To make sure we do not have 2 instances of 
                // CloseConditionAttachmentSizeAboveThreshold we have to 
                // check and remove one previously added
                if (CloseConditionList != null)
                {
                    log.Info("Validate close conditions, to may prevent closing Cryptshare for Outlook...");

                    // Finds the existing threshold condition through the form's host controller.
                    // The is test also matches subclasses, and Find returns only the first hit.
                    // Because every press adds one condition right after, the list keeps at most
                    // one such entry when presses go through this path.
                    var result = form.WPFSubPaneHost.ControllerMailInspector.CloseConditionList
                        .Find(x => x is CloseConditionAttachmentSizeAboveThreshold);

                    if (result != null)
                    {
                        log.Debug("Close conditions were already part of the list and will now be removed...");

                        form.WPFSubPaneHost.ControllerMailInspector.CloseConditionList.Remove(result);
                    }
                }

                log.Debug("Adding close condition ...");

                // The size method is passed as a delegate, so the attachment total is recomputed
                // in megabytes each time the condition is evaluated. The limit is read per account
                // from the "forceCryptshareAttachmentSizeMin" server setting as a double.
                AddCloseCondition(new CloseConditionAttachmentSizeAboveThreshold(
                        form.WPFSubPaneHost.ControllerMailInspector.GetCurrentAttachmentSizeInMB,
                        _serverSettingsService.GetDictValue<double>(_accSetObj.EMailAddress, "forceCryptshareAttachmentSizeMin"),
                        LanguageDictionary.Current.Translate<string>("CloseConditionAttachmentSizeAboveThreasholdMsg", "Text")));

                // SetSidePaneVisibility returns true when the pane was already visible and the
                // transfer dialog was shown or blocked; then no background send starts. It returns
                // false when the pane has just been shown or no toggle was requested, and the
                // worker starts.
                if (SetSidePaneVisibility(changeVisibility, form, olInspector))
                {
                    // WPF content will be catched by item open event...
                    log.Debug("Because the Attachment-Manager was not visible, the procedure will be aborted and the side pane will be shown...");
                    return;
                }

                StartBackgroundWorker();                
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to Press 'SendWithCryptshare' Button!");

                // BeginInvoke queues the error handling on the host's dispatcher without waiting
                // for it, so the exception dialog runs on the host's UI thread.
                _wpfSubPaneHost.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ControllerExceptionsStatic.ProcessException(ex, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionSendWithCryptshareButtonPressed", "Text"));
                }));
            }
            finally
            {
                // Runs on every exit, including the early returns above, releasing the COM
                // reference taken from ActiveInspector.
                if (olInspector != null)
                    Marshal.ReleaseComObject(olInspector);
            }

            log.Trace("Successfully Pressed 'SendWithCryptshare' Button!");
        }

        /// <summary>
        /// Returns true, after showing a warning, only when UseDefaultEmailAccountOnly is set and
        /// the address differs case-insensitively from the first primary account's address. Any
        /// exception along the way is logged and the method returns false, so the send continues.
        /// </summary>
        private bool PreventUsingCryptshareBecauseOfDefaultMailAccountOnly(string email)
        {
            try
            {
                log.Info($"Checking if {email} is primary mail account...");

                // Takes the first entry of the primary-account list. An empty list throws here,
                // which lands in the catch and yields false.
                string primaryAccountEmail = RedemptionHelper.GetPrimaryUserAccount()[0].AccountEmail;

                log.Debug($"Determined primary mail account is: {primaryAccountEmail}");

                Args.AsRequiredAndNotEmpty(primaryAccountEmail, nameof(primaryAccountEmail));
                Args.AsRequired(email, nameof(email));

                if (PersistentDataModelUserSettings.Instance.UseDefaultEmailAccountOnly && !primaryAccountEmail.Equals(email, StringComparison.OrdinalIgnoreCase))
                {
                    log.Info("Preventing using Cryptshare because the user tries to use a non primary account...");

                    MessageBox.Show(
                        string.Format(LanguageDictionary.Current.Translate<string>("PrimaryAccountWarningMsgBox", "Text"), primaryAccountEmail),
                        LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, $"Failed to to check for '{nameof(PersistentDataModelUserSettings.Instance.UseDefaultEmailAccountOnly)}'. " +
                    $"The Cryptshare sending process could may not be aborted.");
            }

            log.Debug("The given email account was qualified to use Cryptshare.");
            return false;
        }

        private void StartBackgroundWorker()
        {
            // A new worker is created per send, so earlier handlers never stack on it. DoWork only
            // constructs the sequence object with the account, the host and the two numeric
            // arguments as given.
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += (sender, e) =>
            {
                log.Info("Starting CryptshareInspectorSequenceObj in separate thread...");

                // Start separate worker thread to provide background cryptshare sending...
                _cryInsSeqObj = new CryptshareInspectorSequenceObj(
                    _accSetObj,
                    _wpfSubPaneHost,
                    80,
                    15000);

                e.Result = _cryInsSeqObj;
            };

            bgWorker.RunWorkerCompleted += (sender, e) =>
            {
                log.Debug("Separate thread for CryptshareInspectorSequenceObj is complete.");

                if (e.Error != null)
                    // Log inner exception...
                    log.Error(e.Error, "An error occurred in the separate thread of the CryptshareInspectorSequenceObj.");

                // Runs whether DoWork completed or threw. The sequence object is disposed and the
                // account field cleared, so the next press starts from a fresh lookup.
                _cryInsSeqObj?.Dispose();

                if (_accSetObj != null)
                    _accSetObj = null;
            };

            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Returns true to tell the caller to stop. changeVisibility = false returns false at once.
        /// A hidden pane is shown and false is returned. A visible pane leads either to a blocking
        /// message box or to the transfer dialog, and true is returned in every one of those cases.
        /// </summary>
        private bool SetSidePaneVisibility(bool changeVisibility, InspectorSubpaneHost form, Microsoft.Office.Interop.Outlook.Inspector olINspector)
        {
            log.Info("Setting Attachment-Manager visibility...");

            if (!changeVisibility)
            {
                log.Debug("The visibility will not be changed because it is aborted by external parameter.");

                return false;
            }

            if (!form.Visible)
            {
                log.Debug("Switch Attachment-Manager to visible.");

                form.IsVisible = true;
                form.Show();

                return false;
            }
            else
            {
                log.Debug("Switch Attachment-Manager to invisible.");

                // A missing classification list counts as "selection not forced". When selection
                // is forced, a SelectedClassification ColorId of 0 is treated as nothing selected,
                // and the pane is not used.
                if ((PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList?.ForceSelection ?? false) &&
                    (PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId == 0))
                {
                    log.Info("Because no classification was selected, the Attachment-Manager could not be shown.");

                    MessageBox.Show(
                        LanguageDictionary.Current.Translate<string>("ClassificationSelectionForcedMsg", "Text"),
                        LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);

                    return true;
                }
                else if (_wpfSubPaneHost != null)
                {
                    // This check applies only when a host is present. An unverified client is
                    // blocked with a note box before the transfer dialog can open.
                    if (!_wpfSubPaneHost.IsClientVerified)
                    {
                        log.Info("Because a classification must be selected first, the Attachment-Manager will not be shown.");

                        MessageBox.Show(
                            LanguageDictionary.Current.Translate<string>("NotVerifiedMsgBox", "Text"),
                            LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        return true;
                    }
                }

                // The transfer dialog receives the inspector, the form and the resolved account.
                // true is returned afterwards whatever happened in the dialog, so the caller never
                // starts the background send on this path.
                ControllerTransferDialogStatic.ShowTransferDialog(olINspector, form, _accSetObj);

                return true;
            }
        }

        /// <summary>
        /// Returns false for a null object or an empty address. Server URL, first name, last name
        /// and phone count as missing when empty or exactly "*". For example, ServerUrl "*" with
        /// all names filled gives false. The address itself is only checked for emptiness, not for
        /// "*".
        /// </summary>
        internal bool CheckCredentialsComplete(AccountSettingsObj accountSettingsObj)
        {
            log.Info("Checking for missing credentials...");

            if (accountSettingsObj == null)
                return false;

            if (string.IsNullOrEmpty(accountSettingsObj.EMailAddress))
                return false;

            if (string.IsNullOrEmpty(accountSettingsObj.ServerUrl) || (accountSettingsObj.ServerUrl == "*"))
                return false;

            if (string.IsNullOrEmpty(accountSettingsObj.FirstName) || (accountSettingsObj.FirstName == "*"))
                return false;

            if (string.IsNullOrEmpty(accountSettingsObj.LastName) || (accountSettingsObj.LastName == "*"))
                return false;

            if (string.IsNullOrEmpty(accountSettingsObj.SenderPhone) || (accountSettingsObj.SenderPhone == "*"))
                return false;

            return true;
        }

        /// <summary>
        /// Evaluates if <see cref="TermsOfUse"/> must be accepted. If this is the case
        /// the least modified datetime is returned. Otherwise, <see langword="NULL"/> will be provided
        /// as generated return value.
        /// </summary>
        /// <param name="accountSettings"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public System.Nullable<DateTime> TermsOfUseMustBeAccepted(AccountSettingsObj accountSettings)
        {
            log.Info("Checking if terms of use have to be accepted...");

            if (accountSettings == null)
                throw new ArgumentNullException(nameof(accountSettings));
           
            // When the server setting "showTermsOfUse" is false for this account, no server
            // request is made and null is returned.
            if (!_serverSettingsService.GetDictValue<bool>(accountSettings.EMailAddress, "showTermsOfUse"))
            {
                log.Debug("Terms of use don't must be shown because of server given settings.");

                return null;
            }

            log.Info("Requesting terms of use from server...");

            // Open client to receive the current terms of use...
            IClient client = _cryptshareService.GetClient(accountSettings);

            // The terms are fetched from the server before any local date is compared. So with the
            // setting on, every call contacts the server.
            TermsOfUse termsOfUse = client.RequestTermsOfUse();

            // If no terms of user are persisted first check, open
            // the overlay to accept the terms of use by the user...
            System.Nullable<DateTime> highestDateTime = accountSettings.LastAcceptedTermsOfUse;

            // Determine highest(newest) date to check if there are changes... 
            if (highestDateTime == null)
            {
                // Used only when this account has no stored acceptance date. It takes the newest
                // date among accounts whose ServerUrl is exactly equal to this one. LINQ Max over
                // nullable dates skips nulls and yields null when none have a value.
                highestDateTime = _userSettingsService.UserAccounts
                    .Where(userAccount => userAccount.ServerUrl == accountSettings.ServerUrl)
                    .Select(userAccount => userAccount.LastAcceptedTermsOfUse)
                    .Max();
            }

            log.Debug($"The last date the terms of use were accepted is {highestDateTime.ToString()}.");

            // A null date becomes DateTime.MinValue, so any real LastChanged value forces
            // acceptance. If the newest acceptance is earlier than LastChanged, LastChanged is
            // returned. If it is equal or later, the result is null and no overlay is shown.
            return (highestDateTime ?? DateTime.MinValue) < termsOfUse.LastChanged
                ? termsOfUse.LastChanged
                : (DateTime?)null;
        }

        /// <summary>
        /// Checks every path first, then, on a 32-bit operating system, checks file sizes. It asks
        /// whether to zip only if a dropped path is a directory. The method then either adds files
        /// directly or zips everything in the background and attaches the archive when the save
        /// finishes.
        /// </summary>
        public void DropFilesToAttachmentManager(List<string> pathes)
        {
            log.Info("Processing to Attachment-Manager dropped files...");

            Microsoft.Office.Interop.Outlook.Inspector olInspector = null;

            bool? zipContent = false;
            bool zipMultipleFiles = false;
            string zipFileName = "";

            try
            {
                log.Trace("Fetching active mail inspector...");
                olInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();

                // Check if the attachment size or the filename length can't be processed...
                // Show an alert box and cancel the procedure in this case...
                // This step is made before we start to zip folders to save time...
                for (int i = 0; i < pathes.Count; i++)
                {
                    // The first path that is too long or looks like an encrypted message aborts
                    // the whole drop. No path is added in that case, including earlier valid ones.
                    log.Debug($"Checking file name and path length ({pathes[i]})...");

                    if (ControllerMailInspectorStatic.IsFilePathTooLong(pathes[i]))
                    {
                        log.Warn("Filename including the path is too long! Operation will be aborted.");

                        ControllerMailInspectorStatic.ShowFilenameTooLongDialog(pathes[i]);
                        return;
                    }

                    FileInfo attachmentFileInfo = new FileInfo(pathes[i]);

                    log.Debug($"Checking if the filename '{attachmentFileInfo.Name} is an encrypted message...");

                    if (ControllerMailInspectorStatic.AttachmentNameIsEncryptedMessageName(attachmentFileInfo.Name))
                    {
                        log.Warn($"File {attachmentFileInfo.Name} was identified as encrypted message! Operation will be aborted.");

                        // The dialog text is the translated template with the file name filled
                        // into its placeholder.
                        WindowInfo content = new WindowInfo(string.Format(LanguageDictionary.Current.Translate<string>("InfoWindowEncryptedMessageFileForbiddenText", "Text"), attachmentFileInfo.Name));
                        content.ShowDialog();
                        return;
                    }
                }

                // If no pathes were provided, abord procedure...
                if (pathes.Count == 0)
                {
                    // With an empty list the validation loop above did nothing, and this return
                    // ends the method before any dialog.
                    log.Warn("Operation will be aborted, because file path count is 0.");
                    return;
                }

                // Check if OS is 32-bit, because of limitation to file sizes of 4.2 GByte...
                if (!Environment.Is64BitOperatingSystem)
                {
                    // Files are only inspected here, on a 32-bit operating system. A file over the
                    // threshold sets zipMultipleFiles, which changes how WindowZipDialog is built;
                    // nothing is removed from the drop.
                    log.Info("Checking if file size is above 4.2 Gigabyte, because operating system is 32Bit...");

                    log.Debug("Iterating trough all items in pathes...");

                    // Iterate through all provided items to calculate filesize
                    // of attachments (inklusive subfolders)...
                    foreach (string path in pathes)
                    {
                        log.Trace($"Item: {path}");

                        log.Trace($"Requesting file attributes of {path}...");

                        // Detect if item is a folder or a single file...
                        FileAttributes attributes = File.GetAttributes(path);

                        log.Debug($"If {path} is folder, search recursively to accumulate size.");

                        // Attribute is directory
                        if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            // Accumulate all files in folder (include subdir)...
                            string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);

                            // Iterate through found files and check their size...
                            foreach (string file in files)
                            {
                                // Semi finish accumulator to detect files, that 
                                // are really above threshold and maybe halt the operation early...
                                double size = new FileInfo(file).Length;

                                log.Trace($"Size of {file} is {size} bytes.");

                                if (size > FILE_SIZE_THRESHOLD)
                                {
                                    log.Warn($"File ({file}) is above threshold ({FILE_SIZE_THRESHOLD} bytes)! File will be skipped.");
                                    zipMultipleFiles = true;
                                    // This break only leaves the loop over one folder's files. The
                                    // check after the if/else below then leaves the loop over the
                                    // dropped paths.
                                    break;
                                }
                            }
                        }
                        // Attribute is file...
                        else
                        {
                            double size = new FileInfo(path).Length;

                            log.Trace($"Size of {path} is {size} bytes.");

                            if (size > FILE_SIZE_THRESHOLD)
                            {
                                log.Warn($"File ({path}) is above threshold ({FILE_SIZE_THRESHOLD} bytes)! File will be skipped.");
                                zipMultipleFiles = true;
                            }
                        }

                        if (zipMultipleFiles)
                        {
                            break;
                        }
                    }
                }

                log.Info("Showing zip dialog if dropped content contains folder with subfolder...");

                // The dialog is shown at most once, for the first path that is an existing
                // directory. When only plain files are dropped, zipContent keeps its initial false
                // and the files are added without zipping.
                foreach (string path in pathes)
                {
                    if (!Directory.Exists(path))
                        continue;

                    // Show Zip-Mode-Select-Dialog to determine if the dropped content should 
                    // be zipped...
                    // Define, if we have multiple files in the attachment manager which must be zipped at
                    // the end of this procedure...
                    log.Debug("Creating new object of WindowZipDialog...");

                    // Now we have to check if there a files above 4.2GB (threshold value) on a 32-bit system...
                    WindowZipDialog content = new WindowZipDialog(zipMultipleFiles);

                    log.Debug("Showing WindowZipDialog...");

                    var result = content.ShowDialog();

                    // If user hits the 'close button' button, the result must be 'null'...
                    zipContent = content.WasCanceld ? null : result;

                    log.Trace($"Result of {nameof(WindowZipDialog)} to zip content is {zipContent}.");

                    // The text box value becomes the base file name of the archive; ".zip" and
                    // possibly a counter suffix are appended later.
                    zipFileName = content.tbZipName.Text;

                    log.Trace($"Name of the zip is {zipFileName}.");

                    // File selection is finally made...
                    break;
                }

                // Check results of zip file dialog answer...
                if (zipContent == null)
                {
                    log.Warn("Zip content dialog result was null! Operation will be aborted.");
                    return; // abort...not anwered...
                }

                // No zip content required...
                // Directly add files to AttachmentManager if folder and subfodler
                // are given...
                if (zipContent == false)
                {
                    // Directories are expanded recursively, and every file found is added as its
                    // own attachment. Plain paths are added as they are. The method returns
                    // without creating a zip.
                    log.Info("Don't zip dropped content, instead adding content to Attachment-Manager...");

                    for (int i = 0; i < pathes.Count; i++)
                    {
                        log.Debug("Adding content recursively...");

                        if (Directory.Exists(pathes[i]))
                        {
                            var res = Directory.GetFiles(pathes[i], "*.*", SearchOption.AllDirectories);

                            foreach (var r in res)
                            {
                                log.Trace($"Adding file {r}...");

                                _wpfSubPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(r));
                            }
                        }
                        else
                        {
                            log.Trace($"Adding file {pathes[i]}...");

                            _wpfSubPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(pathes[i]));
                        }
                    }

                    return;
                }

                log.Info("Creating zipped content...");

                // Unfortunately it is not possible to cancel the save procedure on ZipFile
                // response intercation, so the content has to be zipped before...
                log.Debug("Creating separate thread for zipping content...");

                // A fresh worker per zip request. WorkerSupportsCancellation must be true, or
                // CancelAsync in CancelZipProcess would throw instead of setting
                // CancellationPending.
                ZipWorker = new BackgroundWorker();
                ZipWorker.WorkerSupportsCancellation = true;

                log.Debug($"Creating object {nameof(ZipFile)}...");

                // Both references point to the same archive. The field may be nulled by
                // SaveProgress on cancel, while the local zipFile stays available for Dispose in
                // the completion handler and the finally block.
                ZipFile zipFile = zip = new ZipFile();
                
                try
                {
                    zip.CompressionLevel = CompressionLevel.BestCompression;
                    log.Trace($"Compression level: {zip.CompressionLevel}");

                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    log.Trace($"Use Zip64 when saving: {zip.UseZip64WhenSaving}");

                    // In DotNetZip a threshold of -1 turns off parallel deflate, so compression
                    // runs on the single worker thread.
                    zip.ParallelDeflateThreshold = -1;
                    log.Trace($"Parallel deflate threshold: {zip.ParallelDeflateThreshold}");

                    // 524288 bytes is a 512 KiB buffer for writing the archive.
                    zip.BufferSize = 524288;
                    log.Trace($"Buffer size: {zip.BufferSize}");

                    // assign event handler for save progress...
                    zip.SaveProgress += SaveProgress;

                    // The progress indicator stays visible until the worker's completion handler
                    // hides it, whatever the outcome of the save.
                    _wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = true;
                    _wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("ZipDialogPreparingMsg", "Text");

                    // Fresh initialize total files variable...
                    filesSaved = 0;
                    // filesTotal is rebuilt from the dropped paths in the loop below. For a folder
                    // it gains the number of files found recursively, for a plain file it gains
                    // one.
                    filesTotal = 0;

                    // In order to count files in a folder,
                    // including subdirectories, we need to do this:
                    log.Info("Putting files into zip file...");

                    foreach (string path in pathes)
                    {
                        log.Debug($"Adding file {path} to zip...");

                        log.Trace($"Requesting file attributes of {path}...");

                        // Detect if item is a folder or a single file...
                        FileAttributes attributes = File.GetAttributes(path);

                        if ((attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            // Attribute is directory...

                            log.Trace($"{path} is an directory.");

                            filesTotal += Directory.GetFiles(path, "*", SearchOption.AllDirectories).Length;

                            log.Trace($"Total size is {filesTotal} bytes.");

                            log.Debug($"Adding {path} to zip as directory...");

                            // The folder's own name becomes its directory inside the archive, so
                            // its contents keep that folder as their root. AddFile with an empty
                            // archive path places a single file at the archive root.
                            zip.AddDirectory(
                                path,
                                new DirectoryInfo(path).Name);
                        }
                        else
                        {
                            // Attribute is file...

                            log.Trace($"{path} is an file.");

                            filesTotal++;

                            log.Debug($"Adding {path} to zip as file...");

                            zip.AddFile(path, "");
                        }
                    }

                    // The archive goes into a per-mail folder under the local application data
                    // Temp path, named after the current item's EntryID. Drops on the same mail
                    // share one folder.
                    var destinationDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                        + @"\Temp\CS4O-Temp\"
                        + (olInspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem).EntryID
                        + @"\";

                    log.Debug("Creating temp directory to store zip file in...");

                    string pathFile = destinationDirectory + zipFileName + ".zip";
                    int count = 1;

                    if (!Directory.Exists(destinationDirectory))
                    {
                        log.Trace($"Createing directory {destinationDirectory}...");

                        Directory.CreateDirectory(destinationDirectory);
                    }

                    // Avoids overwriting an earlier archive. If "Docs.zip" exists, "Docs_1.zip" is
                    // tried next, then "Docs_2.zip", until a free name is found.
                    while (File.Exists(pathFile))
                    {
                        pathFile = destinationDirectory + zipFileName + "_" + count.ToString() + ".zip";
                        count++;
                    }

                    ZipWorker.DoWork += (sender, e) =>
                    {
                        log.Info("Saving zip file...");

                        // The null-conditional skips the save if cancellation has already cleared
                        // the field.
                        zip?.Save(pathFile);
                    };

                    // BackgroundWorker raises this on the thread that called RunWorkerAsync when
                    // that thread has a synchronization context. Here it disposes the archive
                    // through the local reference, resets the progress display, and then handles
                    // one of three outcomes: error, cancelled or saved.
                    ZipWorker.RunWorkerCompleted += (sender, e) =>
                    {
                        log.Info("Zip file creation thread completed.");

                        zipFile.Dispose();

                        // Hide circular progess bar...
                        _wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = false;

                        // Clear file name if progress bar content is normally closed...
                        _wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarContent2 = "";

                        if (e.Error != null)
                        {
                            log.Error(e.Error, "Failed Zip background worker!");

                            _wpfSubPaneHost.Dispatcher.Invoke(new Action(() =>
                            {
                                ControllerExceptionsStatic.ProcessException(e.Error);
                            }));
                        }
                        else if (e.Cancelled || (zip == null))
                        {
                            log.Debug("Zip file creation thread was canceled.");
                        }
                        else
                        {
                            // After a successful save, the finished archive is added to the
                            // attachment manager as one attachment on the host's dispatcher.
                            _wpfSubPaneHost.Dispatcher.Invoke(new Action(() =>
                            {
                                // Add created zip file to attachment manager...
                                _wpfSubPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(pathFile));
                            }));
                        }
                    };

                    log.Trace("Starting thread for creating zip file...");

                    _wpfSubPaneHost.ControllerMailInspector.ZipWorker.RunWorkerAsync();
                }
                finally
                {
                    // If the worker never started, for example because an exception was thrown
                    // before RunWorkerAsync, the archive is disposed here. Once the worker is
                    // running, the completion handler disposes it instead.
                    if (!ZipWorker.IsBusy)
                        zipFile?.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to process Zip!");

                ControllerExceptionsStatic.ProcessException(ex);
            }
        }

        /// <summary>
        /// Raised by ZipFile.Save on the zip worker thread. Cancellation is honoured here because
        /// the save can only be interrupted through these event arguments.
        /// </summary>
        private void SaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Cancel procedure and clean up created file, if user wants to cancel operation...
            if (ZipWorker.CancellationPending)
            {
                log.Debug("Canceling save progress...");

                // Setting e.Cancel stops the save. Clearing the field tells the completion handler
                // that the run was cancelled.
                e.Cancel = true;

                zip = null;
            }

            switch (e.EventType)
            {
                case ZipProgressEventType.Saving_Started:
                    log.Debug("Start Zip saving progress...");
                    break;
                case ZipProgressEventType.Saving_BeforeWriteEntry:
                    // Don't count directories because they have no size...
                    if (!e.CurrentEntry.IsDirectory)
                        filesSaved++;

                    // Files total must be greater than 0, even if there is an empty folder;
                    // Otherwise there would be a division 0 at the end...
                    if (filesTotal <= 0)
                        filesTotal = e.EntriesTotal;

                    log.Trace($"Current file count for saving {filesSaved} of {filesTotal} total files.");

                    break;
                case ZipProgressEventType.Saving_EntryBytesRead:
                    // Shows the counter, the entry's file name and the percentage of its bytes
                    // read. For example, entry 2 of 5 with 250 of 1000 bytes gives "(2/5)
                    // report.pdf 25%".
                    _wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarContent2 =
                        $"({filesSaved.ToString()}/{filesTotal.ToString()}) {Path.GetFileName(e.CurrentEntry.FileName)} " + (e.BytesTransferred * 100 / e.TotalBytesToTransfer).ToString("0") + "%";

                    log.Trace($"Save state user output is: {_wpfSubPaneHost.DynamicModelAttachmentManager.CircularProgressBarContent2}");

                    break;
                case ZipProgressEventType.Saving_Completed:
                    log.Info("Successfully finished Zip saving progress.");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only requests cancellation. The save actually stops at the next SaveProgress event, and
        /// nothing happens if no zip worker exists or it is idle.
        /// </summary>
        public void CancelZipProcess()
        {
            if (ZipWorker != null)
            {
                if (ZipWorker.IsBusy)
                {
                    log.Info("Canceling zip thread async...");

                    ZipWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// Requires that the background worker's DoWork has already assigned _cryInsSeqObj; before
        /// that the field is null.
        /// </summary>
        public void StoreVerification(string vericode)
        {
            log.Trace("Passing verification code to CryptshareInspectorSequenceObj...");

            _cryInsSeqObj.StoreCryptshareVerification(vericode);
        }

        /// <summary>
        /// Hides the form and clears IsCryptshareActive on the attachment manager model. The
        /// background sequence object and zip worker are left untouched.
        /// </summary>
        public void StopCryptshareSend(InspectorSubpaneHost form)
        {
            log.Trace("Stopping Cryptshare send process...");

            form.IsVisible = false;
            form.Hide();

            _wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = false;
        }

        /// <summary>
        /// Three checks run in order: license, API compatibility and language packs. The first
        /// failure shows a message box and returns false. Results that are null or unknown count as
        /// passed.
        /// </summary>
        private bool ValidateServerStatus(AccountSettingsObj accSetObj)
        {
            log.Info("Validating server satus ...");

            log.Debug($"Check for valid license on serverside ({accSetObj.ServerUrl}) ...");

            // A null license skips the validity check and moves on to the compatibility check.
            LicenseInfo license = ControllerServerIOStatic.ValidateServerLicense(ControllerServerIOStatic.GenerateClient(accSetObj));

            // license == null has already been handled and informed the user...
            if (license != null)
                if (!license.ProductLicenseValid)
                {
                    log.Warn("Check faild!");

                    // Show message box to alert user about license issues...
                    MessageBox.Show(
                        LanguageDictionary.Current.Translate<string>("LicenseWarningText2", "Text"),
                        LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                    return false;
                }

            log.Debug($"Check for add-in compatibility with given server ({accSetObj.ServerUrl}) ...");

            var serverApiVersionValid = ControllerServerIOStatic.CheckServerCompatibility(accSetObj.ServerUrl);
            // A null compatibility result is treated as compatible. Only an explicit false fails.
            if (serverApiVersionValid.HasValue)
                if (!serverApiVersionValid.Value)
                {
                    log.Warn("Check faild!");

                    MessageBox.Show(
                        LanguageDictionary.Current.Translate<string>("CompatibilityWarningText", "Text"),
                        LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                    return false;
                }

            log.Debug($"Check for installed language packs on the given server ({accSetObj.ServerUrl}) ...");

            // Fails only when the language-pack request returns true and the account's
            // ServerLanguagePacks is still empty. The "20" argument is passed into the translated
            // message as given.
            if (ControllerServerIOStatic.GetLanguagePacksFromServerSync() && (accSetObj.ServerLanguagePacks.Count == 0))
            {
                log.Warn("Check faild!");

                MessageBox.Show(
                    string.Format(LanguageDictionary.Current.Translate<string>("LanguagePackWarningText", "Text"), "20"),
                    LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                return false;
            }

            return true;
        }

        /// <summary>
        /// No duplicate check is done here. SendWithCryptshareButtonPressed removes an existing
        /// threshold condition before it adds a new one.
        /// </summary>
        public void AddCloseCondition(ICondition conDel)
        {
            log.Info("Adding close condition...");

            if (CloseConditionList == null)
            {
                log.Debug("Creating new close condition list...");

                CloseConditionList = new List<ICondition>();
            }

            CloseConditionList.Add(conDel);
        }

        /// <summary>
        /// Matches by exact runtime type, so subclasses of conditionType are not removed. Only the
        /// first match is removed; a null list is ignored.
        /// </summary>
        public void RemoveCloseCondition(Type conditionType)
        {
            log.Info("Removing close condition...");

            if (CloseConditionList != null)
            {
                log.Debug("Trying to find close condition by type (conditionType)...");

                ICondition condition = CloseConditionList.Find(x => x.GetType() == conditionType);

                if (condition != null)
                {
                    log.Debug("Removing close condition from list...");

                    CloseConditionList.Remove(condition);
                }
            }
        }

        /// <summary>
        /// Creates the start list on first use and appends without checking for duplicates.
        /// </summary>
        public void AddStartCondition(ICondition conDel)
        {
            log.Info("Adding start condition...");

            if (StartConditionList == null)
            {
                log.Debug("Creating new start condition list...");

                StartConditionList = new List<ICondition>();
            }

            StartConditionList.Add(conDel);
        }

        /// <summary>
        /// Same exact-type, first-match removal as RemoveCloseCondition, applied to the start list.
        /// </summary>
        public void RemoveStartCondition(Type conditionType)
        {
            log.Info("Removing start condition...");

            if (StartConditionList != null)
            {
                log.Debug("Trying to find start condition by type (conditionType)...");

                ICondition condition = StartConditionList.Find(x => x.GetType() == conditionType);

                if (condition != null)
                {
                    log.Debug("Removing start condition from list...");

                    StartConditionList.Remove(condition);
                }
            }
        }        

        /// <summary>
        /// Null when no close list exists. Otherwise every close condition is evaluated on each
        /// read. Condition is true if at least one condition is true, and Message collects the
        /// first message of each true one.
        /// </summary>
        public ConditionResultValue CryptshareHasToStayActivated
        {
            get
            {
                log.Info("Checking if Cryptshare has to stay active...");

                ConditionResultValue conResVal = null;

                if (CloseConditionList != null)
                {
                    log.Trace($"Creating new {nameof(ConditionResultValue)} object...");

                    conResVal = new ConditionResultValue();
                    conResVal.ConditionType = ConditionType.CantDeactivateCondition;

                    log.Debug("Iterating throug close condition list...");

                    foreach (ICondition condition in CloseConditionList)
                    {
                        log.Debug("Evaluating condition...");

                        ConditionResultValue resultValue = condition.Evaluate();

                        if (resultValue.Condition)
                        {
                            // Each true result must carry at least one message, because only
                            // Message[0] is read and forwarded.
                            log.Debug($"Condition return true with the follwoing condition message: {resultValue.Message[0]}");

                            conResVal.Condition = true;
                            conResVal.Message.Add(resultValue.Message[0]);
                        }
                    }
                }

                return conResVal;
            }
        }

        /// <summary>
        /// Mirrors CryptshareHasToStayActivated for the start list: null without a list, otherwise
        /// an aggregate of type CantActivateCondition built from the true conditions' first
        /// messages.
        /// </summary>
        public ConditionResultValue CryptshareHasToStayDeactivated
        {
            get
            {
                log.Info("Checking if Cryptshare has to stay deactivated...");

                ConditionResultValue conResVal = null;

                if (StartConditionList != null)
                {
                    log.Trace($"Creating new {nameof(ConditionResultValue)} object...");

                    conResVal = new ConditionResultValue();
                    conResVal.ConditionType = ConditionType.CantActivateCondition;

                    log.Debug("Iterating throug start condition list...");

                    foreach (ICondition condition in StartConditionList)
                    {
                        log.Debug("Evaluating condition...");

                        ConditionResultValue resultValue = condition.Evaluate();

                        if (resultValue.Condition)
                        {
                            log.Debug($"Condition return true with the follwoing condition message: {resultValue.Message[0]}");

                            conResVal.Condition = true;
                            conResVal.Message.Add(resultValue.Message[0]);
                        }
                    }
                }

                return conResVal;
            }
        }

        /// <summary>
        /// Get the accumulative attached size of all attachments in megabytes...
        /// </summary>
        public double GetCurrentAttachmentSizeInMB()
        {
            log.Info("Getting current attachment size in Megabyte...");

            double result = 0;

            // Sums FileSize over all attachments currently held by the attachment manager model;
            // an empty list gives 0.
            foreach (AttachmentObj fileInfo in this._wpfSubPaneHost.DynamicModelAttachmentManager.Attachments)
                result += fileInfo.FileSize;

            // Two divisions by 1024 convert the summed FileSize values, read as bytes, to
            // megabytes. For example, 3145728 bytes gives 3.0.
            result = result / 1024 / 1024;

            return result;
        }
    }
}
