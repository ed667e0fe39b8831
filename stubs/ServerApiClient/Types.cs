// Stand-in for the data types, enums and exceptions of the transfer server's API client library,
// with only the members the Outlook add-in (part 002) uses. The values travel as JSON between the
// client (Client.cs) and the server stand-in (stubs/ServerStandIn), which shares these types.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Cryptshare.API
{
    public enum ProtectionScope { CurrentUser }
    public enum QuickConnectionState { Unconnected, Established, Active = Established, QuickEstablished = Established }
    public enum QuickMode { Disabled, Enabled, Mandatory }
    public enum PasswordMode { None, Generated, Own, NoPassword = None, Manual = Own }
    public enum EmailFormat { Html, HTML = Html, Plaintext }
    public enum AddonOptionRestriction { Editable, ReadOnly, Hidden }
    public enum AddonOptionType { String, Integer, Boolean }
    public enum LoggingLevel { Off, Trace, Debug, Info, Warn, Error }
    public enum VerificationMode { Sender }

    public delegate void UploadProgressChangedHandler(string currentFileNo, string currentFileName, double bytesUploaded, double bytesTotal, long bytesPerSecond);
    public delegate void UploadCompleteHandler(IDictionary<string, string> urlMappings, IDictionary<string, string> smtpMappings, string serverGeneratedPassword, TransferError transferError, string trackingId);
    public delegate void UploadInterruptedHandler(Exception exception);
    public delegate void UploadCancelledHandler();
    public delegate void UploadFilesFinishedHandler();

    /// <summary>Base of every error of the library; Code 60 means the client store or identity is invalid.</summary>
    public class CryptshareException : Exception
    {
        public CryptshareException(int code, string message, Exception inner = null) : base(message, inner) { Code = code; }
        public int Code { get; }
    }

    /// <summary>The server refused the request (codes: see the README of the server stand-in).</summary>
    public class CryptshareServerException : CryptshareException
    {
        public CryptshareServerException(int code, string message) : base(code, message) { }
    }

    /// <summary>A local problem: -1 generic (e.g. bad URL, server unreachable), 330 no language packs.</summary>
    public class ClientException : CryptshareException
    {
        public ClientException(int code, string message, Exception inner = null) : base(code, message, inner) { }
    }

    public class LicenseInfo
    {
        public LicenseInfo(string licensee, string product, bool productLicenseValid, DateTime? validFrom, DateTime? validUntil, bool serverLicenseValid)
        {
            ProductLicenseValid = productLicenseValid;
        }
        public bool ProductLicenseValid { get; }
    }

    public class ServerData { public string ServerTimeZone { get; set; } }

    public class AddonOption
    {
        public string Value { get; set; }
        public AddonOptionRestriction Restriction { get; set; }
        public AddonOptionType Type { get; set; }
    }

    public class LanguagePack
    {
        public CultureInfo Language { get; set; }
        public string Version { get; set; }
        public DateTime LastUpdate { get; set; }
    }

    public class TermsOfUse
    {
        public DateTime LastChanged { get; set; }
        public IDictionary<CultureInfo, string> TextByLanguage { get; set; }
    }

    public class TemplateReplacement
    {
        public TemplateReplacement(string name, string value) { Name = name; Value = value; }
        public TemplateReplacement(string name, List<string> values) { Name = name; Values = values; }
        [JsonConstructor] private TemplateReplacement(string name, string value, List<string> values) { Name = name; Value = value; Values = values; }
        public string Name { get; }
        public string Value { get; }
        public List<string> Values { get; }
    }

    public class ClientInformation
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string LastIpAddress { get; set; }
        public string Platform { get; set; }
        public DateTime LastUse { get; set; }
    }

    public class CheckVerificationResult
    {
        public bool Verified { get; set; }
        public bool UserVerified { get; set; }
        public VerificationMode VerificationMode { get; set; }
        public bool QuickEnabled { get; set; }
        public bool ActivationRequired { get; set; }
        public ICollection<ClientInformation> QuickEnabledClients { get; set; }
        public IDictionary<CultureInfo, string> AdministratorActivationContactDetails { get; set; }
        public int ActivationCodeLength { get; set; }
    }

    /// <summary>Opaque to the add-in: only asked for by transfer id.</summary>
    public class RecipientQuickState { }

    public class Policy
    {
        public ICollection<string> FailedEmailAddresses { get; set; }
        public bool AllowConfidentialMessage { get; set; }
        public bool ForceConfidentialMessage { get; set; }
        public int TransferLimit { get; set; }
        public int StorageDuration { get; set; }
        public bool DownloadNotification { get; set; }
        public bool DownloadNotificationChangeable { get; set; }
        public bool ShowFilenames { get; set; }
        public bool ShowFilenamesChangeable { get; set; }
        public QuickMode QuickMode { get; set; }
        public bool QuickModeChangeable { get; set; }
        public ICollection<PasswordMode> AllowedStandardPasswordModes { get; set; }
        public ICollection<PasswordMode> AllowedQuickPasswordModes { get; set; }
    }

    public class PasswordPolicy
    {
        public bool CharRepetitionsDeclined { get; set; }
        public bool AllowAlphabeticalSequence { get; set; }
        public bool DictionaryDeclined { get; set; }
        public bool MustContainChars { get; set; }
        public bool MustContainDigits { get; set; }
        public bool MustBeUpperLowerCase { get; set; }
        public bool MustContainSpecialChars { get; set; }
        public bool AllowWhitespaces { get; set; }
        public string Blacklist { get; set; } = "";
        public int MinimumLength { get; set; }
        public int MaximumLength { get; set; }
    }

    public class PasswordCheckResult
    {
        public bool IllegalRepetition { get; set; }
        public bool IllegalSequence { get; set; }
        public bool IllegalWhitespace { get; set; }
        public bool IllegalWord { get; set; }
        public bool IllegalCharacter { get; set; }
        public bool InsufficientAlphabetical { get; set; }
        public bool InsufficientCharacteristics { get; set; }
        public bool InsufficientDigits { get; set; }
        public bool InsufficientLower { get; set; }
        public bool InsufficientUpper { get; set; }
        public bool InsufficientSpecial { get; set; }
        public bool TooLong { get; set; }
        public bool TooShort { get; set; }
        public double Security { get; set; }
    }

    public class Recipient
    {
        public Recipient(string email, bool quickEnabled) { Email = email; QuickEnabled = quickEnabled; }
        public string Email { get; }
        public bool QuickEnabled { get; }
    }

    public class Transfer
    {
        public List<Recipient> Recipients { get; set; }
        public string SenderName { get; set; }
        public string SenderPhone { get; set; }
        public bool InformAboutDownload { get; set; }
        public List<string> Files { get; set; }
        public CultureInfo RecipientLanguage { get; set; }
        public bool SendEmails { get; set; }
        public bool ShowFilenames { get; set; }
        public string ClassificationId { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string Message { get; set; }
        public string Subject { get; set; }
        public string ConfidentialMessage { get; set; }
        public string ConfidentialSubject { get; set; }
        public PasswordMode PasswordMode { get; set; }
        public string Password { get; set; }
    }

    public class PreProcessingOutputInfo
    {
        public PreProcessingOutputInfo(string transferFileName, string preProcessingOutput)
        {
            TransferFileName = transferFileName;
            PreProcessingOutput = preProcessingOutput;
        }
        public string TransferFileName { get; }
        public string PreProcessingOutput { get; }
    }

    public class TransferError
    {
        public List<string> PreProcessingRemovedFiles { get; set; } = new List<string>();
        public List<PreProcessingOutputInfo> PreProcessingOutputs { get; set; } = new List<PreProcessingOutputInfo>();
        public List<string> FailedArchivingRemoved { get; set; } = new List<string>();
        public bool AllFilesRemoved { get; set; }
        public bool SenderNotificationFailed { get; set; }
    }

    public class LoggingSettings
    {
        public bool IsEnabled { get; set; }
        public LoggingLevel Level { get; set; }
    }

    public class LogEntry
    {
        public LogEntry(LoggingLevel level, string message) { Level = level; Message = message; }
        public LoggingLevel Level { get; }
        public string Message { get; }
    }
}
