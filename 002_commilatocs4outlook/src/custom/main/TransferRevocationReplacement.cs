using System.Collections.Generic;

namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// What the revocation template of the server is filled with: the revoked transfer and the
    /// notice the user wrote.
    /// </summary>
    public class TransferRevocationReplacement
    {
        public TransferRevocationReplacement(string serverUrl, string subject, string trackingId, string htmlBody,
            List<string> recipientsTo, List<string> recipientsCc, List<string> fileNames)
        {
            ServerUrl = serverUrl;
            Subject = subject;
            TrackingId = trackingId;
            HtmlBody = htmlBody;
            RecipientsTo = recipientsTo ?? new List<string>();
            RecipientsCc = recipientsCc ?? new List<string>();
            FileNames = fileNames ?? new List<string>();
        }

        public string ServerUrl { get; }
        public string Subject { get; }
        public string TrackingId { get; }
        public string HtmlBody { get; }
        public List<string> RecipientsTo { get; }
        public List<string> RecipientsCc { get; }
        public List<string> FileNames { get; }
    }
}
