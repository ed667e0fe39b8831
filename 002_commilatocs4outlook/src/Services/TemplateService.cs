/*
 * Asks the Cryptshare server to render the revocation mail text for a transfer. It finds the user
 * account whose server URL matches the transfer's, builds placeholder replacements from the
 * transfer data, and has that account's client render the "revocation" template for the transfer's
 * recipients. It then puts the user's own HTML body where the server left the message token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cryptshare.API;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.Utils;
using NLog;

namespace com.milato.cs4outlook.Services
{
    /// <summary>
    /// Mail texts the server renders from its templates.
    /// </summary>
    internal class TemplateService
    {
        /// <summary>
        /// Name of the server-side template that is requested.
        /// </summary>
        internal const string TransferRevocationTemplateName = "revocation";
        // The server leaves this token for the add-in, which puts the user's own HTML in its place.
        private const string CLIENT_MESSAGE_REPLACEMENT = "$message";

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ICryptshareService _cryptshareService;

        public TemplateService(ICryptshareService cryptshareService)
        {
            _cryptshareService = cryptshareService.AsRequired(nameof(cryptshareService));
        }

        /// <summary>
        /// The revocation notice for the recipients of a transfer, rendered by the server of the
        /// account the transfer was sent through (the first account with the transfer's server URL).
        /// </summary>
        public string RequestTransferRevocationTemplate(TransferRevocationReplacement replacement, CultureInfo culture, EmailFormat format)
        {
            replacement.AsRequired(nameof(replacement));
            log.Info("Requesting the transfer revocation template for tracking id '{0}'...", replacement.TrackingId);

            var account = PersistentDataModelUserSettings.Instance.UserAccounts.FirstOrDefault(a =>
                string.Equals(a.ServerUrl?.TrimEnd('/'), replacement.ServerUrl?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            if (account == null)
                throw new InvalidOperationException("No account uses the server '" + replacement.ServerUrl + "' of the transfer.");

            var recipients = replacement.RecipientsTo.Concat(replacement.RecipientsCc).Select(r => r.ToLower()).Distinct().ToList();
            // The message body placeholder gets the token, not the HTML, so the user's HTML is
            // never sent to the server and is inserted only after rendering.
            var replacements = new List<TemplateReplacement>
            {
                new TemplateReplacement(NotificationMailPlaceHolder.ServerUrl, replacement.ServerUrl),
                new TemplateReplacement(NotificationMailPlaceHolder.MessageSubject, replacement.Subject),
                new TemplateReplacement(NotificationMailPlaceHolder.TrackingId, replacement.TrackingId),
                new TemplateReplacement(NotificationMailPlaceHolder.MessageBody, CLIENT_MESSAGE_REPLACEMENT),
                new TemplateReplacement(NotificationMailPlaceHolder.ListRecipientsTO, replacement.RecipientsTo),
                new TemplateReplacement(NotificationMailPlaceHolder.ListRecipientsCC, replacement.RecipientsCc),
                new TemplateReplacement(NotificationMailPlaceHolder.ListFiles, replacement.FileNames)
            };

            // The request holds one recipient group, all sharing the same replacements.
            var templates = _cryptshareService.GetClient(account).RequestEmailTemplate(TransferRevocationTemplateName,
                new Dictionary<ICollection<string>, ICollection<TemplateReplacement>> { { recipients, replacements } }, culture, format);
            // Looks up the rendering by the recipient list used as the key and replaces every
            // occurrence of the token. A null HtmlBody removes the token.
            return templates[recipients].Replace(CLIENT_MESSAGE_REPLACEMENT, replacement.HtmlBody);
        }
    }
}
