/*
 * Holds SMS gateway configuration: the gateway URL, request, content and response types, a
 * response pattern, JSON property names, credentials, header and request parameters, and the text
 * encoding. Only Encoding is validated; its setter accepts a name the runtime lists and otherwise
 * logs a warning and stores utf-8. The smaller classes are plain holders for parameters,
 * credentials, JSON names and a parse result.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace com.milato.cs4outlook.models.main.dataobjects
{
    public class SmsGatewaySettings
    {
        public bool ActivateSmsGatewayFeature { get; set; }
        public bool ForceSmsNumberSelection { get; set; } = false;
        public bool EncodeSpacesAsPercentTwenty { get; set; }
        public string ParameterEncryptionKey { get; set; }
        public string GatewayUrl { get; set; }

        public string Encoding
        {
            get => _encoding;
            set
            {
                // Null, unknown or differently cased names all fall back to DEFAULT_SMS_ENCODING.
                if (ValidEncoding(value))
                {
                    _encoding = value;
                }
                else
                {
                    Logger.Warn("Invalid encoding '" + value + "' specified, falling back to '" + DEFAULT_SMS_ENCODING + "'.");
                    _encoding = DEFAULT_SMS_ENCODING;
                }
            }
        }

        public string RequestType { get; set; }
        public string ContentType { get; set; }
        public string ResponseType { get; set; }
        public string ResponseRegEx { get; set; }

        private static bool ValidEncoding(string value)
        {
            // Compares with ordinal ==, so the name must match an EncodingInfo.Name exactly, case
            // included, and the full list is fetched on every call.
            return System.Text.Encoding.GetEncodings().Any(encodingInfo => encodingInfo.Name == value);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts at the default, so an instance whose Encoding is never assigned still reads
        /// utf-8.
        /// </summary>
        private string _encoding = DEFAULT_SMS_ENCODING;
        public static readonly string DEFAULT_SMS_ENCODING = "utf-8";
        public JsonPropertySet JsonPropertySet { get; set; } = new JsonPropertySet();
        public AuthenticationCredentials AuthenticationCredentials { get; set; } = new AuthenticationCredentials();
        /// <summary>
        /// Both lists start empty, so parameters can be added without a null check.
        /// </summary>
        public List<ParameterSet> HeaderParameters { get; set; } = new List<ParameterSet>();
        public List<ParameterSet> Parameters { get; set; } = new List<ParameterSet>();
    }

    public class ParserResponse
    {
        public bool Success { get; set; }
        public string Result { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class JsonPropertySet
    {
        public string ResponsePropertyName { get; set; }
        public string ErrorPropertyName { get; set; }
    }

    public class ParameterSet
    {
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }
        public bool ParameterEncrypted { get; set; }
    }

    public class AuthenticationCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool ParameterEncrypted { get; set; }
    }
}
