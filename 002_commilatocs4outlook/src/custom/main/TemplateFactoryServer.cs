/*
 * Builds the mail templates for a transfer by sending placeholder values to the server and then
 * filling in what only the client knows. PrepareEmailTemplateNotification splits recipients into
 * groups (QUICK, SMS password, everyone else) and pairs each group with its own set of
 * TemplateReplacement values. PrepareEmailTemplateSentItem does the same for the sender's copy,
 * using a single group. The server returns one template per recipient collection.
 * ReplaceClientReplacements then injects the Outlook body, head styles and classification into
 * each template. GenerateRecipientTemplate runs last, once per recipient, to pick that recipient's
 * template and add their download link and phone numbers.
 */
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using Cryptshare.API;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web;

namespace com.milato.cs4outlook.custom.main
{
    internal static class TemplateFactoryServer
    {
        /// <summary>
        /// Apart from this logger the class keeps no state of its own; settings are read from the
        /// PersistentDataModelUserSettings and DynamicDataModelSettings singletons on each call.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These constants define the replacements to be done
        /// in the client to fill the nodes with data that is not available for the server
        /// </summary>
        private const string CLIENT_HEAD_REPLACEMENT = "$inlineStyle";
        /// <summary>
        /// Passed to the server as the MessageBody value, so the returned template holds this
        /// literal. ReplaceClientReplacements later swaps it for the Outlook body content.
        /// </summary>
        private const string CLIENT_MESSAGE_REPLACEMENT = "$message";
        /// <summary>
        /// Expected in the server's template output and replaced by ReplaceClientReplacements, but
        /// only when classification is enabled and the body format is 1 or 2.
        /// </summary>
        private const string CLIENT_CLASSIFICATION_REPLACEMENT = "$classification";
        /// <summary>
        /// These placeholders appear inside the classification HTML snippet and are filled by
        /// ReplaceClassificationReplacements.
        /// </summary>
        public const string CLIENT_CLASSIFICATION_NAME_REPLACEMENT = "{{CLASSIFICATION_NAME}}";
        public const string CLIENT_CLASSIFICATION_DESCRIPTION_REPLACEMENT = "{{CLASSIFICATION_DESCRIPTION}}";
        public const string CLIENT_CLASSIFICATION_MAIN_COLOR_REPLACEMENT = "{{CLASSIFICATION_MAIN_COLOR}}";
        public const string CLIENT_CLASSIFICATION_SECONDARY_COLOR_REPLACEMENT = "{{CLASSIFICATION_SECONDARY_COLOR}}";
        public const string CLIENT_CLASSIFICATION_TEXT_COLOR_REPLACEMENT = "{{CLASSIFICATION_TEXT_COLOR}}";


        /// <summary>
        /// The phone number placeholder
        /// </summary>
        private const string CLIENT_SMS_NUMBER_REPLACEMENT = "{{PHONE_NUMBER}}";
 
