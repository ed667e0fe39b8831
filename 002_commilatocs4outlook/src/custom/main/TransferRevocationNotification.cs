namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// Mail headers of a transfer's notification mails that a revocation notice is built from:
    /// every recipient's notification copy carries the tracking id; a revocation notice carries
    /// the time of the revocation.
    /// </summary>
    public static class TransferRevocationNotification
    {
        public const string TrackingIdHeaderKey = "X-cs-trackingid";

        public const string RevocationDateTimeHeaderKey = "X-cs-revocationdatetime";
    }
}
