using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using AddinExpress.OL;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.redemption;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using NLog;
using Redemption;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// Mail, account and folder work through Redemption, on a session that shares Outlook's
    /// logon.
    /// </summary>
    public static class RedemptionHelper
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>Named-property namespace under which the internet headers of a mail lie.</summary>
        private const string MimeHeaderSchemaName = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";

        /// <summary>The transport headers (PR_TRANSPORT_MESSAGE_HEADERS) of a received mail.</summary>
        private const string TransportHeadersTag = "http://schemas.microsoft.com/mapi/proptag/0x007D001F";

        /// <summary>The content id (PR_ATTACH_CONTENT_ID) an HTML body refers to as "cid:".</summary>
        private const string ContentIdTag = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

        private static RDOSession _session;

        private static string TempFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\CS4O-Temp\";

        private static Outlook.Application OutlookApp => (Outlook.Application)ADXAddinModule.CurrentInstance.HostApplication;

        /// <summary>The session, made once and attached to Outlook's MAPI session.</summary>
        public static RDOSession GetRDOSession()
        {
            if (_session == null)
            {
                RDOSession session = RedemptionLoader.new_RDOSession();
                session.MAPIOBJECT = OutlookApp.Session.MAPIOBJECT;
                _session = session;
            }
            return _session;
        }

        public static RDOMail GetRDOmailFromOutlookMail(this Outlook.MailItem mail, RDOSession session = null)
        {
            return (session ?? GetRDOSession()).GetMessageFromID(mail.EntryID);
        }

        /// <summary>The profile's default account (the first one), as a one-entry list.</summary>
        public static ObservableCollection<AccountListObj> GetPrimaryUserAccount()
        {
            return new ObservableCollection<AccountListObj> { new AccountListObj(GetStandardAccountSMTPAddress()) };
        }

        /// <summary>Every mail account of the profile, by SMTP address, without duplicates.</summary>
        public static ObservableCollection<AccountListObj> GetListOfAllUserAccount(Outlook.NameSpace olSession, RDOSession rdoSession)
        {
            var accounts = new ObservableCollection<AccountListObj>();
            foreach (RDOAccount account in rdoSession.Accounts)
                if (!string.IsNullOrEmpty(account.SMTPAddress) && !accounts.Any(x => x.AccountEmail.Equals(account.SMTPAddress, StringComparison.OrdinalIgnoreCase)))
                    accounts.Add(new AccountListObj(account.SMTPAddress));
            log.Debug("{0} mail accounts found.", accounts.Count);
            return accounts;
        }

        public static string GetStandardAccountSMTPAddress()
        {
            return OutlookApp.Session.Accounts.Count > 0 ? OutlookApp.Session.Accounts[1].SmtpAddress : null;
        }

        /// <summary>Address of the default account (used when settings of an earlier version are taken over).</summary>
        public static string GetStandardAccount()
        {
            return GetStandardAccountSMTPAddress();
        }

        public static string GetSmtpSenderAddressFromOutlookItemViaExchangeServer(Outlook.MailItem mail)
        {
            Outlook.AddressEntry sender = mail.Sender;
            if (sender.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
                return sender.GetExchangeUser().PrimarySmtpAddress;
            return sender.Address;
        }

        public static Outlook.Account GetOutlookAccountBySmtpAddress(string smtpAddress)
        {
            return OutlookApp.Session.Accounts.Cast<Outlook.Account>()
                .FirstOrDefault(x => string.Equals(x.SmtpAddress, smtpAddress, StringComparison.OrdinalIgnoreCase));
        }

        public static RDOAccount GetRdoAccountBySmtpAddress(string smtpAddress)
        {
            return GetRDOSession().Accounts.Cast<RDOAccount>()
                .FirstOrDefault(x => string.Equals(x.SMTPAddress, smtpAddress, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The Exchange mailbox of the address, or null when it has none.</summary>
        public static RDOExchangeMailboxStore GetRdoExchangeStoreBySmtpAddress(string smtpAddress)
        {
            return GetRdoAccountBySmtpAddress(smtpAddress)?.Store as RDOExchangeMailboxStore;
        }

        /// <summary>A default folder of the address's mailbox; the profile's default one when the address has no account.</summary>
        public static RDOFolder GetDefaultFolderFromSmtpAddress(string smtpAddress, rdoDefaultFolders folder)
        {
            RDOAccount account = GetRdoAccountBySmtpAddress(smtpAddress);
            return account != null ? account.Store.GetDefaultFolder(folder) : GetRDOSession().GetDefaultFolder(folder);
        }

        public static string GetSmtpAddressFromStoreId(string storeId)
        {
            RDOStore store = GetRDOSession().GetStoreFromID(storeId);
            return GetRDOSession().Accounts.Cast<RDOAccount>().FirstOrDefault(x => x.Store.EntryID == store.EntryID)?.SMTPAddress;
        }

        public static void DeleteMailItem(string entryId)
        {
            GetRDOSession().GetMessageFromID(entryId).Delete();
        }

        public static void AddXHeaderToRdoMailItem(RDOMail mail, string name, string value)
        {
            mail[MimeHeaderSchemaName + name] = value;
            mail.Save();
        }

        public static void AddXHeaderToOlMailItem(Outlook.MailItem mail, string name, string value)
        {
            mail.PropertyAccessor.SetProperty(MimeHeaderSchemaName + name, value);
        }

        /// <summary>Writes the label's header into the mail, so receivers can read the classification.</summary>
        public static void AddSelectedClassificationInfoToEmail(RDOMail mail, EmailClassificationSettingsObj classification)
        {
            if (!string.IsNullOrEmpty(classification.HeaderName) && !string.IsNullOrEmpty(classification.HeaderValue))
                AddXHeaderToRdoMailItem(mail, classification.HeaderName, classification.HeaderValue);
        }

        /// <summary>The value of an internet header of the mail, found in its transport headers; none without a mail.</summary>
        public static string SearchForHeaderTag(string headerName, RDOMail rdoMail, Outlook.MailItem mail)
        {
            if (rdoMail == null && mail == null)
                return null;
            RDOMail message = rdoMail ?? mail.GetRDOmailFromOutlookMail();
            return SmtpHelper.SearchForHeaderTag(headerName, Convert.ToString(message[TransportHeadersTag]));
        }

        /// <summary>Files the mail under the label as Outlook category (created with the colour when missing).</summary>
        public static void SetCategory(string label, int colorIndex, RDOMail mail)
        {
            Outlook.NameSpace session = OutlookApp.Session;
            if (!session.Categories.Cast<Outlook.Category>().Any(x => x.Name == label))
                session.Categories.Add(label, (Outlook.OlCategoryColor)(colorIndex + 1));
            var olMail = (Outlook.MailItem)session.GetItemFromID(mail.EntryID);
            olMail.Categories = string.IsNullOrEmpty(olMail.Categories) ? label : olMail.Categories + ", " + label;
            olMail.Save();
        }

        /// <summary>Makes the account's address the sender of the mail.</summary>
        public static void SetSenderSmtpAddress(RDOMail mail, AccountSettingsObj account)
        {
            RDOAccount rdoAccount = GetRdoAccountBySmtpAddress(account.ResponsibleOutlookAccountSMTP ?? account.EMailAddress);
            if (rdoAccount != null)
                mail.Account = rdoAccount;
            mail.SenderEmailAddress = account.EMailAddress;
        }

        /// <summary>A copy of the mail in the folder.</summary>
        public static RDOMail CopyRdoMailItem(RDOMail mail, RDOFolder folder)
        {
            RDOMail copy = folder.Items.Add("IPM.Note");
            mail.CopyTo(copy);
            copy.Save();
            return copy;
        }
        /// <summary>
        /// Saves the mail's file attachments to its temp folder (named by its EntryID). Pictures
        /// the HTML body shows inline stay with the body and are left out. Each tuple holds the
        /// temp path, the attachment's file name and its position in the mail; null when the
        /// attachments could not be saved.
        /// </summary>
        public static List<Tuple<string, string, int>> GetEmailAttachmentsAndSaveToTemp(Outlook.MailItem mail, ADXOlForm form)
        {
            try
            {
                var saved = new List<Tuple<string, string, int>>();
                int position = 0;
                foreach (Outlook.Attachment attachment in mail.Attachments)
                {
                    position++;
                    if (IsInlinePicture(attachment, mail))
                        continue;
                    saved.Add(Tuple.Create(SaveSingleAttachmentToTemp(attachment, mail), attachment.FileName, position));
                }
                log.Debug("{0} attachments saved to temp.", saved.Count);
                return saved;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to save the attachments of the mail to temp.");
                return null;
            }
        }

        /// <summary>Saves one attachment into the mail's temp folder; returns the path.</summary>
        public static string SaveSingleAttachmentToTemp(Outlook.Attachment attachment, Outlook.MailItem olMailItem)
        {
            if (string.IsNullOrEmpty(olMailItem.EntryID))
                olMailItem.Save();
            string folder = TempFolder + olMailItem.EntryID + @"\";
            Directory.CreateDirectory(folder);
            string path = folder + attachment.FileName;
            attachment.SaveAsFile(path);
            return path;
        }

        /// <summary>
        /// Removes from the mail the attachments taken over (by file name), or, with no list, every
        /// attachment but the inline pictures. Without a mail, the mail of the active compose window.
        /// </summary>
        public static void RemoveAllAttachments(Outlook.MailItem olMailItem = null, List<Tuple<string, string, int>> addedAttachments = null)
        {
            Outlook.MailItem mail = olMailItem ?? OutlookApp.ActiveInspector()?.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return;
            foreach (Outlook.Attachment attachment in mail.Attachments.Cast<Outlook.Attachment>().ToList())
            {
                bool remove = addedAttachments != null
                    ? addedAttachments.Any(x => x.Item2 == attachment.FileName)
                    : !IsInlinePicture(attachment, mail);
                if (remove)
                    attachment.Delete();
            }
        }

        /// <summary>
        /// Puts the listed files back on the mail of the active compose window as normal
        /// attachments; false when that failed.
        /// </summary>
        public static bool AddOlEmailAttachments(ObservableCollection<AttachmentObj> attachments)
        {
            try
            {
                var mail = (Outlook.MailItem)OutlookApp.ActiveInspector().CurrentItem;
                foreach (AttachmentObj attachment in attachments)
                    mail.Attachments.Add(attachment.FilePath, Outlook.OlAttachmentType.olByValue);
                return true;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to attach the files to the mail.");
                return false;
            }
        }

        public static void AddEmailAttachments(RDOMail mail, IEnumerable<string> filePaths)
        {
            foreach (string path in filePaths)
                mail.Attachments.Add(path);
            mail.Save();
        }

        public static void AddEmailAttachments(RDOMail mail, IEnumerable<AttachmentObj> files)
        {
            AddEmailAttachments(mail, files.Select(x => x.FilePath));
        }

        /// <summary>
        /// Saves the message as an internet mail file (encrypted_message.eml) into a new temp
        /// folder of its own; returns the path.
        /// </summary>
        public static string SaveEmlToTemp(RDOMail mail, TransferSettingsObj transferSettings)
        {
            string folder = TempFolder + Guid.NewGuid().ToString("N") + @"\";
            Directory.CreateDirectory(folder);
            string path = folder + ConstantsModel.CONFIDENTIAL_MESSAGE_NAMING.First();
            mail.SaveAs(path, rdoSaveAsType.olRFC822);
            return path;
        }

        /// <summary>A picture the HTML body shows through its content id.</summary>
        private static bool IsInlinePicture(Outlook.Attachment attachment, Outlook.MailItem mail)
        {
            string contentId;
            try
            {
                contentId = attachment.PropertyAccessor.GetProperty(ContentIdTag) as string;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
            return !string.IsNullOrEmpty(contentId) && mail.BodyFormat == Outlook.OlBodyFormat.olFormatHTML
                   && (mail.HTMLBody ?? "").IndexOf("cid:" + contentId, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