        /// <summary>
        /// Prepares the notification e-mail template
        /// </summary>
        public static IDictionary<ICollection<string>, string> PrepareEmailTemplateNotification(RecipientsTypeObj recipients, ObservableCollection<AttachmentObj> attachmentList, AccountSettingsObj accSettingsObj, TransferSettingsObj transSetObj, TransferUploadInfoObj transInfObj, string subject, string body, int bodyFormat, IDictionary<string, QuickConnectionState> quickConnectionUserStates)
        {
            // Steps: collect the SMS recipients, carve out the QUICK group if it qualifies, remove
            // QUICK and SMS recipients from the rest, request the templates, then apply the client
            // replacements. The result maps each recipient collection to its finished template.
            _logger.Info("Starting to prepare the notification mail template...");
            _logger.Debug($"Template body format is '{bodyFormat}'.");

            // The keys are HashSet instances, which compare by reference, so each Add below
            // creates a new key. Looking up a template therefore means checking which key set
            // contains an address, not looking the set up directly.
            Dictionary<ICollection<string>, ICollection<TemplateReplacement>> templateReplacements = new Dictionary<ICollection<string>, ICollection<TemplateReplacement>>();

            // Addresses are lowercased so that Except matches them against the lowercased SMS
            // list, and so that they match the lowercase lookup in GenerateRecipientTemplate.
            var remainingRecipients = recipients.AllRecipients.Select(r => r.ToLower()).ToList();
            List<string> allSmsRecipients = GetAllSmsRecipients(transSetObj, transInfObj);

            // The QUICK group is considered only if at least one recipient is flagged as
            // QUICK-enabled.
            if (transInfObj.QuickEnabledRecipients.Any(x => x.Value))
            {
                List<string> allSuccessfulNotificationSendingQuickConnections = GetAllQuickEstablishedRecipients(quickConnectionUserStates);

                // The group qualifies if every connection state is QuickEstablished, or if a
                // password option is set and at least one connection succeeded. Example: states
                // {a: QuickEstablished, b: any other state} with PasswordOptions.None gives false,
                // so a stays with the normal recipients. The same states with a password option
                // give a QUICK group of {a}.
                if (IsPureQuickTransfer(quickConnectionUserStates) || (transSetObj.PasswordOption != PasswordOptions.None && allSuccessfulNotificationSendingQuickConnections.Count > 0))
                {
                    // add QUICK templates to get personalized notification from server (if at least one QUICK connection succeeded)
                    HashSet<TemplateReplacement> quickHashSet = CreateGeneralTemplateReplacementHashSet(accSettingsObj, attachmentList, transSetObj, transInfObj, recipients, subject, "QUICK");
                    // When the state dictionary is empty, IsPureQuickTransfer returns true and
                    // this adds an empty key set.
                    templateReplacements.Add(new HashSet<string>(allSuccessfulNotificationSendingQuickConnections), quickHashSet);

                    // remove all recipients that are already using a QUICK connection
                    remainingRecipients = remainingRecipients.Except(allSuccessfulNotificationSendingQuickConnections).ToList();
                }
            }

            // remove all recipients that receive the password via sms gateway
            remainingRecipients = remainingRecipients.Except(allSmsRecipients).ToList();

            // Built once and shared: the remaining group uses it as is, and the SMS group gets a
            // copy with the SMS flag added.
            HashSet<TemplateReplacement> templateHashSet = CreateGeneralTemplateReplacementHashSet(accSettingsObj, attachmentList, transSetObj, transInfObj, recipients, subject, PasswordOptionsToTemplateLiteral(transSetObj.PasswordOption));
            // Empty groups are not added, so the server is asked only for groups that have
            // members.
            if (remainingRecipients.Count > 0) templateReplacements.Add(new HashSet<string>(remainingRecipients), templateHashSet);
            if (allSmsRecipients.Count > 0) templateReplacements.Add(new HashSet<string>(allSmsRecipients), AddSmsTemplateReplacementToHashSet(templateHashSet));

            /* Fetch the formatted e-mail body */
            IDictionary<ICollection<string>, string> result = null;
            // Body format 1 requests plaintext; every other value requests HTML. The "recipient"
            // argument selects the recipient template, in the transfer's recipient language.
            result = ControllerServerIOStatic.GetMailTemplateFromServer
                (
                ControllerServerIOStatic.GenerateClient(accSettingsObj),
                "recipient",
                bodyFormat == 1 ? EmailFormat.Plaintext : EmailFormat.Html,
                transSetObj.RecipientLang, 
                templateReplacements);
            // The server output still holds $inlineStyle, $message and $classification until this
            // call.
            result = ReplaceClientReplacements(result, body, bodyFormat, transSetObj);
            return result;
        }

        /// <summary>
        /// Returns the keys whose state is QuickEstablished. The keys are returned as stored,
        /// without lowercasing.
        /// </summary>
        public static List<string> GetAllQuickEstablishedRecipients(IDictionary<string, QuickConnectionState> quickConnectionUserStates)
        {
            _logger.Debug("Getting all QUICK established recipients...");
            List<string> allSuccessfulNotificationSendingQuickConnections = quickConnectionUserStates.Where(r => r.Value == QuickConnectionState.QuickEstablished).Select(r => r.Key).ToList();
            _logger.Debug($"Count is: {allSuccessfulNotificationSendingQuickConnections.Count}");
            return allSuccessfulNotificationSendingQuickConnections;
        }

