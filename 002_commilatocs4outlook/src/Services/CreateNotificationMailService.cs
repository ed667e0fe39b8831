/*
 * Builds a draft mail and opens it for the user. The draft invites a reply through a link to the
 * server's upload page. ShowRequestResponseMail refreshes the item context, adds a new IPM.Note to
 * the default Drafts folder through Redemption, has CreateRequestResponseNotification fill in the
 * recipient, subject and HTML body, and then displays it. The link carries the context's recipient
 * and sender SMTP addresses as query parameters. The subject and body template are looked up by
 * the context's culture name.
 */
using System;
using System.Globalization;
using System.Windows;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.Utils;
using NLog;
using Redemption;
using System.Collections.Generic;

namespace com.milato.cs4outlook.Services
{
    class CreateNotificationMailService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Any exception, including one thrown by an argument guard, is logged and swallowed, so
        /// the caller gets no signal when the mail is not shown.
        /// </summary>
        internal void ShowRequestResponseMail( ItemContextService itemContextService )
        {
            _logger.Info( "Trying to show the 'Request Response' email..." );

            try
            {
                itemContextService.AsRequired( nameof(itemContextService) );

                // Runs before the draft is filled, because filling reads ServerUri, FullName, both
                // SMTP addresses and CultureInfo from this context.
                itemContextService.UpdateInformation();
                RDOMail rdoMail = RedemptionHelper.GetRDOSession().GetDefaultFolder( rdoDefaultFolders.olFolderDrafts ).Items.Add( "IPM.Note" );

                CreateRequestResponseNotification( ref rdoMail, itemContextService );

                rdoMail.Display();
            }
            catch ( Exception e )
            {
                _logger.Error( e, "Due to an error, it is not possible to show the 'Request Response' email to the user!" );
            }
        }

        internal void CreateRequestResponseNotification( ref RDOMail rdoMail, ItemContextService itemContextService )
        {
            _logger.Info( "Creating 'Request Response' email..." );

            Uri serverUrl = itemContextService.ServerUri;
            string senderName = itemContextService.FullName;
            string recipientSmtp = itemContextService.RecipientSmtpAddress;
            string senderSmtp = itemContextService.SenderSmtpAddress;
            CultureInfo cultureInfo = itemContextService.CultureInfo;

            serverUrl.AsRequired( "serverUrl" );
            senderName.AsRequiredAndNotEmpty( "senderName" );
            senderSmtp.AsRequiredAndNotEmpty( "recipientSmtp" );
            rdoMail.AsRequired( nameof(rdoMail) );

            _logger.Trace( $"Server Url: {serverUrl}" );
            _logger.Trace( $"Sender SMTP: {recipientSmtp}" );
            _logger.Trace( $"Recipient SMTP: {senderSmtp}" );
            _logger.Trace( $"Used culture: {cultureInfo}" );

            // The link is the server address extended with upload, then given a to parameter
            // (recipient) and a from parameter (sender).
            serverUrl = serverUrl.Append( "upload" );
            serverUrl = serverUrl.AddParameter( "to", recipientSmtp );
            serverUrl = serverUrl.AddParameter( "from", senderSmtp );

            // The draft is addressed to the context's SenderSmtpAddress.
            rdoMail.To = senderSmtp;
            rdoMail.Subject = GetTranslationsFromConstantModel( ConstantsModel.TRANSLATION_RESPONSE_SUBJECT,
                cultureInfo.TextInfo.CultureName );

            string template = GetTranslationsFromConstantModel( ConstantsModel.TRANSLATION_RESPONSE_TEMPLATE,
                cultureInfo.TextInfo.CultureName );

            // The template's placeholders are {0} for the sender name, {1} for the upload URL and
            // {2} for the recipient SMTP address.
            string body = string.Format( template,
                senderName,
                serverUrl,
                recipientSmtp );

            // If no template was found, the template is an empty string, string.Format returns an
            // empty string, and the body falls back to the bare URL text.
            rdoMail.HTMLBody = (string.IsNullOrEmpty( body )
                ? serverUrl.OriginalString
                : body);
        }

        /// <summary>
        /// Looks up the entry keyed by culture name. A null or empty key or a null dictionary
        /// throws, while a missing key is only logged as a warning and yields an empty string.
        /// </summary>
        private string GetTranslationsFromConstantModel( IReadOnlyDictionary<string, string> resource, string key )
        {
            _logger.Debug( "Extracting translation out of resources..." );

            key.AsRequiredAndNotEmpty( nameof(key) );
            resource.AsRequired( nameof(resource) );

            string translation = string.Empty;
            try
            {
                translation = resource[key];
            }
            catch ( KeyNotFoundException e )
            {
                _logger.Warn( e, "The key '" + key + "' could not be found in the resource." );
            }

            return translation;
        }
    }
}
