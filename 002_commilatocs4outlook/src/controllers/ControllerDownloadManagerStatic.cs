using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.views.transfermanager;
using NLog;
using Redemption;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.controllers
{
    /// <summary>
    /// The receiving side: recognises notification mails of transfers (by the cs-* headers the
    /// sender's add-in writes), lists them in the download manager, downloads their files
    /// from the download link into the chosen folder and imports them as the download settings say.
    /// </summary>
    public static class ControllerDownloadManagerStatic
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static PersistentDataModelUserSettings UserSettings { get; set; }

        private static PersistentDataModelUserSettings Settings { get { return UserSettings ?? PersistentDataModelUserSettings.Instance; } }

        /// <summary>
        /// Checks the mails of a comma-separated list of EntryIDs (as NewMailEx hands them on) and
        /// lists each notification mail among the downloads.
        /// </summary>
        public static void CheckIncomingMailForCryptshareDownload(string entryIdCollection)
        {
            if (string.IsNullOrEmpty(entryIdCollection))
                return;
            foreach (string entryId in entryIdCollection.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    if (AddinModule.CurrentInstance.OutlookApp.Session.GetItemFromID(entryId.Trim()) is Outlook.MailItem mail)
                        AddDownloadFromMail(mail);
                }
                catch (Exception e)
                {
                    log.Warn(e, "Failed to check mail {0} for a transfer.", entryId);
                }
            }
        }

        /// <summary>
        /// Looks through the Inboxes for notification mails that came while Outlook was closed
        /// (at most MaximumSearchDaysSinceShutdown days back, MaximumItemsToSearch mails each),
        /// then counts the ribbon badge again.
        /// </summary>
        public static void CheckForNotificationEmailsWhileOutlookWasShutdown()
        {
            DateTime since = Settings.DateOfLastOutlookShutdown;
            DateTime limit = DateTime.Now.AddDays(-Settings.MaximumSearchDaysSinceShutdown);
            if (since < limit)
                since = limit;
            foreach (Outlook.Store store in AddinModule.CurrentInstance.OutlookApp.Session.Stores)
            {
                try
                {
                    SearchFolder(store.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox), since);
                }
                catch (Exception e)
                {
                    log.Warn(e, "Failed to search a store for notification mails.");
                }
            }
            ControllerTransferManagerStatic.CheckUndownloadedTransfers();
        }

        /// <summary>The Inbox of every store and its subfolders, by path.</summary>
        private static IEnumerable<Tuple<string, Outlook.MAPIFolder>> SearchableFolders()
        {
            foreach (Outlook.Store store in AddinModule.CurrentInstance.OutlookApp.Session.Stores)
            {
                Outlook.MAPIFolder inbox = store.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
                string path = @"\\" + store.DisplayName + @"\" + inbox.Name;
                yield return Tuple.Create(path, inbox);
                foreach (Outlook.MAPIFolder folder in inbox.Folders)
                    yield return Tuple.Create(path + @"\" + folder.Name, folder);
            }
        }

        /// <summary>Lists the folders (by path) of all stores in the folder selection of the view.</summary>
        public static void ListAvailableFolderForSearch(ViewDownloadManager viewDownloadManager)
        {
            viewDownloadManager.viewSelectFolder.spFolderList.Children.Clear();
            foreach (var folder in SearchableFolders())
                viewDownloadManager.viewSelectFolder.spFolderList.Children.Add(new views.FolderListItem { cbFolderActive = { Content = folder.Item1 } });
            viewDownloadManager.viewSelectFolder.Visibility = Visibility.Visible;
        }

        /// <summary>Searches the chosen folders (by path) for notification mails.</summary>
        public static void RefreshDownloadManager(ViewDownloadManager viewDownloadManager, List<string> listOfSelectedFolder, Button btnRefresh, Button btnStop)
        {
            btnRefresh.IsEnabled = false;
            try
            {
                foreach (var folder in SearchableFolders().Where(x => listOfSelectedFolder.Contains(x.Item1)))
                    SearchFolder(folder.Item2, DateTime.Now.AddDays(-Settings.MaximumSearchDaysSinceShutdown));
            }
            finally
            {
                btnRefresh.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the downloaded files (Files) or what was imported (Import): the mail imported from
        /// the transfer, else the notification mail.
        /// </summary>
        public static void ShowImportAndDownloadData(TransferDownloadInfoObj transferDownloadInfoObj, ContentShowType contentShowType)
        {
            if (contentShowType == ContentShowType.Files && transferDownloadInfoObj.DownloadFolder != null)
                System.Diagnostics.Process.Start(transferDownloadInfoObj.DownloadFolder);
            else
                EmailDataHelper.ShowEmailByEntryID(transferDownloadInfoObj.ImportedMessageEntryID ?? transferDownloadInfoObj.ReceivedMessageEntryID);
        }

        /// <summary>The user accepted the download settings: the download starts, then the import they set.</summary>
        public static void ImportSettingsCallback(custom.DownloadProgressItem downloadProgressItem)
        {
            downloadProgressItem.downloadImportSetting.Visibility = Visibility.Collapsed;
            if (downloadProgressItem.DataContext is DownloadProgressItemViewModel viewModel)
                viewModel.CheckDownloadPrerequisites(viewModel.GetClient());
        }

        /// <summary>The user entered the transfer password: the download starts with it.</summary>
        public static void InitDownloadPasswordInputCallback(custom.DownloadProgressItem downloadProgressItem)
        {
            if (downloadProgressItem.DataContext is DownloadProgressItemViewModel viewModel)
            {
                viewModel.Password = downloadProgressItem.downloadPasswordInput.pbDownloadPassword.Password;
                downloadProgressItem.downloadPasswordInput.Visibility = Visibility.Collapsed;
                viewModel.CheckDownloadPrerequisites(viewModel.GetClient());
            }
        }

        /// <summary>
        /// A new TransferDownloadInfoObj for a notification mail (null when the mail is none or
        /// its transfer is listed already), put at the top of the downloads.
        /// </summary>
        internal static TransferDownloadInfoObj AddDownloadFromMail(Outlook.MailItem mail)
        {
            string downloadUrl = mail.GetMimeHeader("X-cs-downloadurl") ?? mail.GetMimeHeader("cs-downloadurl");
            if (string.IsNullOrEmpty(downloadUrl) || mail.IsRevocationNotification())
                return null;
            DynamicDataModelTransferManagerList list = DynamicDataModelTransferManagerList.Instance;
            if (list.ListOfDownloads.Any(x => x.ReceivedMessageEntryID == mail.EntryID))
                return null;

            DateTime.TryParse(mail.GetMimeHeader("X-cs-expirationdate") ?? mail.GetMimeHeader("cs-expirationdate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime availableTo);
            TransferDownloadInfoObj transfer = new TransferDownloadInfoObj
            {
                ReceivedMessageEntryID = mail.EntryID,
                TrackingId = mail.GetMimeHeader(TransferRevocationNotification.TrackingIdHeaderKey),
                DownloadUrl = downloadUrl,
                RecipientSmtpAddress = mail.GetMimeHeader("X-cs-recipient") ?? mail.GetMimeHeader("cs-recipient"),
                TransferSize = mail.GetMimeHeader("X-cs-transfersize") ?? mail.GetMimeHeader("cs-transfersize"),
                QuickEnabled = string.Equals(mail.GetMimeHeader("X-cs-quickenabled"), "true", StringComparison.OrdinalIgnoreCase),
                AvailableToDate = availableTo,
                Subject = mail.Subject,
                SenderSmtpAddress = mail.SenderEmailAddress,
                ReceivedDate = mail.ReceivedTime
            };
            log.Info("Notification mail {0} of transfer {1} recognised.", mail.EntryID, transfer.TrackingId);
            RunOnUiThread(() => list.ListOfDownloads.Insert(0, transfer));
            ControllerSystemIOStatic.SaveTransferHistory();
            return transfer;
        }

        /// <summary>
        /// Downloads the files of a transfer from its download link into the folder and keeps the
        /// client in ListOfDownloadWebClients while it runs. The server answers the link with the
        /// list of file names and "&amp;file=name" with a file.
        /// </summary>
        internal static void DownloadTransfer(TransferDownloadInfoObj transfer, string password, string targetFolder, WebClient client)
        {
            string baseUrl = DownloadLink(transfer, password);
            DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients[transfer.ReceivedMessageEntryID] = client;
            transfer.InProgress = true;
            try
            {
                string[] files = ListTransferFiles(transfer, password, client);
                transfer.PasswordBased = !string.IsNullOrEmpty(password);
                Directory.CreateDirectory(targetFolder);
                transfer.DownloadedFiles.Clear();
                for (int i = 0; i < files.Length; i++)
                {
                    string target = Path.Combine(targetFolder, Path.GetFileName(files[i]));
                    client.DownloadFile(baseUrl + "&file=" + Uri.EscapeDataString(files[i]), target);
                    transfer.DownloadedFiles.Add(target);
                    transfer.CurrentProgress = 100.0 * (i + 1) / files.Length;
                }
                transfer.DownloadFolder = targetFolder;
                transfer.DataDownloaded = true;
                log.Info("Transfer {0}: {1} file(s) downloaded to {2}.", transfer.TrackingId, files.Length, targetFolder);
            }
            finally
            {
                transfer.InProgress = false;
                DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.Remove(transfer.ReceivedMessageEntryID);
                ControllerSystemIOStatic.SaveTransferHistory();
            }
        }

        /// <summary>The names of the transfer's files, as the server lists them at its download link.</summary>
        internal static string[] ListTransferFiles(TransferDownloadInfoObj transfer, string password, WebClient client)
        {
            return client.DownloadString(DownloadLink(transfer, password)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string DownloadLink(TransferDownloadInfoObj transfer, string password)
        {
            return transfer.DownloadUrl + (transfer.DownloadUrl.Contains("?") ? "&" : "?") + "password=" + Uri.EscapeDataString(password ?? "");
        }

        /// <summary>
        /// Does with downloaded files what the download settings of their kind say (encrypted
        /// message only, files only, or both): the encrypted message (.eml) is imported as a mail
        /// into the notification mail's folder, under the decryption category, its subject between
        /// the decryption prefix and suffix; the other files are added to that mail or, with no
        /// message in the transfer, to the notification mail; the files not to be kept are removed
        /// from the folder (and the list); the notification mail is deleted when asked. Returns the
        /// EntryID of the imported mail (null when none was imported).
        /// </summary>
        internal static string ImportDownloadedFiles(string notificationEntryId, List<string> downloadedFiles)
        {
            DownloadSettings settings = Settings.DownloadSettings;
            string eml = downloadedFiles.FirstOrDefault(x => ConfidentialMessageHelper.IsConfidentialMessage(Path.GetFileName(x)));
            List<string> files = downloadedFiles.Where(x => x != eml).ToList();
            bool both = eml != null && files.Count > 0;
            bool importEml = eml != null && (both ? settings.EmlAndFileDownloadSettings.ImportEmlAfterDownload : settings.EmlDownloadSettings.ImportEmlAfterDownload);
            bool keepEml = both ? settings.EmlAndFileDownloadSettings.SaveDataAfterDownload : settings.EmlDownloadSettings.SaveEmlAfterDownload;
            bool keepFiles = eml != null ? settings.EmlAndFileDownloadSettings.SaveDataAfterDownload : settings.FileDownloadSettings.SaveDataAfterDownload;
            bool addFiles = eml != null ? importEml && settings.EmlAndFileDownloadSettings.ImportDataToEmlAfterDownload : settings.FileDownloadSettings.ImportDataAfterDownload;
            bool deleteNotification = both ? settings.EmlAndFileDownloadSettings.DeleteNotificationMailAfterDownload
                : eml != null ? settings.EmlDownloadSettings.DeleteNotificationMailAfterDownload : settings.FileDownloadSettings.DeleteNotificationMailAfterDownload;

            RDOSession session = RedemptionHelper.GetRDOSession();
            RDOMail target = session.GetMessageFromID(notificationEntryId);
            if (importEml)
            {
                var notification = (Outlook.MailItem)AddinModule.CurrentInstance.OutlookApp.Session.GetItemFromID(notificationEntryId);
                target = ((RDOFolder)session.GetRDOObjectFromOutlookObject(notification.Parent)).Items.Add("IPM.Note");
                target.Import(eml, rdoSaveAsType.olRFC822);
                target.Subject = Settings.MailDecryptionCategorySubjectPrefix + target.Subject + Settings.MailDecryptionCategorySubjectSuffix;
                target.Save();
            }
            if (addFiles && files.Count > 0)
                RedemptionHelper.AddEmailAttachments(target, files);
            // SetCategory takes the colour one below the category colour the setting holds
            if (importEml)
                RedemptionHelper.SetCategory(Settings.MailDecryptionCategoryName, Settings.MailDecryptionCategoryColor.Value - 1, target);
            foreach (string file in downloadedFiles.Where(x => !(x == eml ? keepEml : keepFiles)).ToList())
            {
                File.Delete(file);
                downloadedFiles.Remove(file);
            }
            if (deleteNotification)
                RedemptionHelper.DeleteMailItem(notificationEntryId);
            log.Info("Downloaded files of notification mail {0} imported as set.", notificationEntryId);
            return importEml ? target.EntryID : null;
        }

        private static void SearchFolder(Outlook.MAPIFolder folder, DateTime since)
        {
            int searched = 0;
            foreach (object item in folder.Items)
            {
                if (++searched > Settings.MaximumItemsToSearch)
                    break;
                if (item is Outlook.MailItem mail && mail.ReceivedTime >= since)
                    AddDownloadFromMail(mail);
            }
        }

        private static void RunOnUiThread(Action action)
        {
            if (Application.Current?.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
                Application.Current.Dispatcher.Invoke(action);
            else
                action();
        }
    }
}
