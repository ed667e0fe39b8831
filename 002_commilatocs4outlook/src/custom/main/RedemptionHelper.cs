using System;
using System.Collections.ObjectModel;
using System.Linq;
using AddinExpress.MSO;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.redemption;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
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

        private static RDOSession _session;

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

        /// <summary>The value of an internet header of the mail, found in its transport headers.</summary>
        public static string SearchForHeaderTag(string headerName, RDOMail rdoMail, Outlook.MailItem mail)
        {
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
    }
}
