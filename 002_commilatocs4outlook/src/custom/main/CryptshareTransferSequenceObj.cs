/*
 * Runs one secure file transfer from an Outlook compose window. The constructor builds an API
 * client for the account's server and asks it for the policy on the recipients. It then fills the
 * transfer dialog model with accepted and declined recipients, sizes, limits and quick-connection
 * states. StartUpload copies the dialog choices into the transfer settings, saves and closes the
 * draft, can add a confidential-message EML as an extra attachment, registers the upload in the
 * shared transfer manager list and starts the asynchronous transfer. The upload callbacks then
 * update TransUplInfObj progress, handle files the server removed, and on completion send
 * notification mails and optional SMS passwords. The client, the pruned recipient lists, the RDO
 * copy of the mail and the byte totals are shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Cryptshare.API;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.sms.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using com.milato.cs4outlook.views;
using com.milato.cs4outlook.views.main;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;
using NLog;
using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// An instance made with the parameterless constructor has no client, dialog model or upload
    /// info. StartUpload and the policy helpers rely on the full constructor having run.
    /// </summary>
    public class CryptshareTransferSequenceObj
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the server URL taken from the account settings. Its only use is being handed to
        /// the API client.
        /// </summary>
        private CS4OutlookConnection _connection;
        /// <summary>
        /// Created once per instance and used for policy, password and transfer calls. StartUpload
        /// also stores it in TransUplInfObj.ClientReference and ListOfUploadClients, so it stays
        /// reachable after this object is gone.
        /// </summary>
        private Client _client;
        private ViewTransferSettings _viewTransSettings;
        private WindowTransferDialog _winTransDia;
        private string _host;
        private string _senderName;
        private string _senderPhone;
        private string _senderEmail;
        /// <summary>
        /// Starts as the caller's AllRecipients list. CheckPolicyRequirements replaces it with a
        /// lower-cased copy and removes declined addresses. Quick-state checks, address-book
        /// gathering and notification data all work from this pruned list.
        /// </summary>
        private List<string> _recipients;
        /// <summary>
        /// The caller's object itself, not a copy: the declined-address removal changes its TO, CC
        /// and BCC lists in place.
        /// </summary>
        private RecipientsTypeObj _recipientsTypeObj;
        /// <summary>
        /// Set in StartUpload and released in the finally block of UploadCompleteCallback.
        /// </summary>
        private Redemption.RDOMail _rdoMail = null;
        private Outlook.Inspector _inspector;
        private TransferSettingsObj _transSettingsObj;
        /// <summary>
        /// Static, so every instance shares it and the most recently constructed instance decides
        /// which form the error-60 path closes.
        /// </summary>
        private static InspectorSubpaneHost _form;
        /// <summary>
        /// EntryID of the draft after its second save; UploadCompleteCallback passes it to the
        /// notification mail sending.
        /// </summary>
        private string _originalMailItemId;
        /// <summary>
        /// Sum of FileSize over the active attachments, added up in StartUpload. The progress
        /// callback divides by it to get overall progress.
        /// </summary>
        private Double _bytesTotal = 0;
        /// <summary>
        /// Rebuilt from zero on every progress callback by summing BytesUploaded over all files.
        /// </summary>
        private Double _bytesUploaded = 0;
        public QuickRecoveryInformation RecoveryInformation { get; set; }
        public DynamicDataModelTransferDialog DynamicDataModelTransferDialog { get; }
        public WPFSubpaneHost WpfSubpaneHost { get; }
        public TransferUploadInfoObj TransUplInfObj { get; }
        public AccountSettingsObj AccSettingsObj { get; }
        public CryptshareTransferSequenceObj()
        {
        }

        /// <summary>
        /// Order matters here. Fields, connection, client and upload info are set up first, because
        /// CheckPolicyRequirements uses the client and writes PureQuickTransfer into
        /// TransUplInfObj. The policy check makes server round trips on the calling thread. When it
        /// closes the dialog and returns early, the constructor still finishes the remaining steps.
        /// </summary>
        public CryptshareTransferSequenceObj(AccountSettingsObj accSettingsObj, InspectorSubpaneHost form, DynamicDataModelTransferDialog dynamicDataModelTransferDialog, ObservableCollection<AttachmentObj> attachmentList, RecipientsTypeObj recipients, WindowTransferDialog winTransDia, TransferSettingsObj transSettingsObj, Outlook.Inspector inspector, int port = 80, int timeout = 15000)
        {
            log.Trace("Stating/Inititiating of CryptshareTransferSequenceObj...");
            _form = form;
            _transSettingsObj = transSettingsObj;
            _winTransDia = winTransDia;
            _inspector = inspector;
            AccSettingsObj = accSettingsObj;
            DynamicDataModelTransferDialog = dynamicDataModelTransferDialog;
            // The spinner stays visible until CheckPolicyRequirements reaches its end without an
            // early return or exception.
            DynamicDataModelTransferDialog.CircularProgressBarIsVisible = true;
            DynamicDataModelTransferDialog.Attachments = attachmentList;

            //Init base values
            _host = accSettingsObj.ServerUrl;
            WpfSubpaneHost = form.WPFSubPaneHost;

            _senderName = accSettingsObj.FullName;
            _senderPhone = accSettingsObj.SenderPhone;
            _senderEmail = accSettingsObj.EMailAddress;

            // ConvertAll in CheckPolicyRequirements builds a new list, so the caller's
            // AllRecipients list is not lower-cased. The TO, CC and BCC lists of recipients are
            // still pruned in place.
            _recipients = recipients.AllRecipients;
            _recipientsTypeObj = recipients;

            //Initiate CS4O connection object
            _connection = new CS4OutlookConnection(new WebServiceUri(_host));

            //Initiate API client with CS4O connection object
            string tempcaption = string.IsNullOrEmpty(AccSettingsObj.ResponsibleOutlookAccountSMTP) ? _senderEmail : AccSettingsObj.ResponsibleOutlookAccountSMTP;
            // The client store lives in ClientStoreLocation and is protected for the current user.
            // This is the same folder whose client.store file the error-60 branch deletes.
            _client = new Client(tempcaption, System.Globalization.CultureInfo.GetCultureInfo(PersistentDataModelUserSettings.Instance.UILanguage), _connection, PersistentDataModelUserSettings.Instance.ClientStoreLocation, ProtectionScope.CurrentUser);

            //Create a new transfer upload info object and save client connection
            TransUplInfObj = new TransferUploadInfoObj(Guid.NewGuid().ToString());

            CheckPolicyRequirements();

            // Runs after the policy check, so only addresses that survived pruning get
            // address-book entries. These entries feed the SMS password sending.
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature) GatherRecipientAddressBookEntries();
            RecoveryInformation = WpfSubpaneHost.DynamicModelAttachmentManager.RecoveryInformation;
        }

        #region Private Methods

        /// <summary>
        /// Makes one server verification call and reports whether activation is still required. The
        /// result fills RecoveryRequired in the policy wrapper.
        /// </summary>
        internal bool CheckQuickRecoveryRequiredState(IClient client)
        {
            return client.CheckVerification().ActivationRequired;
        }

        /// <summary>
        /// Asks the server which recipients are allowed and merges in classification white- and
        /// blacklist results. Declined addresses are removed from every recipient list, and the
        /// policy is re-requested for the rest. It closes the dialog when no recipients remain, or
        /// when there are no attachments and no confidential message is possible. Otherwise it
        /// fills sizes, the transfer limit and the quick states. Errors are reported on the UI
        /// thread via BeginInvoke, so the caller continues without waiting.
        /// </summary>
        private void CheckPolicyRequirements()
        {
            try
            {
                log.Trace("Start request policy from server...");
                // Lower-casing makes the accepted list show lower-case addresses. Distinct only
                // shapes the request array; _recipients itself keeps any repeats.
                _recipients = _recipients.ConvertAll(x => x.ToLower());
                Policy policy = _client.RequestPolicy((_recipients.Distinct(StringComparer.CurrentCultureIgnoreCase)).ToArray());
                log.Trace("Finished request policy from server.");

                // The dialog model binds to this wrapper, which carries the server policy plus the
                // recovery flag.
                var wrapperPolicyObj = new WrapperPolicyObj
                {
                    RecoveryRequired = CheckQuickRecoveryRequiredState(_client)
                };
                ObjectHelper.CopyProperties(policy, wrapperPolicyObj);
                DynamicDataModelTransferDialog.PolicyRuleDto = wrapperPolicyObj;

                // With classification on, the declined set is the union of server failures and
                // addresses failing the classification's white/blacklist. For example, a server
                // failure for one address plus a blacklist hit for another declines both.
                if (_transSettingsObj.IsClassificationEnabled())
                {
                    log.Trace("Add white and blacklists for classification...");
                    List<string> failedList;
                    if (wrapperPolicyObj.FailedEmailAddresses != null)
                        failedList = new List<string>(wrapperPolicyObj.FailedEmailAddresses);
                    else
                        failedList = new List<string>();

                    failedList.AddRange(ControllerEmailClassificationStatic.GetFaildRecipients(_recipients, _transSettingsObj.TransferClassification.RecipientWhiteList, _transSettingsObj.TransferClassification.RecipientBlackList));
                    wrapperPolicyObj.FailedEmailAddresses = failedList.ToArray();
                }

                if (wrapperPolicyObj.FailedEmailAddresses != null && wrapperPolicyObj.FailedEmailAddresses.Count > 0)
                {
                    log.Trace("SMTP-addresses NOT accepted:");
                    foreach (string add in wrapperPolicyObj.FailedEmailAddresses)
                    {
                        log.Trace("{0}", add);
                        _recipients.RemoveAll(x => x.Equals(add, StringComparison.OrdinalIgnoreCase));
                    }

                    foreach (string declRecipients in wrapperPolicyObj.FailedEmailAddresses)
                    {
                        DynamicDataModelTransferDialog.DeclinedRecipientList.Add(new RecipientObj(declRecipients));
                        _recipientsTypeObj.RecipientsTO.RemoveAll(x => x.Equals(declRecipients, StringComparison.OrdinalIgnoreCase));
                        _recipientsTypeObj.RecipientsCC.RemoveAll(x => x.Equals(declRecipients, StringComparison.OrdinalIgnoreCase));
                        _recipientsTypeObj.RecipientsBCC.RemoveAll(x => x.Equals(declRecipients, StringComparison.OrdinalIgnoreCase));
                    }
                }

                log.Trace("SMTP-addresses accepted:");
                foreach (string acceptedRecipients in _recipients)
                {
                    log.Trace("{0}", acceptedRecipients);
                    DynamicDataModelTransferDialog.AcceptedRecipientList.Add(new RecipientObj(acceptedRecipients));
                }

                // After pruning, the policy is requested again for the remaining recipients only,
                // so limits and flags reflect the accepted set.
                if (_recipients.Count > 0 && (wrapperPolicyObj.FailedEmailAddresses != null && wrapperPolicyObj.FailedEmailAddresses.Count > 0))
                {
                    policy = _client.RequestPolicy((_recipients).ToArray());
                    ObjectHelper.CopyProperties(policy, wrapperPolicyObj);
                    log.Trace("Finished request policy from server after clean declined recipients.");
                }
                else if (!(_recipients.Count > 0))
                {
                    string strList = "";
                    foreach (var el in wrapperPolicyObj.FailedEmailAddresses) strList += "\n" + el;
                    log.Trace("Finished request policy from server after found no recipients.");
                    MessageBox.Show(LanguageDictionary.Current.Translate<string>("NoRecipientsLeftMsgBox", "Text") + "\n" + strList, LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Error);
                    _winTransDia.Dispatcher.Invoke(() => _winTransDia.Close());
                    return;
                }

                // Both flags start from the server policy. When classification is active for this
                // run and a classification is selected, any value that classification sets
                // replaces the server's.
                bool encryptedMessageForced = wrapperPolicyObj.AllowConfidentialMessage;
                bool encryptedMessageForceEdit = wrapperPolicyObj.ForceConfidentialMessage;

                //Classification - Classification Policy Overwrite
                if (ControllerEmailClassificationStatic.IsClassificationActiveForThisRun())
                {
                    if (PersistentDataModelEmailClassification.Instance.SelectedClassification != null)
                    {
                        if (PersistentDataModelEmailClassification.Instance.SelectedClassification.EncryptedMessageForcedChangeable.HasValue)
                            encryptedMessageForced = PersistentDataModelEmailClassification.Instance.SelectedClassification.EncryptedMessageForcedChangeable.Value;

                        if (PersistentDataModelEmailClassification.Instance.SelectedClassification.EncryptedMessageForced.HasValue)
                            encryptedMessageForceEdit = PersistentDataModelEmailClassification.Instance.SelectedClassification.EncryptedMessageForced.Value;
                    }
                }

                // No attachments and neither flag true leaves nothing to transfer. Example: 0
                // attachments, AllowConfidentialMessage false and ForceConfidentialMessage false
                // shows the note and closes the dialog.
                if (DynamicDataModelTransferDialog.Attachments.Count <= 0 && (!encryptedMessageForced && !encryptedMessageForceEdit))
                {
                    log.Trace("Finished request policy from server after found no attachments and .");
                    _winTransDia.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(_winTransDia, LanguageDictionary.Current.Translate<string>("EncMsgCanNotBeForcedMsg", "Text"),
                            LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"),
                            MessageBoxButton.OK, MessageBoxImage.None);
                        _winTransDia.Close();
                    });
                    return;
                }

                // Sizes are added in megabytes to whatever CurrentTransferSize already holds;
                // 3,145,728 bytes adds 3.0. Every attachment is marked active, which later decides
                // whether StartUpload uploads it.
                foreach (AttachmentObj file in DynamicDataModelTransferDialog.Attachments)
                {
                    log.Trace("Start to calculate attachment size ...");
                    DynamicDataModelTransferDialog.CurrentTransferSize += file.FileSize / 1024d / 1024d;
                    log.Trace("Finished to calculate attachment size ({0} MB)", DynamicDataModelTransferDialog.CurrentTransferSize);
                    file.IsActive = true;
                }

                // The transfer limit is taken from the wrapper, which holds the second policy
                // response whenever a re-request happened.
                if (policy != null)
                {
                    DynamicDataModelTransferDialog.AllowedTransferSize = wrapperPolicyObj.TransferLimit;
                    log.Trace("Max. transfer size allowed: {0} MB", DynamicDataModelTransferDialog.AllowedTransferSize);
                }

                SetUserQuickConnectionState(wrapperPolicyObj);

                DynamicDataModelTransferDialog.CircularProgressBarIsVisible = false;
            }
            catch (CryptshareException ex)
            {
                // For error code 60, the stored client.store file is deleted. Then, on the UI
                // thread, the dialog and form close and the send button handler runs again, so the
                // flow restarts with a fresh client store.
                if (ex.Code == 60)
                {
                    var clientPath = Path.Combine(PersistentDataModelUserSettings.Instance.ClientStoreLocation, "client.store");
                    if (File.Exists(clientPath)) File.Delete(clientPath);

                    WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        _winTransDia.Close();
                        _form.Close();
                        ControllerMailInspectorStatic.SendWithCryptshareButtonPressed(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector, null);
                    }));
                }
                else
                {
                    // Any other API error goes to the common exception handler with the
                    // accepted-addresses description, queued on the UI dispatcher.
                    WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        ControllerExceptionsStatic.ProcessException(ex, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionCheckAcceptedAddresses", "Text"));
                    }));
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to check policy requirements!");
                WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ControllerExceptionsStatic.ProcessException(ex, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionCheckAcceptedAddresses", "Text"));
                }));
            }
        }

        /// <summary>
        /// Queries quick-connection states only when quick mode is not disabled or the user may
        /// change it. The query uses a separate client from GenerateClient. PureQuickTransfer is
        /// true when every returned state is Active; LINQ All also gives true for an empty result.
        /// </summary>
        internal void SetUserQuickConnectionState(WrapperPolicyObj prEclObj)
        {
            log.Trace("Start to set user quick connection state...");
            if (prEclObj.QuickMode != QuickMode.Disabled || prEclObj.QuickModeChangeable)
            {
                DynamicDataModelTransferDialog
                        .QuickConnectionUserStates =
                    ControllerServerIOStatic.CheckQuickConnectionStates(
                        ControllerServerIOStatic.GenerateClient(AccSettingsObj), _recipients);
                TransUplInfObj.PureQuickTransfer = DynamicDataModelTransferDialog.QuickConnectionUserStates.All(
                    x => x.Value == QuickConnectionState.Active);
            }
        }

        /// <summary>
        /// Builds one address-book entry per accepted recipient of the current mail, taking the
        /// first first name, first last name and the phone numbers. Entries are de-duplicated by
        /// SMTP address, ignoring case. If anything throws, the partly built list is discarded and
        /// replaced by bare entries holding only the SMTP address of each accepted recipient.
        /// Either way the list is linked to the dialog model, and the spinner shown at the start is
        /// hidden in finally.
        /// </summary>
        private void GatherRecipientAddressBookEntries()
        {
            log.Trace("Start to gather recipent adress book entires...");
            WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
            {
                _winTransDia.cpBar.Visibility = Visibility.Visible;
            }));

            try
            {
                // When the inspector shows something other than a MailItem, nothing is added, but
                // the list is still linked to the dialog model below.
                if (_inspector.CurrentItem is Outlook.MailItem)
                {
                    var mailItem = _inspector.CurrentItem as Outlook.MailItem;

                    var listOfRecipientsAddressEntries = EmailDataHelper
                        .GetAllRecipientAddressEntriesFormOutlookMail(mailItem)
                        .Select(x => x.Item2).ToList();

                    foreach (var addressEntry in listOfRecipientsAddressEntries)
                    {
                        var result = ResolveAddressHelper.GetSummaryOfAllAddressBookEntriesBySmtpAddress(addressEntry);
                        // When the lookup finds no SMTP address, the entry's own Address is used
                        // so the recipient can still be matched.
                        if (result.SmtpAddress == null)
                            result.SmtpAddress = addressEntry.Address;
                        log.Trace("Found adress '" + result.SmtpAddress + "'");

                        // Only addresses still in the pruned _recipients list are kept, so
                        // declined recipients get no entry.
                        if (_recipients.Any(x => x.Equals(result.SmtpAddress, StringComparison.OrdinalIgnoreCase)))
                        {
                            var recipientAddressObj = new RecipientAddressBookEntryWrapperObj
                            {
                                SmtpAddress = result.SmtpAddress,
                                FirstName = result.ListFirstNames.Count > 0 ? result.ListFirstNames[0] : "",
                                Name = result.ListLastNames.Count > 0 ? result.ListLastNames[0] : "",
                                ListOfTelephoneNumbers =
                                    result.ListOfTelephoneNumbers.ToList() != null
                                        ? result.ListOfTelephoneNumbers.ToList()
                                        : null
                            };

                            if (!TransUplInfObj.RecipientListAddressBookEntries.Any(x =>
                                x.SmtpAddress.Equals(recipientAddressObj.SmtpAddress, StringComparison.InvariantCultureIgnoreCase)))
                                TransUplInfObj.RecipientListAddressBookEntries.Add(recipientAddressObj);
                        }

                        // Each address entry is a COM object, so it is released inside the loop
                        // once it has been used.
                        if (addressEntry != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(addressEntry);
                    }
                }
                _winTransDia.DynamicDataModelTransferDialog.RecipientListAddressBookEntryReference = TransUplInfObj.RecipientListAddressBookEntries;
            }
            catch (Exception exception)
            {
                log.Warn(exception);
                TransUplInfObj.RecipientListAddressBookEntries.Clear();
                foreach (var rec in _recipients)
                {
                    var recipientAddressObj = new RecipientAddressBookEntryWrapperObj()
                    {
                        SmtpAddress = rec
                    };
                    TransUplInfObj.RecipientListAddressBookEntries.Add(recipientAddressObj);
                }

                _winTransDia.DynamicDataModelTransferDialog.RecipientListAddressBookEntryReference = TransUplInfObj.RecipientListAddressBookEntries;
            }
            finally
            {
                WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                {
                    _winTransDia.cpBar.Visibility = Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// Makes two server calls: first the password policy, then a generated password requested
        /// with that policy's MinimumLength. StartUpload falls back to this when classification is
        /// active and the dialog has no generated password.
        /// </summary>
        public String GetServerGeneratedPassword()
        {
            log.Trace("Started to fet server generated password ...");
            var serverPolicy = _client.RequestPasswordPolicy();
            log.Trace("Finished to get server generated password.");
            return _client.RequestGeneratedPassword(serverPolicy.MinimumLength);
        }

        /// <summary>
        /// Passes the password to the server check and returns its result unchanged, logging it.
        /// </summary>
        public PasswordCheckResult CheckPasswordSecurity(String password)
        {
            log.Trace("Started to check password security ...");
            var passwordCheckResult = _client.CheckPassword(password);
            log.Trace("Finished to check password security. ({0})", passwordCheckResult);
            return passwordCheckResult;
        }

        /// <summary>
        /// Single server call; GetServerGeneratedPassword makes the same request itself.
        /// </summary>
        public PasswordPolicy GetPasswordPolicy()
        {
            log.Trace("Started to get password policy ...");
            var passwordPolicy = _client.RequestPasswordPolicy();
            log.Trace("Finished to get password policy.");
            return passwordPolicy;
        }
        #endregion Private Methods

        /// <summary>
        /// Reads the dialog controls into the transfer settings and saves the draft, checking for
        /// leftover attachments and earlier cancels. It then closes the inspector and builds the
        /// Transfer (recipients, files, texts, expiry, password) before registering the upload and
        /// starting it asynchronously. The date picker and checkboxes are read with .Value, so a
        /// null there throws and the general catch reports it. The COM references are released in
        /// finally on every exit, including the user's No answer.
        /// </summary>
        public void StartUpload(ObservableCollection<AttachmentObj> attachmentList, ObservableCollection<RecipientObj> recipientsList, ViewTransferSettings viewTransSettings)
        {
            log.Trace("Started start upload ...");

            // With the quick toggle on and quick verification not yet enabled, verification is
            // enabled first through a separate generated client.
            if (!WpfSubpaneHost.DynamicModelAttachmentManager.IsVerificationQuickEnabled && viewTransSettings.tbQuickActivated.IsChecked.Value) ControllerServerIOStatic.EnableVerificationForQuick(ControllerServerIOStatic.GenerateClient(AccSettingsObj));

            _viewTransSettings = viewTransSettings;
            _transSettingsObj.DateRetentionPeriod = _viewTransSettings.dpRetentionPeriod.SelectedDate.Value;
            _transSettingsObj.RecipientLang = (string)_viewTransSettings.cbRecipientLanguage.SelectedValue;
            TransUplInfObj.RecipientLanguage = _transSettingsObj.RecipientLang;
            _transSettingsObj.EncryptMessage = _viewTransSettings.cbEncryptMessage.IsChecked.Value;
            _transSettingsObj.EncryptSubject = _viewTransSettings.cbEncryptSubject.IsChecked.Value;
            _transSettingsObj.NotifyAboutDownload = _viewTransSettings.cbNotifyAboutDownload.IsChecked.Value;
            if (_viewTransSettings.cbShowAttachmentNames.IsChecked.Value)
            {
                _transSettingsObj.ShowNameOfAttachments = true;
                TransUplInfObj.ShowFileNamesInNotificationEmail = true;
            }
            else
            {
                _transSettingsObj.ShowNameOfAttachments = false;
                TransUplInfObj.ShowFileNamesInNotificationEmail = false;
            }
            _transSettingsObj.ShowZipContent = _viewTransSettings.cbShowZipContent.IsChecked.Value;
            // The password option comes from the last saved transfer settings, not from a control
            // of this dialog.
            _transSettingsObj.PasswordOption = PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption;
            // SMS delivery of the password requires the checkbox and that the transfer is not both
            // quick and purely quick. Example: QuickTransfer true and PureQuickTransfer true gives
            // false whatever the checkbox says.
            _transSettingsObj.SendPasswordViaSmsGateway = (!TransUplInfObj.QuickTransfer || !TransUplInfObj.PureQuickTransfer) && _viewTransSettings.viewPasswordInput.cbUseSmsGatewayGeneratedPassword.IsChecked.Value;

            Outlook.Inspector tempInspector = null;
            Outlook.MailItem item = null;
            Outlook.UserProperty uprop = null;

            try
            {
                tempInspector = _inspector;
                item = tempInspector.CurrentItem as Outlook.MailItem;
                // Saving first makes the attachment check below see the current state of the
                // draft.
                item.Save();
                // Any attachments that are still on the mail are listed to the user. Answering No
                // returns here, before anything is registered or uploaded.
                List<string> failedList = EmailDataHelper.HasOutlookMailNonEmbeddedAttachments(item);
                if (failedList.Count > 0)
                {
                    log.Trace("Attachment were not deleted! Show warning box and return.");

                    var builder = new StringBuilder();
                    foreach (var el in failedList) builder.Append(el + "\n");
                    var result = MessageBox.Show(string.Format(LanguageDictionary.Current.Translate<string>("SomeAttachmentsWereNotDeletedMsg", "Text"), builder), LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.YesNo, MessageBoxImage.Warning);

                    if (result == MessageBoxResult.No)
                        return;
                }

                // When the mail was cancelled before, the first upload in the shared list with
                // that cancel ID is removed, so it is not listed twice.
                var cancelId = EmailDataHelper.GetCancelId(item.EntryID);
                if (cancelId != null)
                {
                    log.Trace("EmailItem was canceled before (CancelID: " + cancelId + "). Remove from upload...");
                    for (var i = 0; i < DynamicDataModelTransferManagerList.Instance.ListOfUploads.Count; i++)
                    {
                        TransferUploadInfoObj curTuiObj = DynamicDataModelTransferManagerList.Instance.ListOfUploads[i];
                        if (curTuiObj.UploadID == cancelId)
                        {
                            DynamicDataModelTransferManagerList.Instance.ListOfUploads.Remove(curTuiObj);
                            break;
                        }
                    }
                }

                TransUplInfObj.Subject = item.Subject != null ? item.Subject : "";
                TransUplInfObj.AttachmentList = attachmentList;
                // FolderPath is taken from the first attachment whose path contains "CS4O-Temp";
                // if none does, it stays unset.
                foreach (var tui in attachmentList)
                    if (tui.FilePath.Contains("CS4O-Temp"))
                    {
                        TransUplInfObj.FolderPath = Path.GetDirectoryName(tui.FilePath);
                        break;
                    }
                String senderSMTPAddress = EmailDataHelper.ExtractSenderSmtpAddress(item);
                _rdoMail = RedemptionHelper.GetRDOmailFromOutlookMail(item, null);
                // For mail sent on behalf of someone, the name of the account's current user is
                // kept as the delegation sender name.
                if (!String.IsNullOrEmpty(item.SentOnBehalfOfName))
                    TransUplInfObj.DelegationMailboxSenderName = item.SendUsingAccount.CurrentUser.Name;
                TransUplInfObj.RecipientsTO = _recipientsTypeObj.RecipientsTO;
                TransUplInfObj.RecipientsCC = _recipientsTypeObj.RecipientsCC;
                TransUplInfObj.RecipientsBCC = _recipientsTypeObj.RecipientsBCC;
                var mail = _rdoMail.Recipients;
                // Second save, after which the EntryID is read. This ID keys ListOfUploadClients,
                // the CS4OPROPS property and the notification sending.
                item.Save();
                TransUplInfObj.DraftMessageEntryID = item.EntryID;
                _originalMailItemId = item.EntryID;

                // The inspector is closed with saving, with the per-mail events unhooked so the close
                // handler does not ask about the draft. After this, item is only used for reading
                // its Subject and Body.
                AddinModuleEvents.Instance.OutlookItemEvents?.RemoveConnection();
                item.Close(Outlook.OlInspectorClose.olSave);

                // Both sender values fall back: the RDO copy takes the extracted address when it
                // has none, and the upload info uses the account's address when the extracted one
                // is not a valid SMTP address.
                if (string.IsNullOrEmpty(_rdoMail.SenderEmailAddress)) _rdoMail.SenderEmailAddress = senderSMTPAddress;
                if (StringHelper.IsValidSmtpAddress(senderSMTPAddress))
                    TransUplInfObj.SenderSmtpAddress = senderSMTPAddress;
                else
                    TransUplInfObj.SenderSmtpAddress = _senderEmail;

                TransUplInfObj.SentOnBehalfSmtpAddress = EmailDataHelper.ExtractSentOnBehalfSmtpAddress(_rdoMail);

                log.Trace("Sender SMTP address: {0}", senderSMTPAddress);
                log.Trace("Encrypted message activated: {0}", _transSettingsObj.EncryptMessage);
                // With an encrypted message, a confidential message is built in the sender's
                // Drafts folder and saved as an EML in temp. The EML is added to attachmentList
                // and the Drafts copy is deleted. Delegation defaults to SendOnBehalfOf when a
                // sent-on-behalf address exists and the account sets no type. A failure is
                // reported and the upload continues without the EML.
                if (_transSettingsObj.EncryptMessage)
                {
                    try
                    {
                        DelegationType delegationType = DelegationType.None;
                        if (!String.IsNullOrEmpty(TransUplInfObj.SentOnBehalfSmtpAddress))
                        {
                            delegationType = (AccSettingsObj.SendOnBehalfDelegationType ?? DelegationType.SendOnBehalfOf);
                        }
                        RDOFolder draftFolder = RedemptionHelper.GetDefaultFolderFromSmtpAddress(senderSMTPAddress, rdoDefaultFolders.olFolderDrafts);
                        RDOMail confidentialMessage = ConfidentialMessageHelper.CreateConfidentialMessage(draftFolder
                            , _rdoMail, delegationType, TransUplInfObj, _transSettingsObj, attachmentList, PersistentDataModelUserSettings.Instance.UserAccounts);
                        attachmentList.Add(new AttachmentObj(RedemptionHelper.SaveEmlToTemp(confidentialMessage, _transSettingsObj)));
                        RedemptionHelper.DeleteMailItem(confidentialMessage.EntryID);
                    }
                    catch (Exception exception)
                    {
                        ControllerExceptionsStatic.ProcessException(exception, "Something went wrong while trying to create the encrypted message.");
                    }
                }

                WpfSubpaneHost.DynamicModelAttachmentManager.IsSent = true;
                var recipientsListRedux = new List<string>();
                //Ensure no duplicate recipients
                foreach (var recipientEntry in recipientsList)
                {
                    if (!recipientsListRedux.Contains(recipientEntry.EmailAddress))
                        recipientsListRedux.Add(recipientEntry.EmailAddress);
                }

                log.Trace("Start to active attachment list ...");
                List<string> logList = new List<string>();
                // Only active files are uploaded. Each is inserted at the front of FileList, so
                // its order is the reverse of attachmentList, and is indexed by file name in
                // FileListUpdate for the progress callback.
                foreach (AttachmentObj file in attachmentList)
                {
                    if (file.IsActive)
                    {
                        TransferUploadFileInfoObj tufiObj = new TransferUploadFileInfoObj(file.FileName, file.FileName, file.FileSize);
                        TransUplInfObj.FileList.Insert(0, tufiObj);
                        TransUplInfObj.FileListUpdate.Add(file.FileName, tufiObj);
                        _bytesTotal += file.FileSize;
                        log.Trace("{0}", file.FilePath);
                        logList.Add(file.FilePath);
                    }
                }

                // Both thresholds are per-account values in megabytes, and -1 turns a threshold
                // off. When the server maximum is exceeded, attachments are left out of the sent
                // item, with a note unless suppressed. Otherwise exceeding the prompt size asks
                // the user, and No leaves them out. Example: maximum 20 and total 25 MB leaves
                // them out; maximum 20, prompt 10 and total 15 MB asks.
                int promtSize = DynamicDataModelSettings.Instance.GetDictValue<int>(_senderEmail, "keepOutgoingAttachmentSizePrompt");
                int serverSize = DynamicDataModelSettings.Instance.GetDictValue<int>(_senderEmail, "keepOutgoingAttachmentSizeMax");
                _transSettingsObj.AddAttachmentToSentItem = true;
                if (serverSize != -1)
                {
                    Double attachmentSentSize = _bytesTotal / 1024d / 1024d;
                    if (serverSize < attachmentSentSize)
                    {
                        log.Trace(string.Format("Attachments are to big ({0} MB). Skip attachements...", attachmentSentSize));
                        if (!PersistentDataModelUserSettings.Instance.SuppressSentSizeWarning) MessageBox.Show(String.Format(LanguageDictionary.Current.Translate<string>("AttachmentManagerImportOversize", "Text"), attachmentSentSize.ToString("0.0"), serverSize.ToString("0.0")), LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Information);
                        _transSettingsObj.AddAttachmentToSentItem = false;
                    }
                    else
                    {
                        if (promtSize != -1 && promtSize < attachmentSentSize)
                        {
                            log.Trace(string.Format("Attachments are bigger then promt size (promtSize: {0} MB | size: {1} MB). Skip attachements...", promtSize, attachmentSentSize));
                            if (MessageBox.Show(String.Format(LanguageDictionary.Current.Translate<string>("AttachmentManagerImportPromtsize", "Text"), attachmentSentSize.ToString("0.0")), LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                            {
                                _transSettingsObj.AddAttachmentToSentItem = false;
                            }
                        }
                    }
                }
                else
                {
                    if (promtSize != -1)
                    {
                        Double attachmentSentSize = _bytesTotal / 1024d / 1024d;
                        if (promtSize < attachmentSentSize)
                        {
                            log.Trace(string.Format("Attachments are bigger then promt size (promtSize: {0} MB | size: {1} MB). Skip attachements...", promtSize, attachmentSentSize));
                            if (MessageBox.Show(String.Format(LanguageDictionary.Current.Translate<string>("AttachmentManagerImportPromtsize", "Text"), attachmentSentSize.ToString("0.0")), LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                            {
                                _transSettingsObj.AddAttachmentToSentItem = false;
                            }
                        }
                    }
                }

                log.Trace("Add attachment to sent item: {0}", _transSettingsObj.AddAttachmentToSentItem);

                log.Trace("Started to show transfermanager ...");
                ControllerTransferManagerStatic.ShowTransManager(1, false);
                log.Trace("Finished to show transfermanager.");

                log.Trace("Started to add upload item to list of uploads ...");
                // Inserted at index 0, so the newest upload is first in the transfer manager list.
                DynamicDataModelTransferManagerList.Instance.ListOfUploads.Insert(0, TransUplInfObj);
                log.Trace("Finished to add upload item to list of uploads.");

                TransUplInfObj.SentDateStart = DateTime.Now;
                log.Trace("Sent date: {0}", TransUplInfObj.SentDateStart);

                TransUplInfObj.InProgress = true;
                TransUplInfObj.AvailableToDate = _transSettingsObj.DateRetentionPeriod;
                TransUplInfObj.ClientReference = _client;
                TransUplInfObj.ServerUrl = _client.ServerUrl;
                // The password counts as not logged unless the per-account storePasswords setting
                // is true.
                TransUplInfObj.TransferPasswordIsNotLogged = !DynamicDataModelSettings.Instance.GetDictValue<bool>(_senderEmail, "storePasswords");

                var transfer = new Transfer();
                log.Trace("Sender name: {0}", _senderName);
                log.Trace("Sender phone: {0}", _senderPhone);
                log.Trace("Notify about download: {0}", _transSettingsObj.NotifyAboutDownload);
                log.Trace("Expiration date: {0}", _transSettingsObj.DateRetentionPeriod);
                log.Trace("Recipient language: {0}", _transSettingsObj.RecipientLang);
                log.Trace("Show name of attachments: {0}", _transSettingsObj.ShowNameOfAttachments);
                log.Trace("Show zip content: {0}", _transSettingsObj.ShowZipContent);
                log.Trace("Password mode: {0}", _transSettingsObj.PasswordOption.ToString());

                var recipient = new List<Recipient>();
                foreach (var rec in recipientsListRedux)
                {
                    // Every de-duplicated recipient gets the same quick flag: the state of the
                    // quick toggle.
                    TransUplInfObj.QuickEnabledRecipients.Add(rec, viewTransSettings.tbQuickActivated.IsChecked.Value);
                    recipient.Add(new Recipient(rec, viewTransSettings.tbQuickActivated.IsChecked.Value));
                }

                // The trailing comment is marked as pointing to the transfer log file.
                transfer.Recipients = recipient; // --> transferlog file
                transfer.SenderName = _senderName;
                transfer.SenderPhone = _senderPhone;
                transfer.InformAboutDownload = _transSettingsObj.NotifyAboutDownload;
                transfer.Files = logList;
                transfer.RecipientLanguage = System.Globalization.CultureInfo.CreateSpecificCulture(_transSettingsObj.RecipientLang);
                // The server is told not to send mails itself; notification mails go out from
                // UploadCompleteCallback through EmailFactory.
                transfer.SendEmails = false;
                transfer.ShowFilenames = _transSettingsObj.ShowNameOfAttachments;
                // The classification ID is the label followed by the hex colour string; a label
                // "Internal" with colour "FF0000" gives "InternalFF0000".
                if (_transSettingsObj.IsClassificationEnabled()) transfer.ClassificationId = _transSettingsObj.TransferClassification.Label + _transSettingsObj.TransferClassification.ClassificationHexColor;

                // The chosen expiry date is adjusted by the difference between server time,
                // fetched with a separate client, and local time.
                DateTime dateTimeNow = TimeHelper.CalculateTimeDifferenceOfServerAndClient(_transSettingsObj.DateRetentionPeriod
                    , ControllerServerIOStatic.GetServerTime(ControllerServerIOStatic.GenerateClient(AccSettingsObj))
                    , DateTime.Now);
                transfer.ExpirationDate = dateTimeNow;
                log.Trace("Expiration date after server client time zone validation: {0}", transfer.ExpirationDate);

                // With encryption, the body goes into the confidential message and the open
                // message gets a translated placeholder text. An encrypted subject is replaced by
                // the recipient-language translation, or by "Confidential Message" when that
                // lookup throws. Without encryption, subject and body are sent as they are.
                if (_transSettingsObj.EncryptMessage)
                {
                    transfer.ConfidentialMessage = item.Body;
                    transfer.Message = LanguageDictionary.Current.Translate<string>("BodyServerLogText", "Text");
                    if (_transSettingsObj.EncryptSubject)
                    {
                        transfer.ConfidentialSubject = item.Subject;
                        try
                        {
                            transfer.Subject = ConstantsModel.TRANSLATION_ENCRYPTED_SUBJECT[_transSettingsObj.RecipientLang];
                        }
                        catch (Exception)
                        {
                            transfer.Subject = "Confidential Message";
                        }
                    }
                    else
                    {
                        transfer.Subject = item.Subject;
                        transfer.ConfidentialSubject = item.Subject;
                    }
                }
                else
                {
                    transfer.Subject = item.Subject;
                    transfer.Message = item.Body;
                }

                log.Trace("Finished start upload background-worker.");

                TransUplInfObj.ShowNoPasswordHint = false;
                // A null state map makes this false. A present but empty map makes All true.
                bool allUsersCanSendQuick = DynamicDataModelTransferDialog.QuickConnectionUserStates != null && DynamicDataModelTransferDialog.QuickConnectionUserStates.All(x => x.Value == QuickConnectionState.Active);
                // A generated password is used when chosen, or when every user is Active and every
                // recipient is quick-enabled. Example: option Own, all three recipients Active and
                // the quick toggle on still yields a generated password.
                bool useGeneratedPassword = _transSettingsObj.PasswordOption == PasswordOptions.Generated || (allUsersCanSendQuick && TransUplInfObj.QuickEnabledRecipients.All(x => x.Value));

                if (useGeneratedPassword)
                {
                    transfer.PasswordMode = PasswordMode.Generated;
                    transfer.Password = viewTransSettings.DynamicDataModelPasswortInput.ServerGeneratedPassword;
                    // With classification active and no password generated in the dialog, one is
                    // fetched from the server here, so the transfer does not start with a null
                    // password.
                    if (ControllerEmailClassificationStatic.IsClassificationActiveForThisRun() && viewTransSettings.DynamicDataModelPasswortInput.ServerGeneratedPassword == null)
                    {
                        transfer.Password = GetServerGeneratedPassword();
                    }
                    TransUplInfObj.PasswordBased = true;
                }
                else if (_transSettingsObj.PasswordOption == PasswordOptions.None)
                {
                    transfer.PasswordMode = PasswordMode.NoPassword;
                    if (DynamicDataModelSettings.Instance.GetDictValue<bool>(_senderEmail, "storePasswords"))
                    {
                        TransUplInfObj.TransferPasswordIsNotLogged = true;
                        TransUplInfObj.ShowNoPasswordHint = true;
                    }
                    TransUplInfObj.PasswordBased = false;
                }
                else if (_transSettingsObj.PasswordOption == PasswordOptions.Own)
                {
                    transfer.Password = viewTransSettings.viewPasswordInput.pbFirstPassword.Password;
                    transfer.PasswordMode = PasswordMode.Manual;
                }

                // A non-empty password is kept only in encrypted form. The key is derived by
                // GenerateHashWithSalt from the shared AlphaNumericSequence.
                if (!string.IsNullOrEmpty(transfer.Password))
                    TransUplInfObj.TransferPassword = EncryptionHelper.EncryptMessage(
                        transfer.Password,
                        EncryptionHelper.GenerateHashWithSalt(DynamicDataModelTransferManagerList.Instance.AlphaNumericSequence, "SALT_PLACEHOLDER"));

                if (ControllerEmailClassificationStatic.IsClassificationActiveForThisRun())
                {
                    TransUplInfObj.ClassificationLabel = PersistentDataModelEmailClassification.Instance.SelectedClassification.Label;
                    TransUplInfObj.ClassificationColorID = PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId;
                }

                // History is saved before the transfer starts, so the entry exists even when the
                // upload is later interrupted.
                ControllerSystemIOStatic.SaveTransferHistory();

                // Any earlier entry for the same draft ID is replaced, keeping one client per
                // draft.
                if (DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.ContainsKey(TransUplInfObj.DraftMessageEntryID)) DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Remove(TransUplInfObj.DraftMessageEntryID);
                DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Add(TransUplInfObj.DraftMessageEntryID, new Tuple<TransferUploadInfoObj, Client>(TransUplInfObj, _client));

                // Marks the draft with a ';'-separated attachment list; UploadCompleteCallback
                // removes it once the upload succeeds.
                AddAttachmentListToDraft(attachmentList, TransUplInfObj.DraftMessageEntryID);

                // Starts the transfer and returns. Progress, file-finished, complete and
                // interrupted events arrive later through the callbacks below.
                _client.BeginTransfer(transfer, UploadProgressChangedCallback, UploadCompleteCallback,
                    UploadInterruptedCallback, null, 3000, UploadFilesFinishedCallback);
            }
            catch (System.IO.IOException ioEx)
            {
                ControllerExceptionsStatic.ProcessException(ioEx, null);
            }
            catch (Exception ex)
            {
                ControllerExceptionsStatic.ProcessException(ex, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionStartUpload", "Text"));
            }
            finally
            {
                if (uprop != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(uprop);
                if (_inspector != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_inspector);
                if (item != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
                if (tempInspector != null && !ReferenceEquals(tempInspector, _inspector)) System.Runtime.InteropServices.Marshal.ReleaseComObject(tempInspector);
            }
        }

        /// <summary>
        /// Finds the draft by EntryID and writes the attachment list into its CS4OPROPS property.
        /// When the draft cannot be found, only a log entry is written.
        /// </summary>
        private void AddAttachmentListToDraft(ObservableCollection<AttachmentObj> attachmentList, string draftEntryId)
        {
            log.Info("Start to add attachment list to draft...");
            Outlook.MailItem draftItem = EmailDataHelper.GetMailItemById(draftEntryId);
            if (draftItem != null)
            {
                EmailDataHelper.AddCS4OPROPS(draftItem, "CS4OPROPS", attachmentList.GetDelimitedList(';'));
            }
            else
            {
                log.Info("Found no draft mail item. Delimited attachment list will not be added.");
            }
        }

        /// <summary>
        /// Per-file percent is 100 divided by total/uploaded; 5 MB of a 20 MB file gives 100 / 4 =
        /// 25. Overall percent repeats this with the summed BytesUploaded of every file against
        /// _bytesTotal. Any exception, such as a file name missing from FileListUpdate, is only
        /// logged.
        /// </summary>
        private void UploadProgressChangedCallback(string currentFileNo, string currentFileName, double bytesUploaded, double bytesTotal, long bytesPerSecond)
        {
            try
            {
                TransUplInfObj.FileListUpdate[currentFileName].CurrentProgress = 100 / (bytesTotal / bytesUploaded);
                TransUplInfObj.FileListUpdate[currentFileName].BytesUploaded = bytesUploaded;
                TransUplInfObj.FileListUpdate[currentFileName].KbPerSecond = bytesPerSecond;

                _bytesUploaded = 0;
                foreach (var el in TransUplInfObj.FileList)
                {
                    _bytesUploaded += el.BytesUploaded;
                }
                TransUplInfObj.CurrentProgress = 100 / (_bytesTotal / _bytesUploaded);

                log.Trace("Upload progress changed callback (fileNo: {0}| fileName: {1}| progress: {2}| KBps: {3})", currentFileNo, currentFileName, TransUplInfObj.FileListUpdate[currentFileName].CurrentProgress, bytesPerSecond);
            }
            catch (Exception exception)
            {
                log.Error(exception, "Failed to upload progress changed callback!");
            }
        }
        /// <summary>
        /// All bytes are sent, but the server still has to process the transfer, so the state moves
        /// from InProgress to ProcessingOnServer.
        /// </summary>
        private void UploadFilesFinishedCallback()
        {
            log.Trace("Upload files finished callback.");
            TransUplInfObj.InProgress = false;
            TransUplInfObj.ProcessingOnServer = true;
        }

        /// <summary>
        /// First checks the server's error object for removed files. If all files were removed it
        /// cancels; if some were, it flags the upload for a user decision and opens the dialog. It
        /// then merges the mappings, marks the upload complete and saves history before sending
        /// notifications on the UI thread. If the SMS feature applies, it also sends passwords by
        /// SMS. The RDO mail copy is released in finally on every path, including the cancel
        /// return.
        /// </summary>
        private void UploadCompleteCallback(IDictionary<string, string> urlMappings, IDictionary<string, string> smtpMappings, string serverGenPassword, Cryptshare.API.TransferError transferError, string trackingID)
        {
            try
            {
                log.Trace("Started to upload complete callback.");
                TransUplInfObj.ProcessingOnServer = false;

                log.Trace("Started to check transfer error object ...");
                if (transferError != null)
                {
                    // The removal branch runs only when the server dropped files in pre-processing
                    // or archiving, or dropped all of them.
                    if ((transferError.PreProcessingRemovedFiles != null && transferError.PreProcessingRemovedFiles.Count > 0) ||
                        (transferError.FailedArchivingRemoved != null && transferError.FailedArchivingRemoved.Count > 0) ||
                        transferError.AllFilesRemoved)
                    {
                        var cancelTransfer = false;
                        if (transferError.PreProcessingRemovedFiles?.Count > 0)
                        {
                            foreach (var removedFile in transferError.PreProcessingRemovedFiles)
                            {
                                var fileProcessingOutput = transferError.PreProcessingOutputs.Where(fileOutput => fileOutput.TransferFileName == removedFile).FirstOrDefault();
                                // When no pre-processor output exists for a removed file, a fixed
                                // explanatory text is recorded in its place.
                                if (fileProcessingOutput?.PreProcessingOutput == null) fileProcessingOutput = new Cryptshare.API.PreProcessingOutputInfo(removedFile, "Pre-Processor has exited without producing an output.");
                                TransUplInfObj.ErrorStatus.AddRemovedFile(fileProcessingOutput.TransferFileName, RemovalReason.Preprocessing, fileProcessingOutput.PreProcessingOutput);
                                log.Info($"File {fileProcessingOutput.TransferFileName} was removed by the pre-processor. Additional information: {fileProcessingOutput.PreProcessingOutput}");
                            }
                        }
                        if (transferError.FailedArchivingRemoved?.Count > 0)
                        {
                            foreach (var removedFile in transferError.FailedArchivingRemoved)
                            {
                                TransUplInfObj.ErrorStatus.AddRemovedFile(removedFile, RemovalReason.Archival, null);
                                log.Warn($"File {removedFile} was removed from the transfer by the server because of an archiving problem.");
                            }
                        }
                        // All files removed cancels the transfer. Partial removal sets
                        // PendingUserInput and the transfer goes on. The dialog and the transfer
                        // manager item are opened on the UI thread in both cases.
                        if (transferError.AllFilesRemoved)
                        {
                            TransUplInfObj.ErrorState = UploadErrorState.AllFilesRemoved;
                            log.Warn("All files were removed; cancelling transfer...");
                            cancelTransfer = true;
                        }
                        else
                        {
                            TransUplInfObj.ErrorState = UploadErrorState.PendingUserInput;
                            log.Warn("Some files were removed; user decision is pending.");
                        }

                        WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            PreprocessingFileDialogHelper.ShowPreprocessingRemovedFilesDialog(TransUplInfObj, _client);
                            var explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                            var explorerSubpaneHost = AddinModule.CurrentInstance.adxOlFormsCollection_mailExplorer.GetForm(explorer) as ExplorerSubpaneHost;
                            ControllerTransferManagerStatic.OpenUploadProgressItemByTransferId(TransUplInfObj.TrackingId, explorerSubpaneHost.WPFSubpaneHostExplorer);
                        }));
                        // On cancel, the upload is marked cancelled, no longer in progress, and
                        // its client entry is dropped from the shared map before returning.
                        if (cancelTransfer)
                        {
                            log.Warn("Canceled the transfer!");
                            TransUplInfObj.Canceled = true;
                            TransUplInfObj.InProgress = false;
                            DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Remove(TransUplInfObj.DraftMessageEntryID);
                            return;
                        }
                    }
                }
                log.Trace("No critical/transfer-cancelling errors on server side detected.");
                log.Trace("Finished to check transfer error object.");

                log.Trace("Started to rearange mappings ...");
                IDictionary<string, IDictionary<string, string>> mergedMappings = PrepareUrlMappings(urlMappings, smtpMappings);
                log.Trace("Finished to rearange mappings.");

                foreach (var el in TransUplInfObj.FileList) el.CurrentProgress = 100;
                TransUplInfObj.CurrentProgress = 100;
                TransUplInfObj.TrackingId = trackingID;
                TransUplInfObj.UploadAvailable = true;
                TransUplInfObj.SuccessSent = true;
                TransUplInfObj.SentDateStop = DateTime.Now;
                // The duration is in seconds, formatted "00.00": 75.5 seconds becomes "75.50".
                TransUplInfObj.SentDateDuration = (TransUplInfObj.SentDateStop - TransUplInfObj.SentDateStart).TotalSeconds.ToString("00.00");
                log.Trace("Upload finished date: {0}", TransUplInfObj.SentDateStop);
                log.Trace("Upload duration: {0}", TransUplInfObj.SentDateDuration);

                ControllerSystemIOStatic.SaveTransferHistory();

                // The marker written by AddAttachmentListToDraft is removed now that the upload
                // has succeeded.
                EmailDataHelper.RemoveCS4OPROPS(TransUplInfObj.DraftMessageEntryID);

                log.Trace("Finished to upload complete callback.");

                // Notification mails are sent on the UI thread. If sending fails,
                // SenderNotificationFailed is set on the error object, which is created when the
                // server sent none, and the error is reported to the server for this tracking ID.
                WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (!EmailFactory.StartEmailNotificationSending(_recipientsTypeObj, mergedMappings
                        , DynamicDataModelTransferDialog, TransUplInfObj, _transSettingsObj, AccSettingsObj, _originalMailItemId,
                        DynamicDataModelTransferDialog.Attachments))
                    {
                        if (transferError == null) transferError = new Cryptshare.API.TransferError() { SenderNotificationFailed = true }; else transferError.SenderNotificationFailed = true;
                        ControllerServerIOStatic.UpdateTransferErrorObject(ControllerServerIOStatic.GenerateClient(AccSettingsObj), transferError, trackingID);
                    }
                }));
                // SMS goes out only when the feature is on, a password exists, SMS was chosen and
                // address-book entries exist. Each entry gets the transfer ID whose SMTP mapping
                // matches its address, ignoring case; any send errors are shown in a dialog on the
                // UI thread.
                if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature && _transSettingsObj.PasswordOption != PasswordOptions.None && _transSettingsObj.SendPasswordViaSmsGateway && TransUplInfObj.RecipientListAddressBookEntries.Count > 0)
                {
                    foreach (var mapping in smtpMappings)
                    {
                        var tempEntry = TransUplInfObj.RecipientListAddressBookEntries.FirstOrDefault(x => x.SmtpAddress.Equals(mapping.Value, StringComparison.CurrentCultureIgnoreCase));
                        if (tempEntry != null) tempEntry.TransferID = mapping.Key;
                    }

                    List<SmsErrorResultObj> errorResultList = ControllerSmsGatewayStatic.InitiateSmsSending(TransUplInfObj, AccSettingsObj, WpfSubpaneHost, _transSettingsObj);

                    if (errorResultList.Count > 0)
                    {
                        WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            WindowSmsErrorResult errorResult = new WindowSmsErrorResult(errorResultList);
                            errorResult.ShowDialog();
                        }));
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error(exception, "Failed to upload completed callback!");
                WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ControllerExceptionsStatic.ProcessException(exception, null);
                }));
            }
            finally
            {
                if (_rdoMail != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_rdoMail);
            }
        }

        /// <summary>
        /// Clears ProcessingOnServer and logs the exception, then logs it again as a warning on the
        /// UI thread.
        /// </summary>
        private void UploadInterruptedCallback(Exception exception)
        {
            TransUplInfObj.ProcessingOnServer = false;
            log.Error(exception, "Failed to upload interrupted callback!");
            WpfSubpaneHost.Dispatcher.BeginInvoke((Action)(() =>
            {
                log.Warn(exception, "Failed to upload. Was cancelled or interrupted!");
            }));
        }

        /// <summary>
        /// Re-keys the server results by recipient address, ignoring case, with each value holding
        /// "metaid" (the server key) and "url". Example: urlMappings {k1: U} and smtpMappings {k1:
        /// R} give {R: {metaid: k1, url: U}}. A key missing from smtpMappings or a repeated address
        /// throws. The exception is reported, and the entries merged so far are still returned.
        /// </summary>
        internal IDictionary<string, IDictionary<string, string>> PrepareUrlMappings(IDictionary<string, string> urlMappings, IDictionary<string, string> smtpMappings)
        {
            var mergedMappings = new Dictionary<string, IDictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (var url in urlMappings)
                {
                    var tmpDictionary = new Dictionary<string, string>{
                    { "metaid", url.Key },
                    { "url", urlMappings[url.Key] }
                };

                    mergedMappings.Add(smtpMappings[url.Key], tmpDictionary);
                }
            }
            catch (Exception exception)
            {
                ControllerExceptionsStatic.ProcessException(exception, null);
            }
            return mergedMappings;
        }
    }
}
