/*
 * Checks what ImportDownloadedFiles does with a transfer's downloaded files under the static
 * download settings, once the add-in is loaded into the Outlook application. Each case makes a
 * notification mail with Deliver, writes the files into a folder that belongs to this test
 * instance, and passes the notification's entry ID with the file list. The call returns the
 * imported mail's entry ID or null, and it either empties the list it is given or keeps it. The
 * settings sit in a static field, so Dispose clears them before it removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using Redemption;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace tests
{
    /// <summary>What becomes of a downloaded transfer, as the download settings of its kind say.</summary>
    [Collection("Outlook stand-in process")]
    public class Part002DownloadTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits) gives each test instance its own folder, so
        /// File.Copy never meets files left by another run.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "t002download-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Cleared so that later tests in the collection do not run under these download
            // settings.
            ControllerDownloadManagerStatic.UserSettings = null;
            try { Directory.Delete(folder, true); } catch (Exception) { }
        }

        /// <summary>A downloaded file of the transfer, in the download folder.</summary>
        private string File(string name, string copyOf = null)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            // With copyOf the file is a copy of that path. File.Copy throws when the target
            // already exists, so each name can be used only once per folder.
            if (copyOf != null)
                System.IO.File.Copy(copyOf, path);
            else
                System.IO.File.WriteAllText(path, "figures");
            return path;
        }

        [Fact]
        public void DownloadedMessageIsImportedAndFilesGoWhereTheSettingsSay()
        {
            var outlook = new Outlook.Application();
            Part002StartupTests.Load(outlook);
            // The suffix comes back at the end of the imported subject checked below: "DECRYPTED
            // Quarterly figures (decrypted)".
            var settings = new PersistentDataModelUserSettings { MailDecryptionCategorySubjectSuffix = " (decrypted)" };
            settings.DownloadSettings.EmlAndFileDownloadSettings.ImportEmlAfterDownload = true;
            settings.DownloadSettings.EmlAndFileDownloadSettings.ImportDataToEmlAfterDownload = true;
            settings.DownloadSettings.EmlAndFileDownloadSettings.DeleteNotificationMailAfterDownload = true;
            settings.DownloadSettings.FileDownloadSettings.ImportDataAfterDownload = true;
            settings.DownloadSettings.FileDownloadSettings.SaveDataAfterDownload = true;
            ControllerDownloadManagerStatic.UserSettings = settings;
            const string to = "carol@example.com";

            // the sender's message, saved as the sending side saves it, and a file: imported, the file on it, nothing kept
            RDOMail sent = RedemptionHelper.GetRDOSession().GetDefaultFolder(rdoDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            sent.Subject = "Quarterly figures";
            sent.Body = "confidential";
            var files = new List<string> { File("encrypted_message.eml", RedemptionHelper.SaveEmlToTemp(sent, null)), File("report.pdf") };
            var notification = ((Outlook.ApplicationClass)outlook).Deliver("bob@example.org", "Bob", to, "Bob sent you a transfer", "");
            var inbox = (Outlook.MAPIFolder)notification.Parent;

            // The list holds an .eml and a PDF, and the settings import the message, put the data
            // on it and delete the notification, so the result is the new mail's entry ID.
            string imported = ControllerDownloadManagerStatic.ImportDownloadedFiles(notification.EntryID, files);

            var mail = (Outlook.MailItem)outlook.Session.GetItemFromID(imported);
            Assert.Same(inbox, mail.Parent);
            Assert.Equal("DECRYPTED Quarterly figures (decrypted)", mail.Subject);
            Assert.Equal("DECRYPTED", mail.Categories);
            Assert.Equal((Outlook.OlCategoryColor)2, outlook.Session.Categories["DECRYPTED"].Color);
            Assert.Equal("report.pdf", Assert.Single(mail.Attachments.Cast<Outlook.Attachment>()).FileName);
            Assert.DoesNotContain(notification, inbox.Items.Cast<object>());
            // SaveDataAfterDownload is set, yet a message import attaches the file and keeps
            // nothing: the list is emptied and the folder holds no files.
            Assert.Empty(files);
            Assert.Empty(Directory.GetFiles(folder));

            // files only: added to the notification mail, which stays, and kept in the folder
            notification = ((Outlook.ApplicationClass)outlook).Deliver("bob@example.org", "Bob", to, "Bob sent you files", "");
            files = new List<string> { File("report.pdf") };
            // Without an .eml the call returns null and attaches the file to the notification. The
            // list still holds the file's path in the folder.
            Assert.Null(ControllerDownloadManagerStatic.ImportDownloadedFiles(notification.EntryID, files));
            Assert.Equal("report.pdf", Assert.Single(notification.Attachments.Cast<Outlook.Attachment>()).FileName);
            Assert.Contains(notification, inbox.Items.Cast<object>());
            Assert.Equal(new[] { Path.Combine(folder, "report.pdf") }, files);
            Assert.True(System.IO.File.Exists(files[0]));
        }
    }
}
