/*
 * Shows the dialog that reports files removed from a transfer during preprocessing, and wires its
 * callbacks to resume or cancel the deferred notification mails. Resuming imports the saved sender
 * notification into Sent Items, sends each saved recipient notification through the Outbox, and
 * marks the transfer Resumed; any failure cancels it and deletes the imported item. Cancelling
 * revokes the transfer on the server, but only while it waits for user input. The shared
 * TransferUploadInfoObj carries ErrorState, the PendingEmailLocation folder of saved .msg files,
 * and the SentMessageEntryID used for rollback.
 */
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.windows;
using Cryptshare.API;
using Microsoft.Win32;
using System;
using System.Windows.Forms;
using NLog;
using Redemption;
using Outlook = Microsoft.Office.Interop.Outlook;
using com.milato.cs4outlook.custom.main;
using System.IO;
using System.Runtime.InteropServices;

namespace com.milato.cs4outlook.custom.helpers
{
    internal static class PreprocessingFileDialogHelper
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        internal static void ShowPreprocessingRemovedFilesDialog(TransferUploadInfoObj transferUploadInfoObj, Client client)
        {
            // Cancel and resume logic are handed to the dialog as callbacks, each closing over the
            // same transfer object and, for cancel, the client.
            var louErroredFilesDialog = new WindowPreProcessingResult(transferUploadInfoObj,
                transferUploadInfoObj.ErrorStatus.ErroredFiles, transferUploadInfoObj.ErrorStatus.AllFilesRemoved,
                transferUploadInfoObj.ErrorStatus.State == UploadErrorState.Resumed,
                () => CancelDeferredTransferMails(transferUploadInfoObj, client),
                null,
                () => ProcessDeferredTransferMails(transferUploadInfoObj));

            // ShowDialog is modal, so this call returns only after the dialog closes.
            louErroredFilesDialog.ShowDialog();
        }

        private static void ProcessDeferredTransferMails(TransferUploadInfoObj transferUploadInfoObj)
        {
            log.Info("Processing deferred transfer mails...");

            try
            {
                // Import runs first so that SentMessageEntryID is set before any recipient mail
                // goes out, which lets a later failure delete that sent item.
                ImportSenderNotification(transferUploadInfoObj);
                SendDeferredTransferMails(transferUploadInfoObj);
                // Resumed is set only after both steps succeed.
                transferUploadInfoObj.ErrorState = UploadErrorState.Resumed;
            }
            catch (Exception ex)
            {
                transferUploadInfoObj.ErrorState = UploadErrorState.Cancelled;
                // Rolls back the Sent Items copy by the entry ID recorded during import.
                RedemptionHelper.DeleteMailItem(transferUploadInfoObj.SentMessageEntryID);
                ControllerExceptionsStatic.ProcessException(ex, "Failed to process notification emails for resumed transfer. The transfer has been cancelled.");
            }
            finally
            {
                // Runs on success and failure alike, so the saved .msg files never outlive this
                // attempt.
                DeleteTemporaryMailFiles(transferUploadInfoObj);
            }
        }

        private static void SendDeferredTransferMails(TransferUploadInfoObj transferUploadInfoObj)
        {
            log.Debug("Sending deferred transfer emails...");

            RDOMail newMail = null;
            RDOFolder outboxFolder = null;
            Outlook.NameSpace mapiNamespace = null;

            try
            {
                // Get outbox folder
                var rdoSession = RedemptionHelper.GetRDOSession();
                outboxFolder = rdoSession.GetDefaultFolder(rdoDefaultFolders.olFolderOutbox);

                var recipientNotificationDirectoryPath = Path.Combine(
                    transferUploadInfoObj.PendingEmailLocation,
                    "recipient-notifications");
                var recipientNotificationDirectory = new DirectoryInfo(recipientNotificationDirectoryPath);

                // The count covers files of any extension, while only *.msg files are sent below;
                // a missing folder throws from GetFiles.
                if (recipientNotificationDirectory.GetFiles().Length == 0)
                    throw new FileNotFoundException("No notification messages to be sent were found.");

                foreach (var file in recipientNotificationDirectory.GetFiles("*.msg"))
                {
                    log.Trace($"Preparing to send out {file.Name}...");

                    // Each saved .msg is imported into a fresh Outbox item and sent as its own
                    // mail.
                    newMail = outboxFolder.Items.Add("IPM.Note");
                    newMail.Import(file.FullName);

                    newMail.Send();
                }

                mapiNamespace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                // Passing false asks for no progress dialog; this starts delivery of the queued
                // items.
                mapiNamespace.SendAndReceive(false);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to send the deferred transfer emails.");
                // Rethrows so that ProcessDeferredTransferMails can cancel the transfer and roll
                // back.
                throw;
            }
            finally
            {
                if (mapiNamespace != null) Marshal.ReleaseComObject(mapiNamespace);
                if (outboxFolder != null) Marshal.ReleaseComObject(outboxFolder);
                if (newMail != null) Marshal.ReleaseComObject(newMail);
            }
        }

