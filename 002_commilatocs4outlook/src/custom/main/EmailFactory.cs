/*
 * Turns a finished upload into outgoing mail. The original mail is reloaded by entry ID, a
 * notification copy is built from server templates for each recipient and then sent or queued from
 * the sender's Outbox, and one record of the transfer is written to the sender's Sent Items.
 * StartEmailNotificationSending runs this flow under a lock. GenerateEmailsFromOriginal handles
 * one recipient and returns true on failure, which stops the loop and turns the original back into
 * a Drafts item. SaveMailToSentFolder builds the sent record, and AddRecipientsToMailItem copies
 * recipients onto it. While the upload waits for user input, both kinds of mail are exported as
 * .msg files under PendingEmailLocation instead of being sent or kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Redemption;
using Tomers.WPF.Localization;
using Exception = System.Exception;


namespace com.milato.cs4outlook.custom.main
{

    /// <summary>
    /// Pairs the temp-file path of an attachment extracted from the original mail with its content
    /// ID, so the sent record can re-attach it under the same ID and inline references to that ID
    /// in the body still resolve.
    /// </summary>
    internal class EmbeddedAttachmentInfo
    {
        public string Path { get; set; }
        public String ContentId { get; set; }

        public EmbeddedAttachmentInfo(string path, String contentId)
        {
            Path = path;
            ContentId = contentId;
        }
    }


    /// <summary>
    /// Holds no per-call state; the lock object below is shared by all callers of
    /// StartEmailNotificationSending.
    /// </summary>
    static class EmailFactory
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registry path of Outlook's mail options. At send time the placeholder segment is
        /// replaced with the running Office major version plus ".0", so version 16 gives
        /// Software\Microsoft\Office\16.0\Outlook\Options\Mail.
        /// </summary>
        private static readonly string RegistryKeyForSendImmediately =
           @"Software\Microsoft\Office\HOST_MAJOR_VERSION\Outlook\Options\Mail";

        /// <summary>
        /// Serializes StartEmailNotificationSending, so two finishing transfers cannot interleave
        /// their Outbox, Sent Items and transfer-history writes.
        /// </summary>
        private static object _startNotificationLockObj = new object();
        private const string HOST_MAJOR_VERSION_PLACEHOLDER = "HOST_MAJOR_VERSION";

        /// <summary>
        /// Generates warnings with all recipients and starts email sending process.
        /// </summary>
        /// <param name="urlMappings">list with download-urls</param>
        /// <param name="transUploadInfoObj">holds information about the transfer</param>
        /// <param name="accSettingsObj">holds settings for the sender</param>
        /// <param name="mailItemId">entry id of the mail to be duplicated</param>
        /// <param name="attachments">list of files which were transfered</param>
        public static bool StartEmailNotificationSending(
            RecipientsTypeObj recipients,
            IDictionary<string, IDictionary<string, string>> urlMappings,
            DynamicDataModelTransferDialog dynModTransDia,
            TransferUploadInfoObj transUploadInfoObj,
            TransferSettingsObj transSettingsObj,
            AccountSettingsObj accSettingsObj,
            string mailItemId,
            ObservableCollection<AttachmentObj> attachments)
        {
            // Everything below runs under the shared lock, including the finally block that drops
            // the upload client, so a slow Send/Receive holds back other transfers from starting
            // their notifications.
            lock (_startNotificationLockObj)
            {
                Microsoft.Office.Interop.Outlook.MailItem originalMail = null;
                RDOMail originalRdoMail = null;

                try
                {
                    log.Trace("Start to start email notification sending...");

                    // Both the Outlook item and its Redemption wrapper are saved first, so the
                    // copies made below start from the latest persisted content.
                    originalMail = EmailDataHelper.GetMailItemById(mailItemId);
                    log.Trace("Get original mail by entry ID {0}", mailItemId);
                    // The subject is captured here, before encryption can replace it, and is later
                    // passed to SaveMailToSentFolder so the sender's record keeps the original
                    // wording; a null subject becomes an empty string.
                    string origSubject = originalMail?.Subject ?? "";
                    if (originalMail != null)
                    {
                        log.Trace("Original mail was found.");
                        originalMail.Save();
                        originalRdoMail = RedemptionHelper.GetRDOmailFromOutlookMail(originalMail, null);


                        // A failed RDO save is only logged, and processing continues with the
                        // unsaved wrapper.
                        try
                        {
                            originalRdoMail.Save();
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Failed to save the RDOMail.");
                        }

                        if (originalMail != null) { Marshal.ReleaseComObject(originalMail); }
                    }
                    else
                    {
                        log.Warn("Original mail id could not be found. Send process won't be successful. Entry id: {0}", mailItemId);
                        // The outer catch handles this exception, so the caller gets false while
                        // the finally block still removes the upload client.
                        throw new MailboxException(string.Format(LanguageDictionary.Current.Translate<string>("ExceptionDescriptionMailNotFound", "Text"), mailItemId));
                    }

                    // Keeps only attachments whose file name is not among the upload's errored
                    // files. For example, attachments a.pdf and b.pdf with b.pdf errored leave
                    // only a.pdf for the templates and the sent record. Matching is by file name
                    // alone, so two attachments with the same name are kept or dropped together.
                    ObservableCollection<AttachmentObj> attachmentObjCollection = new ObservableCollection<AttachmentObj>(dynModTransDia.Attachments.Where(attachment => !transUploadInfoObj.ErrorStatus.ErroredFiles.Select(erroredFile => erroredFile.FileName).Contains(attachment.FileName)));

                    List<EmbeddedAttachmentInfo> embedAttResultList = null;
                    if (transSettingsObj.EncryptMessage)
                    {
                        log.Trace("Encrypted message is active.");

                        // For an encrypted message, each attachment of the original is saved into
                        // a fresh GUID-named folder under the local application data temp path,
                        // and its path and content ID are recorded. The list stays null when the
                        // mail has no attachments.
                        if (originalRdoMail.Attachments.Count > 0)
                        {
                            embedAttResultList = new List<EmbeddedAttachmentInfo>();
                            var folderGuid = Guid.NewGuid();
                            var tmpExtractEmbedGfxPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                                @"\Temp\CS4O-Temp\TmpEmbeddedGfx\" + folderGuid;
                            if (!Directory.Exists(tmpExtractEmbedGfxPath)) { Directory.CreateDirectory(tmpExtractEmbedGfxPath); }

                            foreach (RDOAttachment att in originalRdoMail.Attachments)
                            {
                                // Files are written under their FileName inside the per-call
                                // folder, so two attachments with the same FileName in one mail
                                // map to the same path.
                                att.SaveAsFile(tmpExtractEmbedGfxPath + @"\" + att.FileName);
                                embedAttResultList.Add(new EmbeddedAttachmentInfo(tmpExtractEmbedGfxPath + @"\" + att.FileName, att.ContentID));
                            }
                        }

                        //message
                        if (transSettingsObj.EncryptSubject)
                        {
                            log.Trace("Encrypted subject is active.");
                            try
                            {
                                // The replacement subject is looked up by recipient language. A
                                // missing language key throws, and the catch then falls back to a
                                // fixed English subject. An empty translation is stored as null on
                                // the upload info.
                                string encryptedSubject = ConstantsModel.TRANSLATION_ENCRYPTED_SUBJECT[transSettingsObj.RecipientLang];
                                originalRdoMail.Subject = encryptedSubject;
                                transUploadInfoObj.EncryptedSubject = string.IsNullOrEmpty(encryptedSubject) ? null : encryptedSubject;
                            }
                            catch (Exception)
                            {
                                originalRdoMail.Subject = @"Confidential Message.";
                                log.Trace("Failed to add encrypted subject! Using fallback: {0}", originalRdoMail.Subject);
                            }
                        }
                        // Removing the attachments after they were saved to disk keeps them out of
                        // every notification copy, because each copy is cloned from this mail.
                        originalRdoMail.Attachments.Clear();
                    }

                    log.Trace("Host application (Outlook) was found.");

                    if (originalRdoMail != null)
                    {
                        if (originalRdoMail.BodyFormat == 3)
                        {
                            // custom tag replacement for RTF mails does not work.
                            // We need HTML (2) for FLR deletion logic to work.
                            originalRdoMail.BodyFormat = 2;
                        }

                        // BodyFormat = olFormatPlain (1), olFormatHTML (2), olFormatRichText (3)
                        string bodyToUse = "";
                        // The body is read through the property that matches the format, so after
                        // the RTF-to-HTML switch above the HTML branch is taken; this text is the
                        // base for the notification templates.
                        if (originalRdoMail.BodyFormat == 1)
                            bodyToUse = originalRdoMail.Body;
                        else if (originalRdoMail.BodyFormat == 2)
                            bodyToUse = originalRdoMail.HTMLBody;
                        else if (originalRdoMail.BodyFormat == 3)
                            bodyToUse = originalRdoMail.RTFBody;

                        // Templates are prepared once for all recipients and then personalised for
                        // each address inside the loops below.
                        IDictionary<ICollection<string>, string> uniqueGeneratedEmailTemplates = TemplateFactoryServer.PrepareEmailTemplateNotification(recipients,
                                attachmentObjCollection,
                                accSettingsObj,
                                transSettingsObj,
                                transUploadInfoObj,
                                originalRdoMail.Subject,
                                bodyToUse,
                                originalRdoMail.BodyFormat,
                                dynModTransDia.QuickConnectionUserStates);

                        // Becomes true when GenerateEmailsFromOriginal returns true, which it does
                        // only on error. The first such result stops the TO loop and skips the CC
                        // and BCC loops.
                        bool sentMail = false;

                        // Send TO
                        if (uniqueGeneratedEmailTemplates != null)
                        {
                            // ToArray iterates over a snapshot of the address list. If no
                            // templates were prepared, no notification is generated and the flag
                            // stays false, so the sent-record path below still runs.
                            foreach (string to in recipients.RecipientsTO.ToArray())
                            {
                                string customizedTemplate = TemplateFactoryServer.GenerateRecipientTemplate(to, urlMappings, uniqueGeneratedEmailTemplates, originalRdoMail.BodyFormat, transUploadInfoObj);
                                if (GenerateEmailsFromOriginal(originalRdoMail, to, customizedTemplate, transSettingsObj, (int)OlMailRecipientType.olTo, urlMappings, transUploadInfoObj))
                                {
                                    sentMail = true;
                                    break;
                                }
                            }

                            // Send CC
                            if (!sentMail)
                            {
                                foreach (string cc in recipients.RecipientsCC.ToArray())
                                {
                                    string customizedTemplate = TemplateFactoryServer.GenerateRecipientTemplate(cc, urlMappings, uniqueGeneratedEmailTemplates, originalRdoMail.BodyFormat, transUploadInfoObj);
                                    if (GenerateEmailsFromOriginal(originalRdoMail, cc, customizedTemplate, transSettingsObj, (int)OlMailRecipientType.olCC, urlMappings, transUploadInfoObj))
                                    {
                                        sentMail = true;
                                        break;
                                    }
                                }
                            }

                            // Send BCC
                            if (!sentMail)
                            {
                                foreach (string bcc in recipients.RecipientsBCC.ToArray())
                                {
                                    string customizedTemplate = TemplateFactoryServer.GenerateRecipientTemplate(bcc, urlMappings, uniqueGeneratedEmailTemplates, originalRdoMail.BodyFormat, transUploadInfoObj);
                                    if (GenerateEmailsFromOriginal(originalRdoMail, bcc, customizedTemplate, transSettingsObj, (int)OlMailRecipientType.olBCC, urlMappings, transUploadInfoObj))
                                    {
                                        sentMail = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // sender mail
                        if (!sentMail)
                        {
                            // Reached only when no recipient notification failed. The sent record
                            // is built from the original before the original is deleted. A null
                            // entry ID means SaveMailToSentFolder has already reported its error,
                            // so the method returns false without deleting anything.
                            transUploadInfoObj.SentMessageEntryID = SaveMailToSentFolder(originalRdoMail,
                                recipients,
                                transSettingsObj.DateRetentionPeriod,
                                attachmentObjCollection,
                                transSettingsObj.RecipientLang,
                                transSettingsObj,
                                accSettingsObj,
                                transUploadInfoObj,
                                embedAttResultList,
                                origSubject);

                            if (transUploadInfoObj.SentMessageEntryID == null)
                                return false;

                            // Order matters: history is persisted first, then the temp folder tied
                            // to the original's entry ID is removed, and only then is the original
                            // mail deleted.
                            ControllerSystemIOStatic.SaveTransferHistory();
                            ControllerSystemIOStatic.DeleteTempFolder(originalRdoMail.EntryID);
                            RedemptionHelper.DeleteMailItem(originalRdoMail.EntryID);

                            // Reads Outlook's Send Mail Immediately option for the running
                            // version. A missing value or any registry error counts as 1, so a
                            // Send/Receive is triggered unless the option holds another value.
                            int imSend;
                            string reg64Key = null;
                            try
                            {
                                reg64Key = RegistryKeyForSendImmediately.Replace(HOST_MAJOR_VERSION_PLACEHOLDER, string.Format("{0}.0", AddinModule.CurrentInstance.HostMajorVersion));
                                bool success = RegistryHelper.GetRegistryValue(RegistryHive.CurrentUser, reg64Key, "Send Mail Immediately", RegistryValueKind.DWord, out imSend);
                                if (!success)
                                {
                                    imSend = 1;
                                }
                            }
                            catch (Exception e)
                            {
                                log.Warn(e, $"Registry key ({reg64Key}) could not be obtained. Result value will be set to 1.");
                                imSend = 1;
                            }
                            if (imSend == 1)
                            {
                                try
                                {
                                    // SendAndReceive(false) starts a send/receive for all accounts
                                    // without the progress dialog, so the notifications queued in
                                    // the Outbox go out at once. A failure becomes a
                                    // MailboxException, and the outer catch then returns false.
                                    NameSpace session = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                                    session.SendAndReceive(false);
                                    if (session != null) { Marshal.ReleaseComObject(session); }
                                }
                                catch (Exception ex)
                                {
                                    log.Warn(ex, "Failed to send or receive!");
                                    throw new MailboxException(LanguageDictionary.Current.Translate<string>("ExceptionDescriptionSendAndReceive", "Text"), ex);
                                }
                            }
                        }
                        else
                        {
                            // Move mail to drafts
                            log.Trace("Copy mail to draft.");
                            // On failure the original is copied into the sender's Drafts folder
                            // and then deleted from its current folder, so the user gets an
                            // editable draft back. Notifications already generated for earlier
                            // recipients are not withdrawn.
                            RDOMail copyMail = RedemptionHelper.CopyRdoMailItem(originalRdoMail, RedemptionHelper.GetDefaultFolderFromSmtpAddress(transUploadInfoObj.SenderSmtpAddress, rdoDefaultFolders.olFolderDrafts));
                            copyMail.Save();
                            RedemptionHelper.DeleteMailItem(originalRdoMail.EntryID);

                            // set canceled true
                            log.Trace("Set transfer upload object to canceled.");
                            // The upload is marked canceled with its progress reset, so the
                            // transfer list shows it as not sent; history is saved before the
                            // exception below ends the method.
                            transUploadInfoObj.Canceled = true;
                            transUploadInfoObj.InProgress = false;
                            transUploadInfoObj.CurrentProgress = 0;
                            transUploadInfoObj.SuccessSent = false;

                            ControllerSystemIOStatic.SaveTransferHistory();

                            log.Trace("Save draft.");
                            RDOUserProperties draftProperties = null;
                            RDOUserProperty filesProperty = null;
                            // The draft stores the transferred files as one semicolon-joined text
                            // property with a trailing separator, so files C:\a.pdf and C:\b.pdf
                            // give "C:\a.pdf;C:\b.pdf;". This uses the attachments parameter
                            // rather than the filtered collection, so errored files are included.
                            var attachmentFilepaths = new System.Text.StringBuilder();

                            foreach (var attachment in attachments)
                            {
                                attachmentFilepaths.Append(attachment.FilePath + ";");
                            }

                            draftProperties = copyMail.UserProperties;
                            filesProperty = draftProperties.Add("CS4OPROPS", rdoUserPropertyType.olText, false, 1);
                            filesProperty.Value = attachmentFilepaths.ToString();
                            copyMail.Save();

                            if (filesProperty != null) { Marshal.ReleaseComObject(filesProperty); }
                            if (draftProperties != null) { Marshal.ReleaseComObject(draftProperties); }

                            // Thrown after the draft is saved, so the outer catch reports the
                            // failure and the caller receives false.
                            throw new MailboxException(LanguageDictionary.Current.Translate<string>("ExceptionDescriptionGenerateEmailsFromOriginal", "Text"));
                        }
                    }

                    log.Trace("Finished to start email notification sending.");
                    return true;
                }
                catch (Exception ex)
                {
                    ControllerExceptionsStatic.ProcessException(ex, null);
                    return false;
                }
                finally
                {
                    // Runs on every exit from the try, including the early return and the thrown
                    // exceptions, and removes the upload client registered under the draft entry
                    // ID.
                    if (DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.ContainsKey(transUploadInfoObj.DraftMessageEntryID))
                        DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Remove(transUploadInfoObj.DraftMessageEntryID);

                    //if finally block congighes with exceptions, only the first exception will be handled and the other ones will be masked/hidden
                    //this will lead to a win32 exception when releaseing the comObjects and the real exception is getting overwritten
                    //https://stackoverflow.com/a/46333913
                    if (originalRdoMail != null) { Marshal.ReleaseComObject(originalRdoMail); }
                    if (originalMail != null) { Marshal.ReleaseComObject(originalMail); }
                }
            }
        }


        /// <summary>
        /// Generates emails from original when downloadURL was successfully created.
        /// </summary>
        /// <param name="rdoMail">Original email</param>
        /// <param name="recipient">Destination</param>
        /// <param name="template">Notification template for current downloadURL</param>
        /// <param name="transSettingsObj">holds settings for the transCryptshare transfer</param>
        /// <param name="recipientType">1 - TO; 2 - CC; 3 - BCC</param>
        /// <returns>true: generating the email failed; false: no error</returns>
        private static bool GenerateEmailsFromOriginal(RDOMail rdoMail,
            string recipient,
            string template,
            TransferSettingsObj transSettingsObj,
            int recipientType,
            IDictionary<string, IDictionary<string, string>> urlMappings,
            TransferUploadInfoObj transUplInfoObj)
        {
            // Both COM wrappers are declared outside the try so the finally block can release
            // whichever ones were obtained.
            RDOMail rsendMail = null;
            RDOAccount rdoAccount = null;

            try
            {
                log.Trace("Started to generate email for recipient...");
                // The address is lower-cased before use, so urlMappings and QuickEnabledRecipients
                // must be keyed by lower-case addresses. A missing urlMappings entry throws
                // KeyNotFoundException, which the catch turns into a failure result.
                recipient = recipient.ToLower();
                log.Trace("Started to generate email from original ({0})", recipient);
                string senderSmtpAddress = transUplInfoObj.SenderSmtpAddress;
                log.Trace("Sender SMTP address is {0}", senderSmtpAddress);
                // Each recipient gets a full copy of the original, placed in the sender's own
                // Outbox and saved at once before headers are added.
                rsendMail = RedemptionHelper.CopyRdoMailItem(rdoMail,
                    RedemptionHelper.GetDefaultFolderFromSmtpAddress(senderSmtpAddress, rdoDefaultFolders.olFolderOutbox));

                rsendMail.Save();

                log.Trace("Write header information.");

                // Transfer data is written as custom headers twice, once without and once with the
                // X- prefix. The availability date uses the day.month.four-digit-year pattern, and
                // the expiration date uses the RFC1123 pattern that the "r" format produces.
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "cs-recipient", recipient);
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "cs-downloadurl", urlMappings[recipient]["url"]);
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "cs-transfersize", transUplInfoObj.TotalSize.ToString());
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "cs-availableuntil", transUplInfoObj.AvailableToDate.ToString("dd.MM.yyyy"));
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "cs-expirationdate", transUplInfoObj.AvailableToDate.ToString("r"));


                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-recipient", recipient);
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-downloadurl", urlMappings[recipient]["url"]);
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-transfersize", transUplInfoObj.TotalSize.ToString());
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-availableuntil", transUplInfoObj.AvailableToDate.ToString("dd.MM.yyyy"));
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-expirationdate", transUplInfoObj.AvailableToDate.ToString("r"));


                // Recipients without an entry in QuickEnabledRecipients get the literal string
                // false.
                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, "X-cs-quickenabled", transUplInfoObj.QuickEnabledRecipients.ContainsKey(recipient) ? transUplInfoObj.QuickEnabledRecipients[recipient].ToString() : "false");

                RedemptionHelper.AddXHeaderToRdoMailItem(rsendMail, TransferRevocationNotification.TrackingIdHeaderKey, transUplInfoObj.TrackingId);

                // Assigns the account found for the sender SMTP address as the sending account of
                // the copy.
                rdoAccount = RedemptionHelper.GetRdoAccountBySmtpAddress(senderSmtpAddress);

                rsendMail.Account = rdoAccount;

                rsendMail.Save();

                // The personalised template replaces the body through the property that matches
                // the copy's format; the copy inherits its format from the original, which was
                // switched from RTF to HTML earlier.
                if (rsendMail.BodyFormat == 2)
                    rsendMail.HTMLBody = template;
                else if (rsendMail.BodyFormat == 1)
                    rsendMail.Body = template;
                else if (rsendMail.BodyFormat == 3)
                    rsendMail.RTFBody = template;

                // The copied recipient list is cleared so each notification goes to exactly one
                // address, added with the TO, CC or BCC type the caller passed.
                rsendMail.Recipients.Clear();

                RDORecipient rdoRecipient = rsendMail.Recipients.Add(recipient);
                rdoRecipient.Type = recipientType;

                //set alternate classification on recipient mail
                if (transSettingsObj.IsClassificationEnabled())
                    rsendMail.Subject = transSettingsObj.TransferClassification.SubjectPrefix + rsendMail.Subject + transSettingsObj.TransferClassification.SubjectSuffix;

                rsendMail.Save();

                // Sending happens only when the single recipient resolves against the address
                // book.
                bool resolveSuccessful = rsendMail.Recipients.ResolveAll(true);

                if (resolveSuccessful)
                {
                    log.Trace("Recipient were resolved successfully.");

                    //Set as unsent
                    rsendMail["http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8582000B"] = false;
                    rsendMail.Save();

                    //Send email to the recipient
                    if (PersistentDataModelUserSettings.Instance.MarkSentItemForDeletion)
                    {
                        EmailDataHelper.AddCS4OPROPS(rsendMail, "CS4OPROPS-ScheduledForDeletion", true);
                        //Set as DeleteAfterSubmit to false
                        rsendMail.DeleteAfterSubmit = false;
                    }
                    else
                    {
                        rsendMail.DeleteAfterSubmit = true;
                    }

                    // While the upload waits for user input, the notification is exported to
                    // PendingEmailLocation\recipient-notifications as a .msg file named after the
                    // hash code of the recipient's SMTP address. The Outbox item is then deleted
                    // so it cannot be sent yet.
                    if (transUplInfoObj.ErrorStatus.State != UploadErrorState.PendingUserInput)
                    {
                        rsendMail.Send();
                    }
                    else
                    {
                        string savePath = Path.Combine(transUplInfoObj.PendingEmailLocation, "recipient-notifications");
                        Directory.CreateDirectory(savePath);
                        string saveFilepath = Path.Combine(savePath, string.Format("{0}.msg", rsendMail.Recipients.GetFirst().SMTPAddress.GetHashCode()));
                        rsendMail.SaveAs(saveFilepath);
                        rsendMail.Delete();
                        transUplInfoObj.UpdateViews();
                    }

                }
                else
                {
                    MessageBox.Show("There is no such record in your address book.");
                }

                log.Trace("Finished to generate email for recipient.");
                // false signals success to the caller and true signals an error.
                return false;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to generate emails from original.");
                // On any error the partial copy is deleted by entry ID so no half-built
                // notification stays in the Outbox, and true tells the caller to stop and restore
                // the draft.
                if (rsendMail != null) { RedemptionHelper.DeleteMailItem(rsendMail.EntryID); }
                return true;
            }
            finally
            {
                //if finally block congighes with exceptions, only the first exception will be handled and the other ones will be masked/hidden
                //this will lead to a win32 exception when releaseing the comObjects and the real exception is getting overwritten
                //https://stackoverflow.com/a/46333913
                if (rdoAccount != null) { Marshal.ReleaseComObject(rdoAccount); }
                if (rsendMail != null) { Marshal.ReleaseComObject(rsendMail); }
            }
        }


        /// <summary>
        /// Save mail to sent folder.
        /// </summary>
        /// <param name="originalRdoMail">original email</param>
        /// <param name="recipients">recipients list in sender mail</param>
        /// <param name="expirationDate">the expirarion date in case DRM generation is wanted</param>
        /// <param name="fileList">list of generated files</param>
        /// <param name="recipientLanguage">the language in which the email should be sent. Used for DRM propertyvalues</param>
        /// <param name="transSettingsObj">holds settings for the transCryptshare transfer</param>
        public static string SaveMailToSentFolder(RDOMail originalRdoMail,
            RecipientsTypeObj recipients,
            DateTime expirationDate,
            ObservableCollection<AttachmentObj> fileList,
            string recipientLanguage,
            TransferSettingsObj transSettingsObj,
            AccountSettingsObj accSetObj,
            TransferUploadInfoObj transUplInfoObj,
            List<EmbeddedAttachmentInfo> embedAttResultList, string subject)
        {
            // The result is the new item's entry ID; any error is reported and yields null.
            RDOFolder sendMailsFolder = null;
            RDOMail sentMail = null;
            RDORecipients senderMailRecipients = null;

            try
            {
                log.Trace("Started to save email to sent folder...");
                // An empty responsible account falls back to the upload's sender address. The
                // fallback is written into the account settings object, so later calls see it too.
                if (string.IsNullOrEmpty(accSetObj.ResponsibleOutlookAccountSMTP))
                    accSetObj.ResponsibleOutlookAccountSMTP = transUplInfoObj.SenderSmtpAddress;

                sendMailsFolder = RedemptionHelper.GetDefaultFolderFromSmtpAddress(accSetObj.ResponsibleOutlookAccountSMTP, rdoDefaultFolders.olFolderSentMail);

                log.Trace("Create new RDOMail");
                // A new IPM.Note is created directly in that account's Sent Items and filled with
                // the original's content, so the record is built from the original and not from
                // any notification copy.
                sentMail = sendMailsFolder.Items.Add("IPM.Note");

                originalRdoMail.CopyTo(sentMail);
                senderMailRecipients = originalRdoMail.Recipients;

                // The copied recipients are removed here and rebuilt by AddRecipientsToMailItem
                // from the original's recipient objects.
                sentMail.Recipients.Clear();
                sentMail.SentOn = DateTime.Now;
                sentMail.ReceivedTime = DateTime.Now;

                // The subject parameter holds the subject captured before encryption, and the
                // user-setting prefix and suffix wrap it; for example, prefix "[CS] " with subject
                // "Report" gives "[CS] Report". The prefix is applied to the parameter, not to the
                // current subject.
                sentMail.Subject = subject ?? "";
                if (!string.IsNullOrEmpty(PersistentDataModelUserSettings.Instance.SentItemSubjectPrefix))
                    sentMail.Subject = PersistentDataModelUserSettings.Instance.SentItemSubjectPrefix + subject;
                if (!string.IsNullOrEmpty(PersistentDataModelUserSettings.Instance.SentItemSubjectSuffix))
                    sentMail.Subject = sentMail.Subject + PersistentDataModelUserSettings.Instance.SentItemSubjectSuffix;

                // The read and sent flags are best effort: a failure to set either one is logged,
                // and the record is still saved.
                try
                {
                    sentMail.UnRead = false;
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Failed to set UnRead flag for RDOMail!");
                }
                try
                {
                    sentMail.Sent = true;
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Failed to set Sent flag for RDOMail!");
                }
                sentMail.SenderName = accSetObj.FullName;

                //SenderName must be replaced in sender's folder, otherwise SenderName is missing
                sentMail[@"http://schemas.microsoft.com/mapi/proptag/0x0042001F"] = sentMail.SenderName;
                sentMail.SenderEmailAddress = accSetObj.ResponsibleOutlookAccountSMTP;

                // For an encrypted message the original's attachments were removed before the
                // copy, so the files extracted to disk are added back with their original content
                // IDs. Any failure here is logged, and the record is saved without them.
                if (transSettingsObj.EncryptMessage)
                {
                    try
                    {
                        if (embedAttResultList is List<EmbeddedAttachmentInfo> && embedAttResultList.Count > 0)
                        {
                            foreach (var att in embedAttResultList)
                            {
                                FileInfo fi = new FileInfo(att.Path);
                                RDOAttachment newAtt = sentMail.Attachments.Add(att.Path, Type.Missing, Type.Missing, Type.Missing);
                                newAtt.ContentID = att.ContentId;
                                newAtt.Save();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failed to attach embedded attachments to sent item.");
                    }
                }

                log.Trace("SentOn: {0}", sentMail.SentOn.ToString());
                log.Trace("ReceivedTime: {0}", sentMail.ReceivedTime.ToString());
                log.Trace("Subject: {0}", subject ?? "subject is null");
                // Rebuilds TO, CC and BCC from the recipient lists, reusing the original's
                // recipient objects where the SMTP address matches.
                AddRecipientsToMailItem(recipients, sentMail, senderMailRecipients);

                // The sent-item template is built from the original's current subject and body,
                // using the HTML body for HTML and the plain body for every other format. Only the
                // first generated template is used; an empty result makes First throw, and the
                // outer catch turns that into null.
                IDictionary<ICollection<string>, string> uniqueGeneratedEmailTemplates = TemplateFactoryServer.PrepareEmailTemplateSentItem(originalRdoMail.Subject,
                originalRdoMail.BodyFormat == 2 ? originalRdoMail.HTMLBody : originalRdoMail.Body,
                originalRdoMail.BodyFormat,
                accSetObj,
                fileList,
                transSettingsObj,
                transUplInfoObj);

                if (sentMail.BodyFormat == 2) sentMail.HTMLBody = uniqueGeneratedEmailTemplates.First().Value;
                else if (sentMail.BodyFormat == 1) sentMail.Body = uniqueGeneratedEmailTemplates.First().Value;
                else if (sentMail.BodyFormat == 3) sentMail.RTFBody = uniqueGeneratedEmailTemplates.First().Value;

                // only sent item gets the delegation set
                if (string.IsNullOrEmpty(transUplInfoObj.DelegationMailboxSenderName))
                    RedemptionHelper.SetSenderSmtpAddress(sentMail, PersistentDataModelUserSettings.Instance.ActiveUserAccount);
                else
                {
                    sentMail.SenderName = "";
                    DelegationType sendOnBehalfType = accSetObj.SendOnBehalfDelegationType ?? DelegationType.None;
                    ConfidentialMessageHelper.SetDelegationFields(sentMail, sendOnBehalfType, transUplInfoObj, PersistentDataModelUserSettings.Instance.UserAccounts);

                }
                // Either the transferred files are attached to the record, or the record is saved
                // first so it has an entry ID and file links are added through that ID.
                if (transSettingsObj.AddAttachmentToSentItem)
                    RedemptionHelper.AddEmailAttachments(sentMail, fileList);
                else
                {
                    sentMail.Save();
                    EmailDataHelper.AddFileLinkToEmail(sentMail.EntryID,
                        fileList.Select(x => x.FilePath).ToList(),
                        FileLinkInfoTextReplacementType.SentMail);
                }

                // The classification label becomes a category, and the stored ColorId is passed
                // reduced by one, so 5 becomes 4.
                if (transSettingsObj.IsClassificationEnabled())
                    RedemptionHelper.SetCategory(transSettingsObj.TransferClassification.Label, transSettingsObj.TransferClassification.ColorId - 1, sentMail);

                try
                {
                    // A failure to save or export is logged and passed on, so no entry ID is
                    // returned.
                    if (transUplInfoObj.ErrorStatus.State != UploadErrorState.PendingUserInput)
                    {
                        sentMail.Save();
                    }
                    else
                    {
                        // In the pending state the record is exported to
                        // PendingEmailLocation\sent-items\sender-notification.msg and removed from
                        // Sent Items; a second pending export to the same location overwrites that
                        // file.
                        string savePath = Path.Combine(transUplInfoObj.PendingEmailLocation, "sent-items");
                        Directory.CreateDirectory(savePath);
                        string saveFilepath = Path.Combine(savePath, "sender-notification.msg");
                        sentMail.SaveAs(saveFilepath);
                        sentMail.Delete();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex);
                    throw;
                }

                log.Trace("Finished to save email to sent folder.");
                return sentMail.EntryID;
            }
            catch (Exception ex)
            {
                // The error is reported here with a translated description, and null is returned,
                // which makes the caller stop before deleting the original.
                ControllerExceptionsStatic.ProcessException(ex, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionSaveMailToSentFolder", "Text"));
                return null;
            }
        }



        /// <summary>
        /// Iterates TO, CC and BCC in that order with the numeric types 1, 2 and 3. For each wanted
        /// address every recipient of the original is checked; a recipient whose SMTP address
        /// equals the wanted one, ignoring case, is copied over with the new type. The per-type set
        /// stops an address from being added twice within one type, so an address that appears
        /// twice on the original gives one TO entry. The set is reset for each type, so the same
        /// address can appear in both TO and CC.
        /// </summary>
        private static void AddRecipientsToMailItem(RecipientsTypeObj recipients, RDOMail rdoMail, RDORecipients rdoRecipients)
        {
            List<OlMailRecipientType> addresstypes = new List<OlMailRecipientType> {  Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo, 
                                                                                      Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC, 
                                                                                      Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC };
            foreach (var at in addresstypes)
            {
                log.Trace(string.Format("Recipient {0}:", at));

                List<string> recipientsList;
                int recipientType;
                if (at == Microsoft.Office.Interop.Outlook.OlMailRecipientType.olTo) { recipientsList = recipients.RecipientsTO; recipientType = 1; }
                else if (at == Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC) { recipientsList = recipients.RecipientsCC; recipientType = 2; }
                else { recipientsList = recipients.RecipientsBCC; recipientType = 3; }

                var usedSmtpMailAddresses = new HashSet<string>();
                foreach (string x in recipientsList)
                {
                    foreach (RDORecipient recipient in rdoRecipients)
                    {
                        try
                        {
                            // A recipient without an SMTP address cannot be matched, so the wanted
                            // address is added from its string as a new recipient instead.
                            if (string.IsNullOrEmpty(recipient.SMTPAddress))
                            {
                                log.Trace("recipient.SMTPAddress was null - using fallback");
                                RDORecipient rdoRecipient = rdoMail.Recipients.Add(x);
                                rdoRecipient.Type = recipientType;
                                log.Trace("New recipient item created.");
                            }
                            else if (recipient.SMTPAddress.ToLower().Equals(x.ToLower()) && !usedSmtpMailAddresses.Contains(x.ToLower()))
                            {
                                recipient.Type = recipientType;
                                rdoMail.Recipients.Add(recipient);
                                log.Trace(recipient.SMTPAddress + " - added.");
                                usedSmtpMailAddresses.Add(x.ToLower());
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one recipient is logged, and the scan continues with
                            // the next one.
                            log.Warn(ex, string.Format("Failed to add {0} recipient to the sent item.", at));
                        }
                    }
                }
            }
        }

    }
}