        /// <summary>
        /// True when every entry is QuickEstablished. An empty dictionary also gives true, because
        /// 0 equals 0.
        /// </summary>
        public static bool IsPureQuickTransfer(IDictionary<string, QuickConnectionState> quickConnectionUserStates)
        {
            bool isPureQuickTransfer = GetAllQuickEstablishedRecipients(quickConnectionUserStates).Count == quickConnectionUserStates.Count;
            _logger.Debug($"Is pure QUICK transfer: {isPureQuickTransfer}");
            return isPureQuickTransfer;
        }

        /// <summary>
        /// Only IsSelected depends on the entry. The other conditions are global switches, so the
        /// result is either every selected address or nothing. SMS delivery requires the gateway
        /// feature, a password option other than None and the SendPasswordViaSmsGateway setting.
        /// Entries with a null SmtpAddress are dropped.
        /// </summary>
        private static List<string> GetAllSmsRecipients(TransferSettingsObj transSetObj, TransferUploadInfoObj transInfObj)
        {
            _logger.Debug("Getting all SMS recipients...");
            // find all recipients that have the password set to be send via SMS gateway
            var allSmsRecipients = transInfObj.RecipientListAddressBookEntries
                .Where(x => x.IsSelected && PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature && transSetObj.PasswordOption != PasswordOptions.None && transSetObj.SendPasswordViaSmsGateway)
                .Select(y => y.SmtpAddress)
                .Where(z => z != null)
                .ToList();

            _logger.Debug($"Count is: {allSmsRecipients.Count}");

            return allSmsRecipients.ToLower();
        }

        /// <summary>
        /// Creates the generic template hash set of password and normal mail templates
        /// </summary>

        private static HashSet<TemplateReplacement> CreateGeneralTemplateReplacementHashSet(AccountSettingsObj accSettingsObj, ObservableCollection<AttachmentObj> attachmentList, TransferSettingsObj transSetObj, TransferUploadInfoObj transInfObj, RecipientsTypeObj recipients, string subject, string securityMode)
        {
            // Every group starts from this set; only the securityMode argument differs between the
            // QUICK call and the normal call.
            _logger.Info("Creating general replacement hash set for email template...");

            HashSet<TemplateReplacement> hashSet = new HashSet<TemplateReplacement>();

            /* Inject the source text to the notification mail (only done if no encryption is configured) */
            if (!transSetObj.EncryptMessage) hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.MessageBody, CLIENT_MESSAGE_REPLACEMENT));