        private static void ImportSenderNotification(TransferUploadInfoObj transferUploadInfoObj)
        {
            log.Debug("Importing sender notification into the sender's sent items...");

            RDOMail messageItem = null;
            RDOFolder sentItemsFolder = null;

            try
            {
                // The sender notification is expected under a fixed name inside the sent-items
                // subfolder of PendingEmailLocation.
                var senderNotificationFullPath = Path.Combine(transferUploadInfoObj.PendingEmailLocation, "sent-items", "sender-notification.msg");
                if (!File.Exists(senderNotificationFullPath))
                {
                    throw new FileNotFoundException("No sender notification was found.");
                }

                // Get sent items folder
                sentItemsFolder = RedemptionHelper.GetDefaultFolderFromSmtpAddress(transferUploadInfoObj.SenderSmtpAddress, rdoDefaultFolders.olFolderSentMail);

                messageItem = sentItemsFolder.Items.Add("IPM.Note");
                messageItem.Import(senderNotificationFullPath);
                messageItem.Save();

                // The entry ID is read after Save and kept on the shared object so the caller can
                // roll back.
                transferUploadInfoObj.SentMessageEntryID = messageItem.EntryID;
            }
            catch (Exception ex)
            {
                if (messageItem != null)
                {
                    // Removes a half-imported item before rethrowing.
                    RedemptionHelper.DeleteMailItem(messageItem.EntryID);
                }

                log.Error(ex, "Failed to import the sender notification.");
                throw;
            }
            finally
            {
                if (sentItemsFolder != null) Marshal.ReleaseComObject(sentItemsFolder);
                if (messageItem != null) Marshal.ReleaseComObject(messageItem);
            }
        }

        private static void CancelDeferredTransferMails(TransferUploadInfoObj transferUploadInfoObj, Client client)
        {
            // Acts only while the transfer waits for the user, so a call after a resume or an
            // earlier cancel does nothing.
            if (transferUploadInfoObj.ErrorState != UploadErrorState.PendingUserInput)
                return;

            // Revoke transfer, since otherwise this transfer may stay on the server
            transferUploadInfoObj.ErrorState = UploadErrorState.Cancelled;

            try
            {
                // The state is already Cancelled and the local files are removed first, so both
                // hold even if revocation fails.
                DeleteTemporaryMailFiles(transferUploadInfoObj);

                // notifyRecipients = false, since we do not want to inform anyone about the revocation at this point
                client.RevokeTransfer(transferUploadInfoObj.TrackingId, false, false, null);
            }
            catch (Exception ex)
            {
                // Revocation errors are only logged, and the user's cancel still completes.
                log.Warn(ex, "Failed to revoke pending transfer - transfer files may still reside on the server.");
                // Suppress this exception.
            }
        }

        private static void DeleteTemporaryMailFiles(TransferUploadInfoObj transferUploadInfoObj)
        {
            // Deletes the folder recursively; a missing folder is left alone.
            if (Directory.Exists(transferUploadInfoObj.PendingEmailLocation))
                Directory.Delete(transferUploadInfoObj.PendingEmailLocation, true);
        }
    }
}
