using System;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using NLog;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Turns the recipients and address entries of a mail into SMTP addresses and address book
    /// details (names, telephone numbers) through Outlook's object model.
    /// </summary>
    public static class ResolveAddressHelper
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The SMTP address of an address Outlook can resolve (an Exchange address, a display
        /// name); the address itself when Outlook cannot.
        /// </summary>
        public static string GetSMTPAddressViaOutlookObjectModel(string address)
        {
            try
            {
                Outlook.Recipient recipient = AddinModule.CurrentInstance.OutlookApp.Session.CreateRecipient(address);
                if (recipient.Resolve())
                    return GetSmtpAddress(recipient.AddressEntry) ?? address;
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to resolve '{0}' through Outlook.", address);
            }
            return address;
        }

        /// <summary>
        /// The To, Cc and Bcc recipients of the mail as SMTP addresses (unresolvable ones under
        /// their name).
        /// </summary>
        public static RecipientsTypeObj ResolveRecipients(Outlook.MailItem mail)
        {
            RecipientsTypeObj result = new RecipientsTypeObj();
            foreach (Outlook.Recipient recipient in mail.Recipients)
            {
                string address = recipient.Resolve() ? GetSmtpAddress(recipient.AddressEntry) : null;
                if (address == null)
                    address = recipient.Address != null && recipient.Address.IsValidSmtpAddress() ? recipient.Address : GetSMTPAddressViaOutlookObjectModel(recipient.Address ?? recipient.Name);

                if (recipient.Type == (int)Outlook.OlMailRecipientType.olCC)
                    result.RecipientsCC.Add(address);
                else if (recipient.Type == (int)Outlook.OlMailRecipientType.olBCC)
                    result.RecipientsBCC.Add(address);
                else
                    result.RecipientsTO.Add(address);
            }
            log.Debug("Recipients: {0} To, {1} Cc, {2} Bcc", result.RecipientsTO.Count, result.RecipientsCC.Count, result.RecipientsBCC.Count);
            return result;
        }

        /// <summary>
        /// What the address book knows of an address entry: its SMTP address, the names and the
        /// telephone numbers (label, number).
        /// </summary>
        public static RecipientAddressBookEntryWrapperObj GetSummaryOfAllAddressBookEntriesBySmtpAddress(Outlook.AddressEntry addressEntry)
        {
            RecipientAddressBookEntryWrapperObj result = new RecipientAddressBookEntryWrapperObj { SmtpAddress = GetSmtpAddress(addressEntry) };
            Outlook.ExchangeUser user = addressEntry.GetExchangeUser();
            if (user != null)
            {
                if (!string.IsNullOrEmpty(user.FirstName)) result.ListFirstNames.Add(user.FirstName);
                if (!string.IsNullOrEmpty(user.LastName)) result.ListLastNames.Add(user.LastName);
                if (!string.IsNullOrEmpty(user.BusinessTelephoneNumber))
                    result.ListOfTelephoneNumbers.Add(new Tuple<string, string>("Business", user.BusinessTelephoneNumber));
            }
            return result;
        }

        private static string GetSmtpAddress(Outlook.AddressEntry addressEntry)
        {
            if (addressEntry == null)
                return null;
            if (addressEntry.Address != null && addressEntry.Address.IsValidSmtpAddress())
                return addressEntry.Address;
            return addressEntry.GetExchangeUser()?.PrimarySmtpAddress;
        }
    }
}