            // These values are the same for every recipient; per-recipient data such as the
            // download link is added later in GenerateRecipientTemplate.
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.TrackingId, transInfObj.TrackingId));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.SenderName, accSettingsObj.FullName));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.SenderEmail, accSettingsObj.EMailAddress));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.SenderPhone, accSettingsObj.SenderPhone));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ServerUrl, accSettingsObj.ServerUrl));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ExpirationDate, transSetObj.DateRetentionPeriod.ToShortDateString()));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.MessageSubject, subject));
            // The sender's own address goes in as the reply target, so the link lets a recipient
            // reply to the sender through the server's upload page.
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ReplyUrl, CreateReplyLink(accSettingsObj.ServerUrl, accSettingsObj.EMailAddress, subject)));
            // This is "QUICK" for the QUICK group; otherwise it is the literal from
            // PasswordOptionsToTemplateLiteral.
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.SecurityMode, securityMode));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ListRecipientsTO, recipients.RecipientsTO));
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ListRecipientsCC, recipients.RecipientsCC));

            /* Classification details */
            if (transSetObj?.TransferClassification?.ShowClassificationInNotificationMailAbove == true) 
                hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ShowClassificationAbove, "true"));
            // The null-conditionals keep a missing classification from throwing. When a flag is
            // false, its placeholder is left out instead of being sent as "false".
            if (transSetObj?.TransferClassification?.ShowClassificationInNotificationMailBelow == true)
                hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ShowClassificationBelow, "true"));

            /* Outlook replaces the entire charset meta tag if we're dealing with MIME messages. 
             * If we want to use the charset tag chars we need to inject a charset-less meta tag ourselves */
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.OmitCharsetInMetaTag, "true"));
            // Sent together with OmitCharsetInMetaTag; both flags are always set for notification
            // mails.
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.StyleReplacement, "true"));

            /* Show attachments in Cryptshare email */
            if (transSetObj.ShowNameOfAttachments)
            {
                // The loop iterates this separate copy, so inserting zip entries into
                // attachmentNameList does not disturb the enumeration.
                List<AttachmentObj> files = new List<AttachmentObj>(attachmentList);
                List<string> attachmentNameList = attachmentList.Select(x => x.FileName).ToList();

                if (transSetObj.ShowZipContent)
                {
                    foreach (AttachmentObj file in files)
                    {
                        // The check is case-sensitive, so a file named "A.ZIP" is listed without
                        // its contents.
                        if (file.FileName.EndsWith(".zip"))
                        {
                            List<string> contentList = null;
                            try
                            {
                                // Any failure here, including the exception
                                // CreateTrimmedListFromFileList throws for a null list, is logged
                                // at Trace level only. The zip name is still listed, just without
                                // its contents.
                                List<string> zipList = ControllerSystemIOStatic.GetZipContent(file.FilePath);
                                zipList?.Sort();

                                contentList = CreateTrimmedListFromFileList(zipList, PersistentDataModelUserSettings.Instance.MaximumZipItemsToList); 
                            }
                            catch (Exception e)
                            {
                                _logger.Trace(e, "Failed to get the zip content!");
                            }

                            // The contents go directly after the zip's name. Example: names
                            // [a.zip, b.txt] with contents [- x, - y] become [a.zip, - x, - y,
                            // b.txt]. IndexOf finds the first matching name, so two attachments
                            // with the same name both insert after the first one.
                            if (contentList != null) attachmentNameList.InsertRange(attachmentNameList.IndexOf(file.FileName) + 1, contentList);
                        }
                    }
                }

                hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.ListFiles, attachmentNameList));
            }

            return hashSet;
        }

        /// <summary>
        /// Only PasswordOptions.None maps to text; every other option yields an empty security mode
        /// literal.
        /// </summary>
        private static string PasswordOptionsToTemplateLiteral(PasswordOptions passwordOption)
        {
            switch (passwordOption)
            {
                case PasswordOptions.None:
                    return "No password required";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Both values are URL-encoded, so spaces become "+". "Re%3a+" is an encoded "Re: " prefix,
        /// which turns a subject "Hi there" into "Re%3a+Hi+there".
        /// </summary>
        internal static string CreateReplyLink(string serverUrl, string recipientSmtp, string subject)
        {
            return serverUrl +
                "/upload?to=" + HttpUtility.UrlEncode(recipientSmtp) +
                "&notificationSubject=Re%3a+" + HttpUtility.UrlEncode(subject);
        }

        /// <summary>
        /// Builds the revocation URL by appending the sender address and tracking id as query
        /// parameters.
        /// </summary>
        private static string CreateRevokeLink(string serverUrl, string senderSmtp, string trackingId)
        {
            return serverUrl +
                 "/revoke" +
                 "?senderAddress=" + senderSmtp +
                 "&trackingId=" + trackingId;
        }

        /// <summary>
        /// Copies the set rather than adding to it, so the shared set used for non-SMS recipients
        /// keeps no PasswordSentViaSms flag.
        /// </summary>
        private static HashSet<TemplateReplacement> AddSmsTemplateReplacementToHashSet(HashSet<TemplateReplacement> hashSet)
        {
            _logger.Debug("Adding sms replacements to hash set...");

            HashSet<TemplateReplacement> replacementsWithSms = new HashSet<TemplateReplacement>(hashSet);

            replacementsWithSms.Add(new TemplateReplacement(NotificationMailPlaceHolder.PasswordSentViaSms, "true"));

            return replacementsWithSms;
        }

        #region SentItem

        /// <summary>
        /// Prepares the sent item e-mail template
        /// </summary>
        public static IDictionary<ICollection<string>, string> PrepareEmailTemplateSentItem(string subject, string body, int bodyFormat, AccountSettingsObj accSetObj, ObservableCollection<AttachmentObj> fileList, TransferSettingsObj transSetObj, TransferUploadInfoObj transInfObj)
        {
            // The result has a single group keyed by "sentitembody". The server is asked for the
            // "sender" template in the UI language, not the recipient language.
            _logger.Info("Starting to prepare the sent mail template...");
            _logger.Debug($"Template body format is '{bodyFormat}'.");

            Dictionary<ICollection<string>, ICollection<TemplateReplacement>> templateReplacements = new Dictionary<ICollection<string>, ICollection<TemplateReplacement>>();

            HashSet<TemplateReplacement> hashSet = new HashSet<TemplateReplacement>();

            // This checks for any selected entry plus the two SMS settings. Unlike
            // GetAllSmsRecipients, it does not check the password option.
            if (transInfObj.RecipientListAddressBookEntries.Any(x => x.IsSelected) && PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature && transSetObj.SendPasswordViaSmsGateway) hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.PasswordSentViaTextMessage, "true"));

            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.ExpirationDate, transSetObj.DateRetentionPeriod.ToShortDateString()));
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.TrackingId, transInfObj.TrackingId));
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.ListFiles, fileList.Select(x => x.FileName).ToList()));
            // A null subject is sent as an empty string.
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.MessageSubject, subject ?? ""));
            // The flag is read per account, keyed by the sender's address under "storePasswords".
            if (DynamicDataModelSettings.Instance.GetDictValue<bool>(accSetObj.EMailAddress, "storePasswords")) hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.PasswordArchived, "true"));
            // This is the enum member name in lowercase, not the literal the notification mail
            // uses.
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.SecurityMode, transSetObj.PasswordOption.ToString().ToLower()));
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.RecipientLanguage, transSetObj.RecipientLang));
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.ServerUrl, accSetObj.ServerUrl));
            if (transSetObj.NotifyAboutDownload) hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.WillNotify, "true"));
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.RevocationUrl, CreateRevokeLink(accSetObj.ServerUrl, transInfObj.SenderSmtpAddress, transInfObj.TrackingId)));
            // The "g" format gives short date plus short time in the UI language's culture. A
            // culture name that cannot be resolved throws here.
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.ProvisionDate, transInfObj.SentDateStop.ToString("g", new System.Globalization.CultureInfo(PersistentDataModelUserSettings.Instance.UILanguage))));
            // Unlike the notification set, this always sends the message body placeholder, whether
            // or not encryption is on.
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.MessageIsRawHtmlIdentifier, "true"));

            /* Inject the source text to the sent mail */
            hashSet.Add(new TemplateReplacement(SentMailPlaceHolder.MessageBody, CLIENT_MESSAGE_REPLACEMENT));

            /* Outlook replaces the entire charset meta tag if we're dealing with MIME messages. 
             * If we want to use the charset tag chars we need to inject a charset-less meta tag ourselves */
            hashSet.Add(new TemplateReplacement(NotificationMailPlaceHolder.OmitCharsetInMetaTag, "true"));

            // This single key is the only group in the sent-item request, so the result holds one
            // template.
            HashSet<string> toBeIncluded = new HashSet<string>();
            toBeIncluded.Add("sentitembody");

            templateReplacements.Add(toBeIncluded, hashSet);

            /* Fetch the formatted e-mail body */
            IDictionary<ICollection<string>, string> result = ControllerServerIOStatic.GetMailTemplateFromServer
                (
                    ControllerServerIOStatic.GenerateClient(accSetObj),
                    "sender",
                    bodyFormat == 1 ? EmailFormat.Plaintext : EmailFormat.Html,
                    PersistentDataModelUserSettings.Instance.UILanguage,
                    templateReplacements);
            // The same client-side pass as for notifications fills in the body and classification.
            result = ReplaceClientReplacements(result, body, bodyFormat, transSetObj);
            return result;
        }
        #endregion

        /// <summary>
        /// Inserts all replacements that are client specific
        /// </summary>
        private static IDictionary<ICollection<string>, string> ReplaceClientReplacements(IDictionary<ICollection<string>, string> result, string body, int bodyFormat, TransferSettingsObj transSetObj)
        {
            // Returns a new dictionary with the same key instances as the server result, so later
            // set-membership lookups still find the same groups.
            _logger.Debug("Replacing client related replacements...");
            // fetch inline style from mail body
            string inlineStyle = EmailDataHelper.ExtractHeadContent(body, bodyFormat);
            // Both parts are extracted once from the Outlook body and reused for every group's
            // template.
            string innerContent = EmailDataHelper.ExtractBodyContent(body, bodyFormat);

            Dictionary<ICollection<string>, string> replacementDict = new Dictionary<ICollection<string>, string>();
            // Each template gets the same body content; only the server-side part differs between
            // groups.
            foreach (KeyValuePair<ICollection<string>, string> pair in result)
            {
                // inject the head content into the e-mail dummy (only head style elements are inserted)
                string template = pair.Value.Replace(CLIENT_HEAD_REPLACEMENT, inlineStyle);
                // fills the source body
                template = template.Replace(CLIENT_MESSAGE_REPLACEMENT, innerContent);
                
                // The classification is filled only when enabled. Body format 2 gets the HTML
                // snippet and format 1 a text line; any other format leaves $classification in
                // place.
                if (transSetObj.IsClassificationEnabled())
                {
                    // Set classification element
                    if (bodyFormat == 2)
                    {
                        // The snippet is inserted first, because its own {{...}} placeholders
                        // exist only after this Replace.
                        var html = template.Replace(CLIENT_CLASSIFICATION_REPLACEMENT, ControllerEmailClassificationStatic.GetClassificationHtmlSnippet());
                        template = ReplaceClassificationReplacements(html, transSetObj.TransferClassification);
                    }
                    else if (bodyFormat == 1)
                    {
                        // Example: Label "Internal" with description "Company only" gives
                        // "Internal: Company only". A newline is prepended when attachment names
                        // are shown.
                        string newLineText = transSetObj.TransferClassification.Label + ": " + transSetObj.TransferClassification.DescriptionText;
                        if (transSetObj.ShowNameOfAttachments) newLineText = "\n" + newLineText;
                        var plainText = template.Replace(CLIENT_CLASSIFICATION_REPLACEMENT, newLineText);
                        template = plainText;
                    }
                }

                // The original key is reused, so GenerateRecipientTemplate's Contains lookup keeps
                // working.
                replacementDict.Add(pair.Key, template);
            }
            
            return replacementDict;
        }

        public static string ReplaceClassificationReplacements(string templateTmp, EmailClassificationSettingsObj selectedClassification)
        {
            // Each Replace reassigns templateTmp. If one step throws, the catch returns the
            // template with the earlier steps already applied.
            _logger.Debug("Replacing classification related replacements...");
            try
            {
                // When the base colour is "#fff100" (compared case-insensitively), the text colour
                // falls back to "#848484". This value is used only for the text colour below.
                string mainColor = selectedClassification.ClassificationHexColor.Equals("#fff100", StringComparison.OrdinalIgnoreCase)
                    ? "#848484"
                    : selectedClassification.ClassificationHexColor;
                
                templateTmp = templateTmp.Replace(CLIENT_CLASSIFICATION_NAME_REPLACEMENT, selectedClassification.Label);
                templateTmp = templateTmp.Replace(CLIENT_CLASSIFICATION_DESCRIPTION_REPLACEMENT, selectedClassification.DescriptionText);
                // The main colour uses the raw classification colour, not mainColor, unless an
                // overwrite is set.
                templateTmp = templateTmp.Replace(CLIENT_CLASSIFICATION_MAIN_COLOR_REPLACEMENT, string.IsNullOrEmpty(selectedClassification.ClassificationColorOverwrite) 
                    ? selectedClassification.ClassificationHexColor 
                    : selectedClassification.ClassificationColorOverwrite);
                // A non-empty text overwrite wins; otherwise the adjusted mainColor is used.
                templateTmp = templateTmp.Replace(CLIENT_CLASSIFICATION_TEXT_COLOR_REPLACEMENT, string.IsNullOrEmpty(selectedClassification.ClassificationColorTextOverwrite) 
                    ? mainColor
                    : selectedClassification.ClassificationColorTextOverwrite);
                // Without a background overwrite, the secondary colour is derived from the base
                // colour by ColorHelper with a factor of 0.8.
                templateTmp = templateTmp.Replace(CLIENT_CLASSIFICATION_SECONDARY_COLOR_REPLACEMENT, string.IsNullOrEmpty(selectedClassification.ClassificationColorBackgroundOverwrite) 
                    ? ColorHelper.ChangeHexColorBrightness(selectedClassification.ClassificationHexColor, 0.8f) 
                    : selectedClassification.ClassificationColorBackgroundOverwrite);
            }
            catch (Exception e)
            {
                // A failure only logs a warning, so the mail is still produced with whatever
                // placeholders remain.
                _logger.Warn(e, "The classification replacement could not be processed entirely.");
                return templateTmp;
            }

            return templateTmp;
        }

        /// <summary>
        /// Selects the template for the recipient from the hash sets
        /// and injects the recipient specific data
        /// </summary>
        public static string GenerateRecipientTemplate(string recipientAddress, IDictionary<string, IDictionary<string, string>> urlMappings, IDictionary<ICollection<string>, string> template, int bodyFormat, TransferUploadInfoObj transInfObj)
        {
            // Expects the dictionary from PrepareEmailTemplateNotification. urlMappings is keyed
            // by recipient address, and each entry holds a "url" value.
            _logger.Debug("Completing recipient template with mapping data...");
            // Returns an empty string if no group contains the recipient.
            string completeTemplate = "";

            // find the correct template for the current recipient
            foreach (KeyValuePair<ICollection<string>, string> templatePair in template)
            {
                // Lowercasing happens inside the loop, so with an empty template dictionary the
                // address keeps its original case for the lookups below.
                recipientAddress = recipientAddress.ToLower();
                // The first key set that contains the address wins; later groups are not checked.
                if (!templatePair.Key.Contains(recipientAddress)) continue;

                completeTemplate = templatePair.Value;
                break;
            }

            // insert the mapped url in the rest of the pseudo fixed template, if available (only for this e-mail)
            if (urlMappings.ContainsKey(recipientAddress))
            {
                // Plaintext wraps the URL in angle brackets. HTML replaces the escaped form first,
                // because replacing $linkref first would leave "$esc.html(" text around the URL.
                if (bodyFormat == 1)
                {
                    completeTemplate = completeTemplate.Replace("$linkref", "<" + urlMappings[recipientAddress]["url"] + ">");
                }
                else
                {
                    completeTemplate = completeTemplate.Replace("$esc.html($linkref)", HttpUtility.HtmlEncode(urlMappings[recipientAddress]["url"]));
                    completeTemplate = completeTemplate.Replace("$linkref", HttpUtility.HtmlEncode(urlMappings[recipientAddress]["url"]));
                }
            }

            // Inject sms recipients phone number (only for this e-mail)
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature)
            {
                // Finds the recipient case-insensitively and skips entries with a null address.
                RecipientAddressBookEntryWrapperObj currentRecipient = transInfObj.RecipientListAddressBookEntries.FirstOrDefault(x => x.SmtpAddress?.Equals(recipientAddress, StringComparison.OrdinalIgnoreCase) ?? false);
                if (currentRecipient != null)
                {
                    var phoneNumbers = new StringBuilder();
                    // Joins the numbers with " | ", so ["A", "B"] becomes "A | B". With no
                    // numbers, the placeholder becomes empty.
                    foreach (var number in currentRecipient.SelectedTelephoneNumbers)
                    {
                        if (phoneNumbers.Length > 0) phoneNumbers.Append(" | ");
                        phoneNumbers.Append(number);
                    }
                    // If the recipient is not in the address book list, the phone number
                    // placeholder stays unreplaced.
                    completeTemplate = completeTemplate.Replace(CLIENT_SMS_NUMBER_REPLACEMENT, phoneNumbers.ToString());
                }
            }

            return completeTemplate;
        }

        /// <summary>
        /// Throws on a null list, which the zip loop catches. Example: 5 entries with maxItems 3
        /// give the first three plus "2 more elements ...", and each entry is then prefixed with "-
        /// ". With maxItems 0 only the summary line remains. A negative maxItems makes GetRange
        /// throw.
        /// </summary>
        public static List<string> CreateTrimmedListFromFileList(List<string> zipList, int maxItems)
        {
            _logger.Trace($"Applying trimmed string to out of the zip list to display in template (max items {maxItems})...");

            if (zipList == null) throw new Exception("Could not retrieve contents of zip file.");

            if (maxItems < zipList.Count)
            {
                List<string> zipListTmp = zipList.GetRange(0, maxItems);
                int itemsMore = zipList.Count - zipListTmp.Count;
                zipListTmp.Add($"{itemsMore} more elements ...");
                zipList = zipListTmp;
            }

            // The prefix is applied after trimming, so the "more elements" line is prefixed too.
            return StringHelper.PrependToListOfStrings(zipList, "- ");
        }
    }
}
