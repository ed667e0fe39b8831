namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// Enumeration of possible placeholders that the targeted form depends upon.
    /// </summary>
    public class NotificationMailPlaceHolder
    {

        /// <summary>
        /// String literal that indicates the position of the server URL.
        /// </summary>
        public static string ServerUrl { get; } = "baseurl";


        /// <summary>
        /// String literal that indicates the position of the reply URL.
        /// </summary>
        public static string ReplyUrl { get; } = "replyURL";


        /// <summary>
        /// String literal that indicates the position of the link relation.
        /// </summary>
        public static string LinkRel { get; } = "linkrel";


        /// <summary>
        /// String literal that indicates the position of the sender's name.
        /// </summary>
        public static string SenderName { get; } = "name";


        /// <summary>
        /// String literal that indicates the position of the sender's business phone number.
        /// </summary>
        public static string SenderPhone { get; } = "phone";


        /// <summary>
        /// String literal that indicates the position of the sender's email address.
        /// </summary>
        public static string SenderEmail { get; } = "email";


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
        /// String literal that indicates the position of list of TO recipients.
        /// </summary>
        public static string ListRecipientsTO { get; } = "list_1";


        /// <summary>
        /// String literal that indicates the position of list of CC recipients.
        /// </summary>
        public static string ListRecipientsCC { get; } = "list_2";


        /// <summary>
        /// String literal that indicates the position of the list of attached files.
        /// </summary>
        public static string ListFiles { get; } = "list_3";


        /// <summary>
        /// String literal that indicates the security mode used to archive the mail.
        /// </summary>
        public static string SecurityMode { get; } = "securityMode";


        /// <summary>
        /// String literal that indicates whether to show the classification above the mail body.
        /// </summary>
        public static string ShowClassificationAbove { get; } = "showClassificationAbove";


        /// <summary>
        /// String literal that indicates whether to show the classification below the mail body.
        /// </summary>
        public static string ShowClassificationBelow { get; } = "showClassificationBelow";


        /// <summary>
        /// String literal that indicates the position of the tracking ID.
        /// </summary>
        public static string TrackingId { get; } = "trackingId";


        /// <summary>
        /// String literal that indicates whether the password was sent via sms to the sender.
        /// </summary>
        public static string PasswordSentViaSms { get; } = "passwordSendViaSms";


        /// <summary>
        /// String literal that indicates whether to omit charset in meta tag of mail body HTML.
        /// </summary>
        public static string OmitCharsetInMetaTag { get; } = "omitCharsetInMetaTag";

        /// <summary>
        /// String literal that indicates the style replacement in mail body HTML.
        /// </summary>        
        public static string StyleReplacement { get; } = "styleReplacement";
    }
}
