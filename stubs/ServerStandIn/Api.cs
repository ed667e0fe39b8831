// Stand-in for the transfer server's client web service: one method per API client call
// (POST /api/<method>, JSON envelope with the client's identity and "Args"), working on the
// state folder. Refusals are server exceptions with the codes listed in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Cryptshare.API;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public partial class Server
    {
        private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private object Call(string method, JObject body, HttpListenerRequest request)
        {
            var clientId = (string)body["ClientId"];
            var email = ((string)body["Email"] ?? "").ToLowerInvariant();
            var args = body["Args"] as JObject ?? new JObject();
            if (string.IsNullOrEmpty(clientId) || email == "") throw Refuse(50, "Client id and e-mail address are required.");
            // The first call of a client registers its secret; a later call with another secret is refused.
            var secret = Hash((string)body["Secret"] ?? "");
            if (!State.Clients.TryGetValue(clientId, out var known)) State.Clients[clientId] = secret;
            else if (known != secret) throw new CryptshareServerException(60, "The client identity is invalid.");
            var key = clientId + "|" + email;
            var quick = State.QuickClients.TryGetValue(email, out var list) ? list : new List<QuickClient>();
            var me = quick.FirstOrDefault(q => q.ClientId == clientId);
            if (me != null)
            {
                me.LastUse = DateTime.Now;
                me.LastIpAddress = request.RemoteEndPoint?.Address.ToString();
            }
            var config = Config;

            switch (method)
            {
                case "RequestLicenseInfo":
                    // The licence of this server is never valid: licence checks of the add-in stay in force.
                    throw Refuse(10, "No valid licence.");
                case "RequestServerData":
                    var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                    return new ServerData { ServerTimeZone = (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm") };
                case "CheckCompatibility":
                    return Version.Parse(config.ServerVersion) >= Version.Parse((string)args["RequiredVersion"]);
                case "RequestClientSettings":
                    return config.ClientSettings;
                case "RequestLanguagePacks":
                    return LanguagePacks((int)body["LanguagePackVersion"]).Select(p => new LanguagePack
                    {
                        Language = CultureInfo.GetCultureInfo(p.Culture), Version = p.Version, LastUpdate = File.GetLastWriteTime(p.Path)
                    }).ToList();
                case "RequestLanguagePackFile":
                    var pack = LanguagePacks((int)body["LanguagePackVersion"]).FirstOrDefault(p => p.Culture == (string)args["Language"]);
                    var packFile = pack == null ? null : Path.Combine(Path.GetDirectoryName(pack.Path), Path.GetFileName((string)args["FileName"]));
                    if (packFile == null || !File.Exists(packFile)) throw Refuse(52, "No such language pack file.");
                    return File.ReadAllBytes(packFile);
                case "RequestTermsOfUse":
                    var terms = Directory.Exists(Path.Combine(Root, "termsofuse")) ? Directory.GetFiles(Path.Combine(Root, "termsofuse"), "*.txt") : new string[0];
                    if (terms.Length == 0) throw Refuse(53, "No terms of use.");
                    return new TermsOfUse
                    {
                        LastChanged = terms.Max(File.GetLastWriteTime),
                        TextByLanguage = terms.ToDictionary(t => CultureInfo.GetCultureInfo(Path.GetFileNameWithoutExtension(t)), File.ReadAllText)
                    };
                case "RequestEmailTemplate":
                    var format = args["Format"].ToObject<EmailFormat>();
                    var template = File.ReadAllText(TemplateFile((string)args["TemplateName"], (string)args["Culture"], format == EmailFormat.Html ? ".html" : ".txt"));
                    return args["Sets"].ToObject<List<List<TemplateReplacement>>>().Select(set => Render(template, set, format == EmailFormat.Html)).ToList();

                case "CheckVerification":
                    return new CheckVerificationResult
                    {
                        Verified = State.Verified.Contains(key), UserVerified = State.Verified.Contains(key), VerificationMode = VerificationMode.Sender,
                        QuickEnabled = me != null, ActivationRequired = me == null && quick.Count > 0,
                        QuickEnabledClients = quick.Where(q => q != me).Select(q => new ClientInformation { Name = q.Name, Version = q.Version, LastIpAddress = q.LastIpAddress, Platform = q.Platform, LastUse = q.LastUse }).ToList(),
                        AdministratorActivationContactDetails = config.AdministratorActivationContactDetails.ToDictionary(p => CultureInfo.GetCultureInfo(p.Key), p => p.Value),
                        ActivationCodeLength = config.ActivationCodeLength
                    };
                case "RequestSenderVerification":
                    var code = Random(6, "0123456789");
                    State.VerificationCodes[key] = new Code { Value = code, Expires = DateTime.Now.AddMinutes(30) };
                    Mail(email, "Your verification code", "Your verification code is " + code + ". It is valid for 30 minutes.", "X-Vericode: " + code + "\r\ncs-vericode: " + code + "\r\n");
                    return null;
                case "ConfirmSenderVerification":
                    if (!State.VerificationCodes.TryGetValue(key, out var pending) || pending.Value != ((string)args["Code"] ?? "").Trim()) throw Refuse(20, "Wrong verification code.");
                    State.VerificationCodes.Remove(key);
                    if (pending.Expires < DateTime.Now) throw Refuse(21, "The verification code has expired.");
                    State.Verified.Add(key);
                    return null;

                case "RequestQuickConnectionStates":
                    return args["EmailAddresses"].ToObject<List<string>>().Distinct().ToDictionary(a => a,
                        a => State.Connections.Contains(email + "|" + a.ToLowerInvariant()) ? QuickConnectionState.Established : QuickConnectionState.Unconnected);
                case "EnableVerificationForQuick":
                    RequireVerified(key);
                    if (me != null) return null;
                    if (quick.Count > 0) throw Refuse(32, "QUICK is enabled on another client of this user: this client needs an activation code.");
                    State.QuickClients[email] = new List<QuickClient> { new QuickClient
                    {
                        ClientId = clientId, Name = (string)body["Product"], Version = (string)body["Version"], Platform = (string)body["Platform"],
                        LastIpAddress = request.RemoteEndPoint?.Address.ToString(), LastUse = DateTime.Now
                    } };
                    return null;
                case "GenerateQuickActivationCode":
                    if (me == null) throw Refuse(31, "QUICK is not enabled on this client.");
                    var activation = Random(config.ActivationCodeLength, CodeAlphabet);
                    State.ActivationCodes[email] = new Code { Value = activation, Expires = DateTime.Now.AddHours(1) };
                    return activation;
                case "ApplyQuickActivationCode":
                    RequireVerified(key);
                    if (!State.ActivationCodes.TryGetValue(email, out var issued) || issued.Expires < DateTime.Now
                        || !string.Equals(issued.Value, ((string)args["Code"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                        throw Refuse(30, "Wrong or expired activation code.");
                    State.ActivationCodes.Remove(email);
                    if (me == null) quick.Add(new QuickClient
                    {
                        ClientId = clientId, Name = (string)body["Product"], Version = (string)body["Version"], Platform = (string)body["Platform"],
                        LastIpAddress = request.RemoteEndPoint?.Address.ToString(), LastUse = DateTime.Now
                    });
                    return null;
                case "ResetQuickState":
                    State.QuickClients.Remove(email);
                    State.ActivationCodes.Remove(email);
                    State.Connections.RemoveWhere(c => c.StartsWith(email + "|") || c.EndsWith("|" + email));
                    return null;
                case "RequestRecipientQuickState":
                    OwnTransfer((string)args["TrackingId"], email);
                    return new RecipientQuickState();

                case "RequestPolicy":
                    return Evaluate(config, email, args["Recipients"].ToObject<List<string>>());
                case "RequestPasswordPolicy":
                    return config.PasswordPolicy;
                case "RequestGeneratedPassword":
                    return GeneratePassword(config.PasswordPolicy, (int)args["Length"]);
                case "CheckPassword":
                    return CheckPassword(config.PasswordPolicy, (string)args["Password"] ?? "");

                case "BeginTransfer":
                    return BeginTransfer(config, clientId, email, key, args["Transfer"].ToObject<Transfer>(), args["FileSizes"].ToObject<List<long>>());
                case "UploadChunk":
                    var uploading = OwnTransfer((string)args["TrackingId"], email);
                    var fileNo = (int)args["FileNo"];
                    if (uploading.Status != "uploading" || fileNo < 0 || fileNo >= uploading.FileNames.Count) throw Refuse(50, "Not expecting this file.");
                    var target = Path.Combine(Root, "transfers", uploading.TrackingId, "files", uploading.FileNames[fileNo]);
                    var data = args["Data"].ToObject<byte[]>();
                    if ((File.Exists(target) ? new FileInfo(target).Length : 0) + data.Length > uploading.FileSizes[fileNo]) throw Refuse(50, "More data than announced.");
                    using (var stream = new FileStream(target, FileMode.Append)) stream.Write(data, 0, data.Length);
                    return null;
                case "CompleteTransfer":
                    return CompleteTransfer(config, OwnTransfer((string)args["TrackingId"], email), request);
                case "CancelTransfer":
                    var cancelled = OwnTransfer((string)args["TrackingId"], email);
                    if (cancelled.Status != "uploading") throw Refuse(42, "The transfer is not being uploaded.");
                    Directory.Delete(Path.Combine(Root, "transfers", cancelled.TrackingId), true);
                    return null;
                case "UpdateTransferError":
                    var failed = OwnTransfer((string)args["TrackingId"], email);
                    failed.Error = args["Error"].ToObject<TransferError>();
                    SaveTransfer(failed);
                    return null;
                case "RevokeTransfer":
                    var revoked = OwnTransfer((string)args["TrackingId"], email);
                    revoked.Status = "revoked";
                    SaveTransfer(revoked);
                    Directory.Delete(Path.Combine(Root, "transfers", revoked.TrackingId, "files"), true);
                    var notice = "The transfer \"" + revoked.Transfer.Subject + "\" (" + revoked.TrackingId + ") was revoked. " + (string)args["Reason"];
                    if ((bool)args["NotifyRecipients"]) foreach (var r in revoked.Transfer.Recipients) Mail(r.Email, "Transfer revoked", notice);
                    if ((bool)args["NotifySender"]) Mail(email, "Transfer revoked", notice);
                    return null;

                case "GetLoggingSettings":
                    return Logging(config, clientId, email) ?? throw Refuse(70, "Remote logging is not configured for this client.");
                case "UploadLogs":
                    var logging = Logging(config, clientId, email);
                    if (logging == null || !logging.IsEnabled || logging.Level == LoggingLevel.Off) throw Refuse(70, "Remote logging is off for this client.");
                    Directory.CreateDirectory(Path.Combine(Root, "logs"));
                    File.AppendAllLines(Path.Combine(Root, "logs", clientId + ".log"),
                        args["Entries"].Select(e => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + (string)e["Level"] + " " + (string)e["Message"]));
                    return null;
                default:
                    throw Refuse(50, "Unknown method '" + method + "'.");
            }
        }

        private static CryptshareServerException Refuse(int code, string message) => new CryptshareServerException(code, message);

        private void RequireVerified(string key)
        {
            if (!State.Verified.Contains(key)) throw Refuse(22, "The sender is not verified.");
        }

        private TransferRecord OwnTransfer(string trackingId, string email)
        {
            var record = ReadTransfer(trackingId);
            if (record.Sender != email) throw Refuse(41, "The transfer belongs to another sender.");
            return record;
        }

        private static LoggingSettings Logging(Config config, string clientId, string email) =>
            new[] { clientId, email, "*" }.Where(config.RemoteLogging.ContainsKey).Select(k => config.RemoteLogging[k]).FirstOrDefault();

        private class Pack
        {
            public string Culture, Version, Path;
        }

        /// <summary>Packs are &lt;state&gt;/languagepacks/&lt;culture&gt;/&lt;version&gt;/lang.xml; the newest version of the asked major version per culture.</summary>
        private IEnumerable<Pack> LanguagePacks(int majorVersion)
        {
            var root = Path.Combine(Root, "languagepacks");
            if (!Directory.Exists(root)) return new Pack[0];
            return Directory.GetDirectories(root).Select(culture => Directory.GetDirectories(culture)
                    .Select(v => new { Dir = v, Version = Version.TryParse(Path.GetFileName(v), out var ver) ? ver : null })
                    .Where(v => v.Version != null && v.Version.Major == majorVersion && File.Exists(Path.Combine(v.Dir, "lang.xml")))
                    .OrderByDescending(v => v.Version)
                    .Select(v => new Pack { Culture = Path.GetFileName(culture), Version = Path.GetFileName(v.Dir), Path = Path.Combine(v.Dir, "lang.xml") })
                    .FirstOrDefault())
                .Where(p => p != null).ToList();
        }

        /// <summary>&lt;state&gt;/templates/&lt;name&gt;/&lt;culture&gt;.html|.txt, closest culture first: exact, neutral, "en", any.</summary>
        private string TemplateFile(string name, string culture, string extension)
        {
            var dir = Path.Combine(Root, "templates", Path.GetFileName(name ?? ""));
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*" + extension) : new string[0];
            var file = new[] { culture, culture.Split('-')[0], "en" }.Select(c => Path.Combine(dir, c + extension)).FirstOrDefault(files.Contains) ?? files.FirstOrDefault();
            return file ?? throw Refuse(51, "No template '" + name + "' in this format.");
        }

        private static readonly Regex Loop = new Regex(@"#foreach\(\$(\w+) in \$(\w+)\)((?:(?!#foreach|#if|#end).)*)#end", RegexOptions.Singleline);
        private static readonly Regex Condition = new Regex(@"#if\(\$(\w+)\)((?:(?!#foreach|#if|#else|#end).)*)(?:#else((?:(?!#foreach|#if|#else|#end).)*))?#end", RegexOptions.Singleline);
        private static readonly Regex Variable = new Regex(@"\$\{(\w+)\}|\$(\w+)");

        /// <summary>
        /// Fills a template: #foreach($x in $list)..#end, #if($flag)..#else..#end (true when the
        /// value is given, not empty and not "false") and $name / ${name}. Tokens without a value
        /// in the set ($message, $linkref, {{PHONE_NUMBER}} ...) stay as they are for the add-in.
        /// </summary>
        internal static string Render(string template, List<TemplateReplacement> set, bool html)
        {
            var values = set.ToDictionary(r => r.Name);
            string Encode(string v) => html ? WebUtility.HtmlEncode(v ?? "") : v ?? "";
            bool IsTrue(string name) => values.TryGetValue(name, out var r) && (r.Values != null ? r.Values.Count > 0 : !string.IsNullOrEmpty(r.Value) && r.Value != "false");
            string previous;
            do
            {
                previous = template;
                template = Loop.Replace(template, m => values.TryGetValue(m.Groups[2].Value, out var r) && r.Values != null
                    ? string.Concat(r.Values.Select(v => m.Groups[3].Value.Replace("$" + m.Groups[1].Value, Encode(v)))) : "");
                template = Condition.Replace(template, m => IsTrue(m.Groups[1].Value) ? m.Groups[2].Value : m.Groups[3].Value);
            } while (template != previous);
            return Variable.Replace(template, m =>
            {
                if (!values.TryGetValue(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, out var r)) return m.Value;
                return r.Values != null ? string.Join(", ", r.Values.Select(Encode)) : Encode(r.Value);
            });
        }

        private static bool Matches(string pattern, string address) =>
            Regex.IsMatch(address, "^" + Regex.Escape(pattern.ToLowerInvariant()).Replace(@"\*", ".*") + "$");

        /// <summary>
        /// Each recipient takes the first rule matching the sender and it; recipients no rule
        /// takes fail. The rules taken combine to the strictest values.
        /// </summary>
        internal static Policy Evaluate(Config config, string sender, IEnumerable<string> recipients)
        {
            var rules = config.PolicyRules.Where(r => r.Senders.Any(p => Matches(p, sender))).ToList();
            var failed = new List<string>();
            var used = new List<PolicyRule>();
            foreach (var recipient in recipients.Select(r => r.ToLowerInvariant()).Distinct())
            {
                var rule = rules.FirstOrDefault(r => r.Recipients.Any(p => Matches(p, recipient)));
                if (rule == null) failed.Add(recipient); else used.Add(rule);
            }
            if (used.Count == 0) used.AddRange(rules.Take(1));
            if (used.Count == 0) return new Policy { FailedEmailAddresses = failed, AllowedStandardPasswordModes = new List<PasswordMode>(), AllowedQuickPasswordModes = new List<PasswordMode>() };
            ICollection<PasswordMode> Common(Func<Policy, ICollection<PasswordMode>> modes)
            {
                var common = used.Select(modes).Aggregate((a, b) => a.Intersect(b).ToList()).ToList();
                return common.Count > 0 ? common : modes(used[0]);
            }
            return new Policy
            {
                FailedEmailAddresses = failed,
                TransferLimit = used.Min(r => r.TransferLimit),
                StorageDuration = used.Min(r => r.StorageDuration),
                AllowConfidentialMessage = used.All(r => r.AllowConfidentialMessage),
                ForceConfidentialMessage = used.Any(r => r.ForceConfidentialMessage),
                DownloadNotification = used.Any(r => r.DownloadNotification),
                DownloadNotificationChangeable = used.All(r => r.DownloadNotificationChangeable),
                ShowFilenames = used.All(r => r.ShowFilenames),
                ShowFilenamesChangeable = used.All(r => r.ShowFilenamesChangeable),
                QuickMode = used.Any(r => r.QuickMode == QuickMode.Disabled) ? QuickMode.Disabled : used.Max(r => r.QuickMode),
                QuickModeChangeable = used.All(r => r.QuickModeChangeable),
                AllowedStandardPasswordModes = Common(r => r.AllowedStandardPasswordModes),
                AllowedQuickPasswordModes = Common(r => r.AllowedQuickPasswordModes)
            };
        }

        private static bool IsSpecial(char c) => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c);

        /// <summary>Three neighbours rising or falling by one, within letters or within digits ("abc", "321").</summary>
        private static bool HasSequence(string password)
        {
            var p = password.ToLowerInvariant();
            for (var i = 0; i + 2 < p.Length; i++)
                if (char.IsLetterOrDigit(p[i]) && char.IsLetter(p[i]) == char.IsLetter(p[i + 2]) && Math.Abs(p[i + 1] - p[i]) == 1 && p[i + 2] - p[i + 1] == p[i + 1] - p[i])
                    return true;
            return false;
        }

        internal PasswordCheckResult CheckPassword(PasswordPolicy policy, string password)
        {
            var result = new PasswordCheckResult();
            if (policy != null)
            {
                var words = File.Exists(Path.Combine(Root, "words.txt")) ? File.ReadAllLines(Path.Combine(Root, "words.txt")).Where(w => w.Trim().Length > 2) : new string[0];
                result.TooShort = password.Length < policy.MinimumLength;
                result.TooLong = policy.MaximumLength > 0 && password.Length > policy.MaximumLength;
                result.IllegalCharacter = password.Any(c => (policy.Blacklist ?? "").IndexOf(c) >= 0);
                result.IllegalWhitespace = !policy.AllowWhitespaces && password.Any(char.IsWhiteSpace);
                result.IllegalRepetition = policy.CharRepetitionsDeclined && Regex.IsMatch(password, @"(.)\1\1");
                result.IllegalSequence = !policy.AllowAlphabeticalSequence && HasSequence(password);
                result.IllegalWord = policy.DictionaryDeclined && words.Any(w => password.IndexOf(w.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
                result.InsufficientAlphabetical = policy.MustContainChars && !password.Any(char.IsLetter);
                result.InsufficientDigits = policy.MustContainDigits && !password.Any(char.IsDigit);
                result.InsufficientLower = policy.MustBeUpperLowerCase && !password.Any(char.IsLower);
                result.InsufficientUpper = policy.MustBeUpperLowerCase && !password.Any(char.IsUpper);
                result.InsufficientSpecial = policy.MustContainSpecialChars && !password.Any(IsSpecial);
                result.InsufficientCharacteristics = result.InsufficientAlphabetical || result.InsufficientDigits || result.InsufficientLower || result.InsufficientUpper || result.InsufficientSpecial;
            }
            // Entropy of a random password of this length over the character classes used; 100 bits and more count as 1.
            var pool = (password.Any(char.IsLower) ? 26 : 0) + (password.Any(char.IsUpper) ? 26 : 0) + (password.Any(char.IsDigit) ? 10 : 0) + (password.Any(IsSpecial) ? 33 : 0);
            result.Security = pool == 0 ? 0 : Math.Min(1, password.Length * Math.Log(pool, 2) / 100);
            return result;
        }

        private static bool Passes(PasswordCheckResult r) =>
            !(r.TooShort || r.TooLong || r.IllegalCharacter || r.IllegalWhitespace || r.IllegalRepetition || r.IllegalSequence || r.IllegalWord || r.InsufficientCharacteristics);

        internal string GeneratePassword(PasswordPolicy policy, int length)
        {
            length = Math.Max(length, Math.Max(policy?.MinimumLength ?? 0, 8));
            if (policy != null && policy.MaximumLength > 0) length = Math.Min(length, policy.MaximumLength);
            var alphabet = new string("abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789!#%&*+-=?@_".Where(c => (policy?.Blacklist ?? "").IndexOf(c) < 0).ToArray());
            for (var attempt = 0; attempt < 1000; attempt++)
            {
                var password = Random(length, alphabet);
                if (Passes(CheckPassword(policy, password))) return password;
            }
            throw Refuse(55, "No password can meet the password policy.");
        }

        /// <summary>Checks a transfer against sender, policy and password rules and opens its upload.</summary>
        private string BeginTransfer(Config config, string clientId, string email, string key, Transfer transfer, List<long> sizes)
        {
            RequireVerified(key);
            if (transfer.Recipients == null || transfer.Recipients.Count == 0) throw Refuse(50, "The transfer has no recipients.");
            var files = transfer.Files ?? new List<string>();
            if (files.Count != sizes.Count) throw Refuse(50, "File sizes do not match the files.");
            var policy = Evaluate(config, email, transfer.Recipients.Select(r => r.Email));
            if (policy.FailedEmailAddresses.Count > 0) throw Refuse(56, "Recipients not allowed: " + string.Join(", ", policy.FailedEmailAddresses));
            if (transfer.ExpirationDate < DateTime.Now || transfer.ExpirationDate.Date > DateTime.Today.AddDays(policy.StorageDuration))
                throw Refuse(57, "The expiration date is outside the storage duration of " + policy.StorageDuration + " days.");
            if (sizes.Sum() / 1024d / 1024d > policy.TransferLimit) throw Refuse(58, "The transfer exceeds the limit of " + policy.TransferLimit + " MB.");
            if (transfer.PasswordMode == PasswordMode.Manual && !Passes(CheckPassword(config.PasswordPolicy, transfer.Password ?? "")))
                throw Refuse(54, "The password does not meet the password policy.");
            var record = new TransferRecord
            {
                TrackingId = DateTime.Now.ToString("yyyyMMdd-") + Random(8, CodeAlphabet), Sender = email, ClientId = clientId, Status = "uploading",
                Transfer = transfer, FileNames = files.Select(Path.GetFileName).ToList(), FileSizes = sizes
            };
            Directory.CreateDirectory(Path.Combine(Root, "transfers", record.TrackingId, "files"));
            var password = transfer.Password;
            transfer.Password = null;
            record.PasswordHash = string.IsNullOrEmpty(password) ? null : Hash(record.TrackingId + ":" + password);
            SaveTransfer(record);
            return record.TrackingId;
        }

        /// <summary>
        /// Server processing after the last byte: pre-processing removes files of blocked types,
        /// a Generated password is made when none came, recipients get ids and download URLs.
        /// </summary>
        private object CompleteTransfer(Config config, TransferRecord record, HttpListenerRequest request)
        {
            if (record.Status != "uploading") throw Refuse(42, "The transfer is not being uploaded.");
            var dir = Path.Combine(Root, "transfers", record.TrackingId, "files");
            for (var i = 0; i < record.FileNames.Count; i++)
            {
                var file = Path.Combine(dir, record.FileNames[i]);
                if ((File.Exists(file) ? new FileInfo(file).Length : -1) != record.FileSizes[i]) throw Refuse(59, "File '" + record.FileNames[i] + "' is incomplete.");
            }
            var error = new TransferError();
            foreach (var name in record.FileNames.Where(n => config.PreProcessingBlockedExtensions.Contains(Path.GetExtension(n).ToLowerInvariant())))
            {
                File.Delete(Path.Combine(dir, name));
                error.PreProcessingRemovedFiles.Add(name);
                error.PreProcessingOutputs.Add(new PreProcessingOutputInfo(name, "Files of type " + Path.GetExtension(name) + " are not accepted by this server."));
            }
            error.AllFilesRemoved = record.FileNames.Count > 0 && error.PreProcessingRemovedFiles.Count == record.FileNames.Count;
            record.Error = error.PreProcessingRemovedFiles.Count > 0 ? error : null;
            string generated = null;
            if (record.Transfer.PasswordMode == PasswordMode.Generated && record.PasswordHash == null)
            {
                generated = GeneratePassword(config.PasswordPolicy, config.PasswordPolicy?.MinimumLength ?? 0);
                record.PasswordHash = Hash(record.TrackingId + ":" + generated);
            }
            var urls = new Dictionary<string, string>();
            var smtp = new Dictionary<string, string>();
            foreach (var recipient in record.Transfer.Recipients.Select(r => r.Email.ToLowerInvariant()).Distinct())
            {
                var id = Random(12, CodeAlphabet.ToLowerInvariant());
                record.RecipientIds[id] = recipient;
                urls[id] = request.Url.GetLeftPart(UriPartial.Authority) + "/download/" + record.TrackingId + "/" + id;
                smtp[id] = recipient;
                if (record.Transfer.SendEmails)
                    Mail(recipient, "Files from " + record.Transfer.SenderName + ": " + record.Transfer.Subject, record.Transfer.Message + "\r\n\r\nDownload: " + urls[id] + "\r\nAvailable until " + record.Transfer.ExpirationDate.ToShortDateString());
            }
            record.Status = "complete";
            SaveTransfer(record);
            return new { UrlMappings = urls, SmtpMappings = smtp, GeneratedPassword = generated, TransferError = record.Error, record.TrackingId };
        }
    }
}
