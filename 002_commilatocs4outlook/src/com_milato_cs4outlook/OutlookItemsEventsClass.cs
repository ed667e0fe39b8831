/*
 * Handles items added to an Outlook folder watched through Add-in Express. Suppose the
 * MarkSentItemForDeletion setting is on and a mail item lands in its store's default Sent Mail
 * folder. That item is deleted only if its CS4OPROPS-ScheduledForDeletion property is true. Any
 * other mail item's EntryID goes to the download manager's Cryptshare check. Non-mail items are
 * ignored, and any exception is logged as a warning rather than passed back to Outlook.
 */
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace com_milato_cs4outlook
{
    public class OutlookItemsEventsClass : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public OutlookItemsEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
        }

        public override void ItemAdd(object item, object sourceFolder)
        {
            log.Trace("Started to fire event 'OutlookItemsEventsClass ItemAdd' ...");
            try
            {
                if (item is MailItem mailItem)
                {
                    // The setting is checked first, so the COM lookups in IsSentItemsFolder run
                    // only when it is on. An unmarked mail item in Sent Mail is neither deleted
                    // nor checked for downloads.
                    if (com.milato.cs4outlook.models.main.PersistentDataModelUserSettings.Instance.MarkSentItemForDeletion && mailItem.Parent is Folder folder && IsSentItemsFolder(folder))
                    {
                        // This is our fake delete in Outlook
                        HandleMarkedItemDeletion(mailItem);
                    }
                    else
                    {
                        com.milato.cs4outlook.controllers.ControllerDownloadManagerStatic.CheckIncomingMailForCryptshareDownload(mailItem.EntryID);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Failed to process outlook items events class item add!");
            }
        }

        private static void HandleMarkedItemDeletion(MailItem mailItem)
        {
            // A null property value converts to false, so the item is left in place.
            var scheduledForDeletion = Convert.ToBoolean(com.milato.cs4outlook.custom.main.EmailDataHelper.GetCS4OPROPS<object>(mailItem, "CS4OPROPS-ScheduledForDeletion"));
            // But we only do this if this is actually one of our marked items
            if (scheduledForDeletion)
            {
                mailItem.Delete();
            }
        }

        private static bool IsSentItemsFolder(Folder folder)
        {
            Store store = null;
            MAPIFolder sentMailFolder = null;
            try
            {
                store = folder.Store;
                if (store == null) throw new com.milato.cs4outlook.custom.main.MailboxException("Store is null.");
                sentMailFolder = store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                if (sentMailFolder == null) throw new com.milato.cs4outlook.custom.main.MailboxException("Sent mail folder is null.");
                // Folders are matched by EntryID against the store's default Sent Mail folder.
                return folder.EntryID == sentMailFolder.EntryID;
            }
            catch (Exception e) when (e is COMException || e is com.milato.cs4outlook.custom.main.MailboxException)
            {
                // A COM failure or a missing store or folder yields false, so the item falls
                // through to the download check.
                log.Warn(e, "Failed to determine if given folder is sent items folder! Assuming false...");
                return false;
            }
            finally
            {
                // Both COM objects fetched here are released on every path, including the return
                // and the exception cases.
                if (sentMailFolder != null) Marshal.ReleaseComObject(sentMailFolder);
                if (store != null) Marshal.ReleaseComObject(store);
            }
        }
    }
}
