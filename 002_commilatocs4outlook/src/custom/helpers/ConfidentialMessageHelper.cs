using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.Utils;
using NLog;
using Redemption;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace com.milato.cs4outlook.custom.helpers
{
    /// <summary>
    /// Providing methods needed to handle confidential messages.
    /// </summary>
    internal class ConfidentialMessageHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Checks whether the message has been created by Cs4Outlook
        /// </summary>
        /// <param name="fileName">The full name information of the message</param>
        /// <returns>True, if the message <paramref name="fileName"/> hast been created by Cs4Outlook.</returns>
        internal static bool IsConfidentialMessage(string fileName)
        {
            // The file name must equal one of the known names exactly, apart from case. A
            // substring or partial match does not count.
            return ConstantsModel.CONFIDENTIAL_MESSAGE_NAMING.Contains(fileName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates a new message based on the <see cref="originalMail"/> that contains the encrypted information in form of attachments.
        /// </summary>
        /// <param name="targetFolder">The folder to which the message will be moved.</param>
        /// <param name="originalMail">The message from which the transfered information has been derived.</param>
        /// <param name="type">The type of the delegation.</param>
        /// <param name="transferUploadInfoObj">The information needed to create the message.</param>
        /// <param name="transferSettingsObj">The settings used to determine whether to prefix or suffix the message subject.</param>
        /// <param name="attachments">The attachments that will be added to the message.</param>
        /// <param name="userAccounts">The known messaging accounts of that user.</param>
        /// <returns></returns>
        internal static RDOMail CreateConfidentialMessage(RDOFolder targetFolder, RDOMail originalMail, DelegationType type, TransferUploadInfoObj transferUploadInfoObj, TransferSettingsObj transferSettingsObj, Collection<AttachmentObj> attachments, ObservableCollection<AccountSettingsObj> userAccounts)
        {
            _logger.Info("Creating confidetial message...");
            _logger.Debug($"The type of the delegation is '{type}'.");

            RDOMail createdMessage = null;
            RDOItems items = null;

            try
            {
                Args.AsRequired(targetFolder, nameof(targetFolder));
                Args.AsRequired(originalMail, nameof(originalMail));
                Args.AsRequired(type, nameof(type));
                Args.AsRequired(transferUploadInfoObj, nameof(transferUploadInfoObj));
                Args.AsRequired(transferSettingsObj, nameof(transferSettingsObj));
                Args.AsRequired(attachments, nameof(attachments));

                items = targetFolder.Items;
                createdMessage = items.Add("IPM.Note");

                // Copying first brings over the body, subject and attachments of the original;
                // everything after this overwrites or adds to that copy.
                originalMail.CopyTo(createdMessage);
                // The copy is saved before the delegation fields are set, so the sender properties
                // below are written onto a stored item.
                createdMessage.Save();
                _logger.Info($"The following delegation type was set for the confidential message: {type}");
                SetDelegationFields(createdMessage, type, transferUploadInfoObj, userAccounts);
                // The recipients copied from the original are dropped, so only the addresses from
                // transferUploadInfoObj end up on the message.
                createdMessage.Recipients.Clear();

                // recipients to
                foreach (string recipientAdr in transferUploadInfoObj.RecipientsTO)
                {
                    // Each address is added on its own, so one unresolvable address is logged and
                    // skipped instead of aborting the whole message.
                    try
                    {
                        RDORecipient recipient = createdMessage.Recipients.Add(recipientAdr);
                        recipient.Type = (int)OlMailRecipientType.olTo;
                    }
                    catch (Exception e)
                    {
                        _logger.Warn(e, "Something went wrong while trying to add the following recipient to the encrypted message: " + recipientAdr);
                    }

                }

                // recipients cc
                foreach (string recipientAdr in transferUploadInfoObj.RecipientsCC)
                {
                    try
                    {
                        RDORecipient recipient = createdMessage.Recipients.Add(recipientAdr);
                        recipient.Type = (int)OlMailRecipientType.olCC;
                    }
                    catch (Exception e)
                    {
                        _logger.Warn(e, "Something went wrong while trying to add the following recipient to the encrypted message: " + recipientAdr);
                    }

                }

                // A null or empty prefix or suffix adds nothing. For example, prefix "[C] " and
                // subject "Report" give "[C] Report".
                createdMessage.Subject = (string.IsNullOrEmpty(transferSettingsObj.TransferClassification.SubjectPrefix) ? "" : transferSettingsObj.TransferClassification.SubjectPrefix) +
                                              createdMessage.Subject +
                                              (string.IsNullOrEmpty(transferSettingsObj.TransferClassification.SubjectSuffix) ? "" : transferSettingsObj.TransferClassification.SubjectSuffix);

                // The item is marked as sent so it sits in the target folder as a sent copy
                // instead of a draft.
                createdMessage.Sent = true;
                createdMessage.Save();
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Something went wrong while trying to create the encrypted message. Send process will be aborted.");
                // The partly built message is not handed on, so it does not stay in the folder.
                createdMessage?.Delete();
                throw;
            }
            finally
            {
                // The caller's folder and original mail are released here even on success, so
                // callers must not use targetFolder or originalMail after this call.
                if (items != null)
                    Marshal.ReleaseComObject(items);

                if (originalMail != null)
                    Marshal.ReleaseComObject(originalMail);

                if (targetFolder != null)
                    Marshal.ReleaseComObject(targetFolder);
            }

            // Exceptions inside the try are logged and rethrown, so no partly built message is
            // returned; a null result only comes from Items.Add returning no item and surfaces
            // here as an exception.
            return createdMessage ?? throw new ArgumentNullException("The rdoMail is null. The confidential message could not be created. The send process will be aborted.");
        }

        /// <summary>
        /// Sets the SenderEmailAddress and the SentRepresentingEmailAddress to modify the behaviour of
        /// RDOMail.Save() and RDOMail.Send().
        ///
        /// Note: Microsoft doesn't document the limitations with this code.
        /// Here are some of the configurations:
        ///
        /// - send as self:
        ///     SE = 1
        ///     SRE = ""
        ///
        /// - send on behalf of self:
        ///     SE = 1
        ///     SRE = 1
        ///
        /// - send as delegate:
        ///     SE = 2
        ///     SRE = ""
        ///     DL SEMA = 1
        ///
        /// - send on behalf of delegate:
        ///     SE = 2
        ///     SRE = ""
        ///     DL SEMA = 0
        /// </summary>
        /// <param name="rdoMail">The <see cref="RDOMail"/> that needs to be altered concerning the given <paramref name="type"/></param>
        /// <param name="type">The delegation type that will be handled.</param>
        /// <param name="transferUploadInfoObj">Contains the sender SMTP-Address</param>
        /// <param name="userAccounts">Contains the names of the accounts whose addresses will be used as the origin sender</param>
        internal static void SetDelegationFields(RDOMail rdoMail, DelegationType type, TransferUploadInfoObj transferUploadInfoObj, ObservableCollection<AccountSettingsObj> userAccounts)
        {
            _logger.Info("Setting delegation fields for RDOMail...");
            _logger.Debug($"Delegation type is '{type}'.");

            // 1. set both delegation fields to EMPTY STRING
            rdoMail.SenderEmailAddress = string.Empty;

            // do not reset delegation fields if the mail is about to be sent on behalf of another mail address
            if (type != DelegationType.SendOnBehalfOf)
            {
                rdoMail.SentOnBehalfOfName = string.Empty;
                rdoMail.SentOnBehalfOfEmailAddress = string.Empty;
            }

            switch (type)
            {
                case DelegationType.None:
                    // With no delegation, the sender is the user's own address, shown as "Full
                    // Name <address>" or as the bare address when no name is known.
                    if (string.IsNullOrEmpty(rdoMail.SenderName))
                    {
                        string senderDisplayName = GetSenderNameOutOfSettings(transferUploadInfoObj.SenderSmtpAddress, userAccounts);
                        rdoMail.SenderName = ConcatenateEmailAddress(senderDisplayName, transferUploadInfoObj.SenderSmtpAddress);
                    }
                    _logger.Debug($"Setting SenderName of message to '{rdoMail.SenderName}'");
                    break;
                case DelegationType.SendAs:
                    // Send as takes the delegated mailbox address as the only sender, so nothing
                    // is written to the on-behalf-of fields.
                    if (string.IsNullOrEmpty(rdoMail.SenderName))
                    {
                        string senderDisplayName = GetSenderNameOutOfSettings(transferUploadInfoObj.SentOnBehalfSmtpAddress, userAccounts);
                        rdoMail.SenderName = ConcatenateEmailAddress(senderDisplayName, transferUploadInfoObj.SentOnBehalfSmtpAddress);
                    }
                    _logger.Debug($"Setting SenderName of message to '{rdoMail.SenderName}'");
                    break;
                case DelegationType.SendOnBehalfOf:
                    // Unlike the other cases, SenderName gets the display name without the address
                    // in angle brackets.
                    if (string.IsNullOrEmpty(rdoMail.SenderName))
                    {
                        string senderDisplayName = GetSenderNameOutOfSettings(transferUploadInfoObj.SenderSmtpAddress, userAccounts);
                        rdoMail.SenderName = senderDisplayName;
                    }

                    if (string.IsNullOrEmpty(rdoMail.SentOnBehalfOfName))
                    {
                        string senderDisplayName = GetSenderNameOutOfSettings(transferUploadInfoObj.SentOnBehalfSmtpAddress, userAccounts);
                        rdoMail.SentOnBehalfOfName = senderDisplayName;
                    }

                    if (string.IsNullOrEmpty(rdoMail.SentOnBehalfOfEmailAddress))
                    {
                        rdoMail.SentOnBehalfOfEmailAddress = transferUploadInfoObj.SentOnBehalfSmtpAddress;
                    }

                    _logger.Debug($"Setting SenderName of message to '{rdoMail.SenderName}'");
                    _logger.Debug($"Setting SentOnBehalfOfName of message to '{rdoMail.SentOnBehalfOfName}'");
                    _logger.Debug($"Setting SentOnBehalfOfEmailAddress of message to '{rdoMail.SentOnBehalfOfEmailAddress}'");
                    break;
                // Any DelegationType value not handled above is rejected instead of leaving the
                // fields empty.
                default:
                    throw new ArgumentOutOfRangeException("DelegationType", type, "Failed to map the delegation type!");
            }
        }

        /// <summary>
        /// Tries to retrieve the corresponding display name of a given <paramref name="emailAddress"/> out of the fetched userAccounts.
        /// </summary>
        /// <param name="emailAddress">The email address which display name needs to be retrieved.</param>
        /// <param name="userAccounts">The available accounts out of which the fullname will be derived.</param>
        /// <returns>On success the display name of the given <paramref name="emailAddress"/>, otherwise the given <paramref name="emailAddress"/>.</returns>
        private static string GetSenderNameOutOfSettings(string emailAddress, IEnumerable<AccountSettingsObj> userAccounts)
        {
            // Matching ignores case. When no account matches, the address itself is returned, so
            // callers always get a non-null name for a non-null address.
            return userAccounts.FirstOrDefault(x => x.EMailAddress.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))?.FullName ?? emailAddress;
        }

        private static string ConcatenateEmailAddress(string name, string smtpAddress)
        {
            return !string.IsNullOrEmpty(name) ? name + " <" + smtpAddress + ">" : smtpAddress;
        }
    }
}
