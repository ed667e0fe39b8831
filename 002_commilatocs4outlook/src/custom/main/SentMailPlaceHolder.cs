namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// Holds the placeholder keys for the sent-mail template. Several keys share their literal with
    /// NotificationMailPlaceHolder ("trackingId", "baseurl", "subject", "message", "head",
    /// "date_1", "list_3", "securityMode"), so changing one literal here without the matching key
    /// there makes the two templates disagree on the same field. The keys are compared as exact
    /// strings, so casing matters: "revocationURL" and "securityMode" are mixed case while
    /// "willnotify" and "recipientlang" are lower case. There is no "list_1" or "list_2" key here,
    /// so the sent-mail template has no TO or CC recipient list, although "list_3" keeps the same
    /// file-list number as the notification template.
    /// </summary>
    public class SentMailPlaceHolder
    {

        /// <summary>
        /// String literal that indicates the position of the tracking ID.
        /// </summary>
        public static string TrackingId { get; } = "trackingId";


        /// <summary>
        /// String literal that indicates the position of the server URL.
        /// </summary>
        public static string ServerUrl { get; } = "baseurl";


        /// <summary>
        /// String literal that indicates the position of the subject of the email message.
        /// </summary>
        public static string MessageSubject { get; } = "subject";


        /// <summary>
        /// String literal that indicates the position of the email message text.
        /// </summary>
        public static string MessageBody { get; } = "message";


        /// <summary>
        /// String literal that indicates the position of the email metadata head node.
        /// </summary>
        public static string MessageHead { get; } = "head";


        /// <summary>
        /// String literal that indicates the position of the archived mail's expiration date.
        /// </summary>
        public static string ExpirationDate { get; } = "date_1";


        /// <summary>
        /// String literal that indicates the position of the list of attached files.
        /// </summary>
        public static string ListFiles { get; } = "list_3";


        /// <summary>
        /// String literal that indicates whether the notification has been sent.
        /// </summary>
        public static string WillNotify { get; } = "willnotify";


        /// <summary>
        /// String literal that indicates whether the password has been archived in the system.
        /// </summary>
        public static string PasswordArchived { get; } = "passwordarchived";


        /// <summary>
        /// String literal that indicates the language the recipient received the notification in.
        /// </summary>
        public static string RecipientLanguage { get; } = "recipientlang";


        /// <summary>
        /// String literal that indicates the security mode used to archive the mail.
        /// </summary>
        public static string SecurityMode { get; } = "securityMode";


        /// <summary>
        /// String literal that indicates whether the password was sent via sms to the recipient.
        /// </summary>
        public static string PasswordSentViaTextMessage { get; } = "sentviatextmessage";

        /// <summary>
        /// String literal that indicates the position of the revocation URL.
        /// </summary>
        public static string RevocationUrl { get; } = "revocationURL";

        /// <summary>
        /// String literal that indicates the position of the provision date
        /// </summary>
        public static string ProvisionDate { get; } = "date_2";

        /// <summary>
        /// String literal that indicates whether the message field contains raw HTML.
        /// "0" -> message content is plain text and must be formatted for HTML
        /// "1" -> message content is raw HTML that has already been formatted
        /// </summary>
        public static string MessageIsRawHtmlIdentifier { get; } = "message_is_raw_html";
    }
}
