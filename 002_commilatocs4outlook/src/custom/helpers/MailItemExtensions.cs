/*
 * Extension methods that read and write per-mail markers on Outlook and Redemption mail items:
 * MIME headers, a sensitive-information flag and the total attachment size. Header reads go
 * through the Outlook PropertyAccessor using a named-property prefix. IsRevocationNotification
 * builds on GetMimeHeader by testing for the revocation header.
 */
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.emailclassification;
using NLog;
using Outlook = Microsoft.Office.Interop.Outlook;
using RDO = Redemption;
using System;
using System.Runtime.InteropServices;

namespace com.milato.cs4outlook.custom.helpers
{
    public static class MailItemExtensions
    {
        static private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The header name is appended directly to this prefix to form the PropertyAccessor
        /// property name, e.g. key X-Foo becomes the prefix followed by X-Foo.
        /// </summary>
        private const string MimeHeaderSchemaName = "http://schemas.microsoft.com/mapi/string/" +
            "{00020386-0000-0000-C000-000000000046}/";

        public static void AddMimeHeader(this RDO.RDOMail mail, string key, string value)
        {
            log.Trace($"Adding a mime header with key '{key}' and value '{value}'...");
            RedemptionHelper.AddXHeaderToRdoMailItem(mail, key, value);
        }

        public static string GetMimeHeader(this Outlook.MailItem mail, string key)
        {
            try
            {
                log.Trace($"Trying to access mail header '{key}'...");
                // use protected string value to retrieve header, since all
                // mime header fields are protected.
                // https://rdoapi.dimastr.com/ClassMC/RDOMail/Properties/_PR_TRANSPORT_MESSAGE_HEADERS_AS_STREAM.htm
                dynamic value = mail.PropertyAccessor.GetProperty(MimeHeaderSchemaName + key);
                log.Trace($"Header result: {value}");
                return value;
            }
            catch (COMException)
            {
                // A COMException, such as the one raised for a header the mail does not carry, is
                // reported as null, which callers treat as not present.
                return null;
            }
        }


        public static void MarkAsSensitiveInformation(this Outlook.MailItem mailItem)
        {
            log.Trace("Marking the Outlook mail item for 'sensitive data'...");
            EmailDataHelper.AddCS4OPROPS(mailItem, "CS4OPROPS-SensitiveInformation", true);
        }


        public static bool HasSensitiveInformation(this Outlook.MailItem mailItem)
        {
            log.Trace("Checking if the Outlook mail item is marked as 'sensitive data'...");
            // Convert.ToBoolean maps a null object to false, so a flag that reads back as null
            // counts as not sensitive.
            return Convert.ToBoolean(EmailDataHelper.GetCS4OPROPS<object>(mailItem, "CS4OPROPS-SensitiveInformation"));
        }

        /// <summary>The attachments of the mail together, in megabytes.</summary>
        public static double GetEmailAttachmentSizeMegabyte(this Outlook.MailItem mail)
        {
            // Attachment sizes are in bytes, so attachments totalling 3,145,728 bytes give 3.0,
            // and a mail without attachments gives 0.
            double size = 0;
            foreach (Outlook.Attachment attachment in mail.Attachments)
                size += attachment.Size;
            return size / 1024 / 1024;
        }

        public static bool IsRevocationNotification(this Outlook.MailItem mail)
        {
            log.Trace("Checking if the Outlook mail item is revocation email...");
            // Only presence matters: any header value, even an empty one, marks the mail as a
            // revocation notification.
            return mail.GetMimeHeader(TransferRevocationNotification.RevocationDateTimeHeaderKey) != null;
        }
    }
}
