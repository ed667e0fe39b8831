// Stand-in for the transfer server the Outlook add-in (part 002) talks to: a small HTTP server on
// 127.0.0.1 that keeps all its state in one folder. It answers the API client stand-in
// (stubs/ServerApiClient, JSON POSTs to /api/<method>, see Api.cs), the add-in's direct GETs
// (/Compatibility and the client service URL /api/) and the download links of stored transfers.
// Mails it "sends" are .eml files in <state>/outbox. Start: mono ServerStandIn.exe <port> <state folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Cryptshare.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: mono ServerStandIn.exe <port> <state folder>");
                Environment.ExitCode = 2;
                return;
            }
            var server = new Server(Path.GetFullPath(args[1]));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/, state in " + server.Root);
            while (true) server.Handle(listener.GetContext());
        }
    }

    /// <summary>Server-wide settings, read from &lt;state&gt;/config.json on every request.</summary>
    public class Config
    {
        public string ServerVersion { get; set; }
        public string MinimumClientVersion { get; set; }
        public Dictionary<string, AddonOption> ClientSettings { get; set; }
        public PasswordPolicy PasswordPolicy { get; set; }
        public List<PolicyRule> PolicyRules { get; set; }
        public List<string> PreProcessingBlockedExtensions { get; set; }
        public Dictionary<string, LoggingSettings> RemoteLogging { get; set; }
        public Dictionary<string, string> AdministratorActivationContactDetails { get; set; }
        public int ActivationCodeLength { get; set; }
    }

    /// <summary>A policy for the senders and recipients matching its patterns ("*" matches any run of characters).</summary>
    public class PolicyRule : Policy
    {
        public List<string> Senders { get; set; }
        public List<string> Recipients { get; set; }
    }

    public class Code
    {
        public string Value { get; set; }
        public DateTime Expires { get; set; }
    }

    public class QuickClient : ClientInformation
    {
        public string ClientId { get; set; }
    }

    /// <summary>What the server has learnt from its clients, kept in &lt;state&gt;/state.json.</summary>
    public class State
    {
        public Dictionary<string, string> Clients { get; set; } = new Dictionary<string, string>();
        public HashSet<string> Verified { get; set; } = new HashSet<string>();
        public Dictionary<string, Code> VerificationCodes { get; set; } = new Dictionary<string, Code>();
        public Dictionary<string, List<QuickClient>> QuickClients { get; set; } = new Dictionary<string, List<QuickClient>>();
        public Dictionary<string, Code> ActivationCodes { get; set; } = new Dictionary<string, Code>();
        public HashSet<string> Connections { get; set; } = new HashSet<string>();
    }

    /// <summary>One transfer, kept in &lt;state&gt;/transfers/&lt;tracking id&gt;/transfer.json beside its files/.</summary>
    public class TransferRecord
    {
        public string TrackingId { get; set; }
        public string Sender { get; set; }
        public string ClientId { get; set; }
        public string Status { get; set; }
        public Transfer Transfer { get; set; }
        public List<string> FileNames { get; set; }
        public List<long> FileSizes { get; set; }
        public string PasswordHash { get; set; }
        public Dictionary<string, string> RecipientIds { get; set; } = new Dictionary<string, string>();
        public HashSet<string> Downloaded { get; set; } = new HashSet<string>();
        public TransferError Error { get; set; }
    }

    public partial class Server
    {
        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings { Converters = { new StringEnumConverter() }, Formatting = Formatting.Indented };

        public Server(string root)
        {
            Root = root;
            // A new state folder starts from the shipped defaults (config, terms of use, templates, word list).
            if (!File.Exists(Path.Combine(root, "config.json"))) CopyTree(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed"), root);
            Directory.CreateDirectory(Path.Combine(root, "outbox"));
            var statePath = Path.Combine(root, "state.json");
            State = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath), Json) : new State();
        }

        public string Root { get; }
        private State State { get; }
        private Config Config => Read<Config>(Path.Combine(Root, "config.json"));

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            try
            {
                if (request.HttpMethod == "POST" && path.StartsWith("/api/"))
                {
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                    var result = Call(path.Substring(5), JObject.Parse(body), request);
                    Write(context, 200, "application/json", JsonConvert.SerializeObject(result, Json));
                }
                else if (request.HttpMethod == "GET" && path == "/api/")
                    Write(context, 200, "text/plain", "available");
                else if (request.HttpMethod == "GET" && path == "/Compatibility")
                    Write(context, 200, "text/plain", Compatible(request.QueryString["version"], request.QueryString["product"]) ? "true" : "false");
                else if (request.HttpMethod == "GET" && path.StartsWith("/download/"))
                    Download(context, path.Split('/'));
                else
                    Write(context, 404, "text/plain", "not found");
            }
            catch (CryptshareServerException e)
            {
                Write(context, 400, "application/json", JsonConvert.SerializeObject(new { e.Code, e.Message }));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Write(context, 500, "application/json", JsonConvert.SerializeObject(new { Code = 500, e.Message }));
            }
            finally
            {
                File.WriteAllText(Path.Combine(Root, "state.json"), JsonConvert.SerializeObject(State, Json));
            }
        }

        /// <summary>Answers whether the given add-in version and product may work with this server.</summary>
        private bool Compatible(string version, string product) =>
            Version.TryParse(version, out var v) && string.Equals(product, "client.outlook", StringComparison.OrdinalIgnoreCase)
            && v >= Version.Parse(Config.MinimumClientVersion);

        /// <summary>
        /// GET /download/&lt;tracking id&gt;/&lt;recipient id&gt;[?password=..][&amp;file=..]: lists the files, or
        /// sends one. The first access of a recipient counts as a download: it may notify the
        /// sender and, for a QUICK recipient, records the QUICK connection with the sender.
        /// </summary>
        private void Download(HttpListenerContext context, string[] parts)
        {
            var record = parts.Length == 4 ? ReadTransfer(parts[2], false) : null;
            if (record == null || record.Status == "uploading" || !record.RecipientIds.TryGetValue(parts[3], out var recipient))
            {
                Write(context, 404, "text/plain", "No such transfer.");
                return;
            }
            if (record.Status == "revoked" || record.Transfer.ExpirationDate < DateTime.Now)
            {
                Write(context, 410, "text/plain", "The transfer is no longer available.");
                return;
            }
            if (record.PasswordHash != null && Hash(record.TrackingId + ":" + context.Request.QueryString["password"]) != record.PasswordHash)
            {
                Write(context, 403, "text/plain", "Wrong or missing password.");
                return;
            }
            if (record.Downloaded.Add(recipient))
            {
                if (record.Transfer.Recipients.Any(r => r.QuickEnabled && r.Email.ToLowerInvariant() == recipient) && State.QuickClients.ContainsKey(record.Sender))
                    State.Connections.Add(record.Sender + "|" + recipient);
                if (record.Transfer.InformAboutDownload)
                    Mail(record.Sender, "Download of transfer " + record.TrackingId, recipient + " has downloaded the transfer \"" + record.Transfer.Subject + "\".");
                SaveTransfer(record);
            }
            var file = context.Request.QueryString["file"];
            var files = Path.Combine(Root, "transfers", record.TrackingId, "files");
            if (file == null)
                Write(context, 200, "text/plain", string.Join("\n", Directory.GetFiles(files).Select(Path.GetFileName)));
            else if (record.FileNames.Contains(file) && File.Exists(Path.Combine(files, file)))
                Write(context, 200, "application/octet-stream", File.ReadAllBytes(Path.Combine(files, file)));
            else
                Write(context, 404, "text/plain", "No such file.");
        }

        private static void Write(HttpListenerContext context, int status, string type, object content)
        {
            var bytes = content as byte[] ?? Encoding.UTF8.GetBytes((string)content);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Writes a mail as an .eml file into the outbox folder.</summary>
        private void Mail(string to, string subject, string text, string extraHeaders = "")
        {
            var name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".eml";
            File.WriteAllText(Path.Combine(Root, "outbox", name),
                "From: noreply@localhost\r\nTo: " + to + "\r\nDate: " + DateTime.UtcNow.ToString("r") + "\r\nSubject: " + subject + "\r\n" + extraHeaders
                + "Content-Type: text/plain; charset=utf-8\r\n\r\n" + text + "\r\n");
        }

        private static T Read<T>(string path) => JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Json);

        private TransferRecord ReadTransfer(string trackingId, bool mustExist = true)
        {
            var path = Path.Combine(Root, "transfers", Path.GetFileName(trackingId ?? ""), "transfer.json");
            if (File.Exists(path)) return Read<TransferRecord>(path);
            if (mustExist) throw new CryptshareServerException(40, "Unknown transfer '" + trackingId + "'.");
            return null;
        }

        private void SaveTransfer(TransferRecord record) =>
            File.WriteAllText(Path.Combine(Root, "transfers", record.TrackingId, "transfer.json"), JsonConvert.SerializeObject(record, Json));

        internal static string Hash(string text)
        {
            using (var sha = SHA256.Create()) return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        internal static string Random(int length, string alphabet)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return new string(bytes.Select(b => alphabet[b % alphabet.Length]).ToArray());
        }

        private static void CopyTree(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
