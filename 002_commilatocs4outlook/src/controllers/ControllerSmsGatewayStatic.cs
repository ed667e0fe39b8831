/*
 * Sends the transfer password by SMS through a configurable HTTP gateway. SendSms walks the
 * selected recipients, and BuildMessages makes one message object per selected phone number, with
 * the decrypted password and transfer data. Send turns each message into a GET or POST request,
 * filling parameter and header values from the message's properties, then parses the gateway's
 * answer with a plain or JSON parser. A failure for one number is recorded and the loop goes on
 * with the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using com.milato.cs4outlook.custom.parser;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.sms.dataobjects;
using com.milato.cs4outlook.views.main;
using Newtonsoft.Json;
using NLog;

namespace com.milato.cs4outlook.controllers
{
    /// <summary>
    /// Sends the transfer password by text message through the HTTP gateway the user settings
    /// describe (SmsGatewaySettings): one request per selected number of each recipient. Parameter
    /// and header values may hold the names of SmsGatewayMessageObj in braces, e.g. {Password}.
    /// </summary>
    public static class ControllerSmsGatewayStatic
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Uses the gateway settings held in the persistent user settings.
        /// </summary>
        public static List<SmsErrorResultObj> InitiateSmsSending(TransferUploadInfoObj transferInfo, AccountSettingsObj accountSettings, WPFSubpaneHost wpfSubpaneHost, TransferSettingsObj transferSettings)
        {
            return SendSms(transferInfo, accountSettings, PersistentDataModelUserSettings.Instance.SmsGatewaySettings);
        }

        /// <summary>Sends the messages of the selected recipients; the list holds one entry per message the gateway did not take.</summary>
        internal static List<SmsErrorResultObj> SendSms(TransferUploadInfoObj transferInfo, AccountSettingsObj accountSettings, SmsGatewaySettings settings)
        {
            List<SmsErrorResultObj> errors = new List<SmsErrorResultObj>();
            // Only recipients marked as selected are messaged.
            foreach (var recipient in transferInfo.RecipientListAddressBookEntries.Where(x => x.IsSelected))
            {
                foreach (SmsGatewayMessageObj message in BuildMessages(transferInfo, accountSettings, recipient))
                {
                    try
                    {
                        // The parsed answer decides success. Exceptions are caught per message, so
                        // one failing number does not stop the others.
                        ParserResponse response = Send(message, settings);
                        if (!response.Success)
                            errors.Add(new SmsErrorResultObj(recipient.DisplayName, message.RecipientNumber, response.Result, response.ErrorMessage));
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failed to send the password by SMS to {0}.", message.RecipientNumber);
                        // A thrown error is recorded with an empty result and the exception's
                        // message.
                        errors.Add(new SmsErrorResultObj(recipient.DisplayName, message.RecipientNumber, "", ex.Message));
                    }
                }
            }
            return errors;
        }

        internal static IEnumerable<SmsGatewayMessageObj> BuildMessages(TransferUploadInfoObj transferInfo, AccountSettingsObj accountSettings, models.trasnfermanager.dataobjects.RecipientAddressBookEntryWrapperObj recipient)
        {
            // An empty stored password gives an empty string. Otherwise the stored value is
            // decrypted with a key hashed from the transfer manager's sequence and a salt.
            string password = string.IsNullOrEmpty(transferInfo.TransferPassword) ? "" : EncryptionHelper.DecryptMessage(transferInfo.TransferPassword,
                EncryptionHelper.GenerateHashWithSalt(DynamicDataModelTransferManagerList.Instance.AlphaNumericSequence, "SALT_PLACEHOLDER"));
            // Makes one message per selected number, so a recipient with no numbers gets none. The
            // expiry date is formatted with ToShortDateString, which follows the current culture.
            return recipient.SelectedTelephoneNumbers.Select(number => new SmsGatewayMessageObj(
                accountSettings.FullName, accountSettings.SenderPhone, accountSettings.SenderEmailAddress, recipient.SmtpAddress, number,
                transferInfo.AvailableToDate.ToShortDateString(), transferInfo.TrackingId, recipient.TransferID, transferInfo.ServerUrl,
                transferInfo.Subject, password));
        }

        internal static ParserResponse Send(SmsGatewayMessageObj message, SmsGatewaySettings settings)
        {
            // settings.Encoding is an encoding name. The resulting encoding is used for URL
            // encoding, the request body, the Basic credentials and reading the answer.
            Encoding encoding = Encoding.GetEncoding(settings.Encoding);
            var parameters = settings.Parameters.Select(p => new KeyValuePair<string, string>(p.ParameterName, Fill(p.ParameterValue, p.ParameterEncrypted, message, settings))).ToList();
            bool post = string.Equals(settings.RequestType, "POST", StringComparison.OrdinalIgnoreCase);
            // Any content type containing "json", e.g. "application/json; charset=utf-8", makes a
            // POST body JSON.
            bool json = (settings.ContentType ?? "").IndexOf("json", StringComparison.OrdinalIgnoreCase) >= 0;
            // The URL-encoded query is built for every request: it becomes the URL's query for GET
            // and the form body for non-JSON POST.
            string query = string.Join("&", parameters.Select(p => Encode(p.Key, settings, encoding) + "=" + Encode(p.Value, settings, encoding)));

            string url = settings.GatewayUrl;
            // For GET, the query is appended after "?", or after "&" when the gateway URL already
            // has a query.
            if (!post && query.Length > 0) url += (url.Contains("?") ? "&" : "?") + query;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = post ? "POST" : "GET";
            // Header values get the same filling and optional encryption as parameters but are not
            // URL-encoded.
            foreach (ParameterSet header in settings.HeaderParameters)
                request.Headers[header.ParameterName] = Fill(header.ParameterValue, header.ParameterEncrypted, message, settings);
            AuthenticationCredentials credentials = settings.AuthenticationCredentials;
            if (!string.IsNullOrEmpty(credentials?.UserName))
            {
                string secret = credentials.ParameterEncrypted ? EncryptionHelper.EncryptMessage(credentials.Password, settings.ParameterEncryptionKey) : credentials.Password;
                // Builds Basic authentication by hand from "user:secret" in the chosen encoding,
                // then Base64; user "u" with secret "p" gives "Basic dTpw".
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(encoding.GetBytes(credentials.UserName + ":" + secret));
            }
            if (post)
            {
                // The JSON body takes the raw filled values, while the form body takes the
                // URL-encoded query. Duplicate parameter names make ToDictionary throw, which
                // SendSms records as an error.
                string body = json ? JsonConvert.SerializeObject(parameters.ToDictionary(p => p.Key, p => p.Value)) : query;
                byte[] bytes = encoding.GetBytes(body);
                // Falls back to form encoding when no content type is set.
                request.ContentType = settings.ContentType ?? "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }

            string answer;
            // A WebException that carries a response, such as an HTTP 4xx or 5xx answer, still has
            // its body read for the parser. One without a response propagates to SendSms.
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                    answer = reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), encoding))
                    answer = reader.ReadToEnd();
            }
            log.Debug("SMS gateway answered: {0}", answer);

            // ResponseType "JSON", in any case, selects the JSON parser; every other value selects
            // the plain parser.
            Parser parser = string.Equals(settings.ResponseType, "JSON", StringComparison.OrdinalIgnoreCase)
                ? (Parser)new JsonParser(settings.ResponseRegEx, settings.JsonPropertySet)
                : new PlainParser(settings.ResponseRegEx);
            return parser.Parse(answer);
        }

        private static string Fill(string template, bool encrypted, SmsGatewayMessageObj message, SmsGatewaySettings settings)
        {
            // Replaces each {PropertyName} with that property's value, null giving empty; "Code
            // {Password}" with Password "x1" becomes "Code x1". A null template starts as empty,
            // and unknown names in braces stay as written.
            string value = typeof(SmsGatewayMessageObj).GetProperties()
                .Aggregate(template ?? "", (text, property) => text.Replace("{" + property.Name + "}", (string)property.GetValue(message) ?? ""));
            // Encryption applies to the already filled value.
            return encrypted ? EncryptionHelper.EncryptMessage(value, settings.ParameterEncryptionKey) : value;
        }

        private static string Encode(string value, SmsGatewaySettings settings, Encoding encoding)
        {
            string encoded = HttpUtility.UrlEncode(value, encoding);
            // UrlEncode writes spaces as "+" and a literal plus as "%2B", so this swap changes
            // only spaces: "a b" becomes "a+b", then "a%20b".
            return settings.EncodeSpacesAsPercentTwenty ? encoded.Replace("+", "%20") : encoded;
        }
    }
}
