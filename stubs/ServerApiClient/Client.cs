// Stand-in for the transfer server's API client library: the connection objects and the client
// (IClient / Client) with the members the Outlook add-in (part 002) calls. Every call is a JSON
// POST to "<server URL>/api/<method>" on the server stand-in (stubs/ServerStandIn); the client
// keeps only its identity (id and secret) in "<storePath>/client.store", all other state is on
// the server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Cryptshare.API
{
    public class WebServiceUri
    {
        public WebServiceUri(string serverUrl)
        {
            if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                throw new ClientException(-1, "Invalid server URL: " + serverUrl);
            ServerUrl = serverUrl.TrimEnd('/');
        }

        internal string ServerUrl { get; }

        /// <summary>Base URL of the client web service; a GET answers 200 while the server is up.</summary>
        public string ClientServiceUrl => ServerUrl + "/api/";
    }

    public class CryptshareConnection
    {
        public CryptshareConnection(WebServiceUri uri, string productId, string productKey, string version, int languagePackVersion)
        {
            Uri = uri ?? throw new ClientException(-1, "No server URL given.");
            ProductKey = productKey;
            Version = version;
            LanguagePackVersion = languagePackVersion;
        }

        internal WebServiceUri Uri { get; }
        internal string ProductKey { get; }
        internal string Version { get; }
        internal int LanguagePackVersion { get; }
    }

    public interface IClient
    {
        string ServerUrl { get; }
        string ClientId { get; }
        TermsOfUse RequestTermsOfUse();
        IDictionary<ICollection<string>, string> RequestEmailTemplate(string templateName, IDictionary<ICollection<string>, ICollection<TemplateReplacement>> replacements, CultureInfo culture, EmailFormat format);
        CheckVerificationResult CheckVerification();
        RecipientQuickState RequestRecipientQuickState(string transferId);
        Task<LoggingSettings> GetLoggingSettingsAsync();
        Task UploadLogsAsync(ICollection<LogEntry> entries);
    }

    public class Client : IClient
    {
        public const string StoreFileName = "client.store";
        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };
        private static readonly object StoreLock = new object();
        private const int ChunkSize = 256 * 1024;

        private readonly string _email;
        private readonly CryptshareConnection _connection;
        private readonly string _storePath;
        private volatile bool _cancelRequested;

        /// <summary>Cheap: touches neither the network nor the store; both are used on the first call.</summary>
        public Client(string emailAddress, CryptshareConnection connection, string storePath)
        {
            if (string.IsNullOrEmpty(emailAddress) || connection == null || string.IsNullOrEmpty(storePath))
                throw new ClientException(-1, "E-mail address, connection and store path are required.");
            _email = emailAddress.ToLowerInvariant();
            _connection = connection;
            _storePath = storePath;
        }

        /// <summary>The store is a plain file here; the scope of its protection is not applied.</summary>
        public Client(string emailAddress, CultureInfo language, CryptshareConnection connection, string storePath, ProtectionScope scope)
            : this(emailAddress, connection, storePath)
        {
        }

        public string ServerUrl => _connection.Uri.ServerUrl;
        public string ClientId => ReadStore().ClientId;

        public LicenseInfo RequestLicenseInfo() => Call<LicenseInfo>("RequestLicenseInfo");
        public ServerData RequestServerData() => Call<ServerData>("RequestServerData");
        public bool CheckCompatibility(string requiredVersion) => Call<bool>("CheckCompatibility", new { RequiredVersion = requiredVersion });
        public IDictionary<string, AddonOption> RequestClientSettings() => Call<Dictionary<string, AddonOption>>("RequestClientSettings");

        public ICollection<LanguagePack> RequestLanguagePacks()
        {
            var packs = Call<List<LanguagePack>>("RequestLanguagePacks");
            if (packs.Count == 0) throw new ClientException(330, "The server has no language packs for version " + _connection.LanguagePackVersion + ".");
            return packs;
        }

        public byte[] RequestLanguagePackFile(string fileName, CultureInfo language) =>
            Call<byte[]>("RequestLanguagePackFile", new { FileName = fileName, Language = language.Name });

        public TermsOfUse RequestTermsOfUse() => Call<TermsOfUse>("RequestTermsOfUse");

        /// <summary>Renders the template once per key set; the result is keyed by the same key objects.</summary>
        public IDictionary<ICollection<string>, string> RequestEmailTemplate(string templateName, IDictionary<ICollection<string>, ICollection<TemplateReplacement>> replacements, CultureInfo culture, EmailFormat format)
        {
            var keys = replacements.Keys.ToList();
            var texts = Call<List<string>>("RequestEmailTemplate", new { TemplateName = templateName, Culture = culture.Name, Format = format, Sets = keys.Select(k => replacements[k]).ToList() });
            var result = new Dictionary<ICollection<string>, string>();
            for (var i = 0; i < keys.Count; i++) result.Add(keys[i], texts[i]);
            return result;
        }

        public CheckVerificationResult CheckVerification() => Call<CheckVerificationResult>("CheckVerification");
        public void RequestSenderVerification() => Call<object>("RequestSenderVerification");
        public void ConfirmSenderVerification(string verificationCode) => Call<object>("ConfirmSenderVerification", new { Code = verificationCode });

        public IDictionary<string, QuickConnectionState> RequestQuickConnectionStates(List<string> emailAddresses) =>
            Call<Dictionary<string, QuickConnectionState>>("RequestQuickConnectionStates", new { EmailAddresses = emailAddresses });

        public void EnableVerificationForQuick() => Call<object>("EnableVerificationForQuick");
        public string GenerateQuickActivationCode() => Call<string>("GenerateQuickActivationCode");
        public void ApplyQuickActivationCode(string code) => Call<object>("ApplyQuickActivationCode", new { Code = code });
        public void ResetQuickState() => Call<object>("ResetQuickState");
        public RecipientQuickState RequestRecipientQuickState(string transferId) => Call<RecipientQuickState>("RequestRecipientQuickState", new { TrackingId = transferId });

        public Policy RequestPolicy(string[] recipients) => Call<Policy>("RequestPolicy", new { Recipients = recipients });
        public PasswordPolicy RequestPasswordPolicy() => Call<PasswordPolicy>("RequestPasswordPolicy");
        public string RequestGeneratedPassword(int length) => Call<string>("RequestGeneratedPassword", new { Length = length });
        public PasswordCheckResult CheckPassword(string password) => Call<PasswordCheckResult>("CheckPassword", new { Password = password });

        /// <summary>
        /// Returns at once; a background thread uploads the files in chunks and raises the
        /// callbacks. The server stand-in finishes its processing within the completing request,
        /// so nothing is polled and processingPollInterval is not used.
        /// </summary>
        public void BeginTransfer(Transfer transfer, UploadProgressChangedHandler onProgress, UploadCompleteHandler onComplete, UploadInterruptedHandler onInterrupted, UploadCancelledHandler onCancelled, int processingPollInterval, UploadFilesFinishedHandler onFilesFinished)
        {
            _cancelRequested = false;
            new Thread(() =>
            {
                string trackingId = null;
                JObject result;
                try
                {
                    var files = transfer.Files ?? new List<string>();
                    foreach (var file in files)
                        if (!File.Exists(file)) throw new ClientException(-1, "File not found: " + file);
                    trackingId = Call<string>("BeginTransfer", new { Transfer = transfer, FileSizes = files.Select(f => new FileInfo(f).Length) });
                    var buffer = new byte[ChunkSize];
                    for (var i = 0; i < files.Count; i++)
                    {
                        var watch = Stopwatch.StartNew();
                        using (var stream = File.OpenRead(files[i]))
                        {
                            double done = 0;
                            int read;
                            do
                            {
                                if (_cancelRequested) throw new OperationCanceledException("The transfer was cancelled.");
                                read = stream.Read(buffer, 0, buffer.Length);
                                Call<object>("UploadChunk", new { TrackingId = trackingId, FileNo = i, Data = buffer.Take(read).ToArray() });
                                done += read;
                                onProgress?.Invoke((i + 1).ToString(), Path.GetFileName(files[i]), done, stream.Length, (long)(done / Math.Max(watch.Elapsed.TotalSeconds, 0.001)));
                            } while (read > 0 && done < stream.Length);
                        }
                    }
                    if (_cancelRequested) throw new OperationCanceledException("The transfer was cancelled.");
                    onFilesFinished?.Invoke();
                    result = Call<JObject>("CompleteTransfer", new { TrackingId = trackingId });
                }
                catch (Exception e)
                {
                    if (trackingId != null)
                        try { Call<object>("CancelTransfer", new { TrackingId = trackingId }); } catch (CryptshareException) { }
                    if (e is OperationCanceledException && onCancelled != null) onCancelled();
                    else onInterrupted?.Invoke(e);
                    return;
                }
                var serializer = JsonSerializer.Create(Json);
                onComplete?.Invoke(result["UrlMappings"].ToObject<Dictionary<string, string>>(), result["SmtpMappings"].ToObject<Dictionary<string, string>>(),
                    (string)result["GeneratedPassword"], result["TransferError"].ToObject<TransferError>(serializer), trackingId);
            }) { IsBackground = true }.Start();
        }

        /// <summary>Stops the running upload before its next chunk; the server then drops the partial transfer.</summary>
        public void CancelTransfer() => _cancelRequested = true;

        public void UpdateTransferError(string trackingId, TransferError error) => Call<object>("UpdateTransferError", new { TrackingId = trackingId, Error = error });

        public void RevokeTransfer(string trackingId, bool notifyRecipients, bool notifySender, string reason) =>
            Call<object>("RevokeTransfer", new { TrackingId = trackingId, NotifyRecipients = notifyRecipients, NotifySender = notifySender, Reason = reason });

        public Task<LoggingSettings> GetLoggingSettingsAsync() => Task.Run(() => Call<LoggingSettings>("GetLoggingSettings"));
        public Task UploadLogsAsync(ICollection<LogEntry> entries) => Task.Run(() => Call<object>("UploadLogs", new { Entries = entries }));

        private class Store
        {
            public string ClientId { get; set; }
            public string Secret { get; set; }
        }

        /// <summary>Reads the store, creating it with a new identity when it is missing; an unusable store is error 60.</summary>
        private Store ReadStore()
        {
            var path = Path.Combine(_storePath, StoreFileName);
            lock (StoreLock)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
                        if (string.IsNullOrEmpty(store?.ClientId) || string.IsNullOrEmpty(store.Secret)) throw new InvalidDataException("Incomplete client store.");
                        return store;
                    }
                    var secret = new byte[32];
                    using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(secret);
                    var created = new Store { ClientId = Guid.NewGuid().ToString("N"), Secret = Convert.ToBase64String(secret) };
                    Directory.CreateDirectory(_storePath);
                    File.WriteAllText(path, JsonConvert.SerializeObject(created));
                    return created;
                }
                catch (Exception e)
                {
                    throw new CryptshareException(60, "The client store '" + path + "' is invalid.", e);
                }
            }
        }

        private T Call<T>(string method, object args = null)
        {
            var store = ReadStore();
            var body = JsonConvert.SerializeObject(new
            {
                store.ClientId, store.Secret, Email = _email, Product = _connection.ProductKey, _connection.Version,
                _connection.LanguagePackVersion, Platform = Environment.OSVersion.ToString(), Args = args
            }, Json);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(_connection.Uri.ClientServiceUrl + method);
                request.Method = "POST";
                request.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(body);
                using (var requestStream = request.GetRequestStream()) requestStream.Write(bytes, 0, bytes.Length);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), Json);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response && response.ContentType.StartsWith("application/json"))
            {
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var error = JObject.Parse(reader.ReadToEnd());
                    throw new CryptshareServerException((int)error["Code"], (string)error["Message"]);
                }
            }
            catch (WebException e)
            {
                throw new ClientException(-1, "The server '" + ServerUrl + "' could not be reached: " + e.Message, e);
            }
        }
    }
}
