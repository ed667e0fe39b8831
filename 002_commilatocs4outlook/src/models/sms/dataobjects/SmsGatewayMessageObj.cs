/*
 * Bundles the fields of one SMS gateway message about a transfer: sender and recipient identity,
 * availability date, tracking and transfer identifiers, server address, subject and password, all
 * held as strings.
 */
namespace com.milato.cs4outlook.models.sms.dataobjects
{
    internal class SmsGatewayMessageObj
    {
        /// <summary>
        /// Leaves every property null, so each must be assigned before use.
        /// </summary>
        public SmsGatewayMessageObj()
        {
        }

        /// <summary>
        /// The parameters are positional and all strings, so swapping two of them, such as
        /// trackingId and transferId, still compiles; the date must arrive already formatted as
        /// text.
        /// </summary>
        public SmsGatewayMessageObj(string senderName, string senderNumber, string senderSmtp, string recipientSmtp, string recipientNumber, string availableToDate, string trackingId, string transferId, string serverUrl, string emailSubject, string password)
        {
            SenderName = senderName;
            SenderNumber = senderNumber;
            SenderSmtp = senderSmtp;
            RecipientSmtp = recipientSmtp;
            RecipientNumber = recipientNumber;
            AvailableToDate = availableToDate;
            TrackingId = trackingId;
            TransferId = transferId;
            ServerUrl = serverUrl;
            EmailSubject = emailSubject;
            Password = password;
        }

        public string SenderName { get; set; }
        public string SenderNumber { get; set; }
        public string SenderSmtp { get; set; }
        public string RecipientSmtp { get; set; }
        public string RecipientNumber { get; set; }
        public string AvailableToDate { get; set; }
        public string TrackingId { get; set; }
        public string TransferId { get; set; }
        public string ServerUrl { get; set; }
        public string EmailSubject { get; set; }
        public string Password { get; set; }
    }
}
