/*
 * Runs the add-in's server-side jobs against a local server process and checks what they do.
 * ServerProcess starts that server on a free loopback port with its own state folder. Tests use
 * that folder both to change the server's config.json between calls and to read the mails the
 * server writes to its outbox. Part002ServerTests points the user-data environment variables and
 * the client store at a fresh temp folder. It registers one account for that server, and each test
 * then drives the add-in's controllers and services against it. Dispose stops the process and
 * restores the previous environment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using com.milato.cs4outlook;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.Services;
using Cryptshare.API;
using CryptshareForOutlook.CryptshareClient;
using CryptshareForOutlook.Logging;
using com.milato.cs4outlook.languages;
using Newtonsoft.Json.Linq;
using Tomers.WPF.Localization;
using NLog;
using NLog.Config;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace tests
{
    /// <summary>The server stand-in on a free loopback port with a fresh state folder, for one test.</summary>
    public sealed class ServerProcess : IDisposable
    {
        /// <summary>
        /// Started in the constructor and killed in Dispose, so each ServerProcess owns exactly one
        /// server for the lifetime of one test.
        /// </summary>
        private readonly Process process;

        public ServerProcess()
        {
            // The executable is looked up under the suite root found by FindRoot, in the Debug
            // net48 build output.
            var exe = Path.Combine(Root, "stubs", "ServerStandIn", "bin", "Debug", "net48", "ServerStandIn.exe");
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // A new GUID per instance keeps each test's server state apart, and Dispose deletes
            // the folder again.
            State = Path.Combine(Path.GetTempPath(), "t002srv-" + Guid.NewGuid().ToString("N"));
            Url = "http://127.0.0.1:" + port;
            // Under Mono the executable is started through "mono", with its quoted path placed
            // before the port and state-folder arguments.
            var mono = Type.GetType("Mono.Runtime") != null;
            process = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + port + " \"" + State + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Polls the server's /api/ endpoint every 100 ms until it answers. Once i reaches 100
            // the filter no longer catches the WebException, so a server that never comes up fails
            // the constructor after about ten seconds.
            for (var i = 0; ; i++)
                try { new WebClient().DownloadString(Url + "/api/"); break; }
                catch (WebException) when (i < 100) { Thread.Sleep(100); }
        }

        /// <summary>
        /// Computed once per AppDomain by walking up from the test binaries' folder until a
        /// directory holding suite.slnx is found.
        /// </summary>
        public static string Root { get; } = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        private static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "suite.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)));
        public string Url { get; }
        public string State { get; }

        /// <summary>
        /// Read-modify-write of the running server's config.json. The tests change it mid-test and
        /// expect later requests to see the new values without a restart.
        /// </summary>
        public void Config(Action<JObject> change)
        {
            var path = Path.Combine(State, "config.json");
            var config = JObject.Parse(File.ReadAllText(path));
            change(config);
            File.WriteAllText(path, config.ToString());
        }

        /// <summary>The header block of the last mail the server sent to the address.</summary>
        public string MailHeaders(string address) =>
            Directory.GetFiles(Path.Combine(State, "outbox")).OrderBy(f => f).Select(File.ReadAllText)
                .Last(t => t.Contains("To: " + address + "\r\n")).Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None)[0];

        /// <summary>
        /// Both steps swallow exceptions so cleanup goes on even if the process has already exited
        /// or the folder is still locked.
        /// </summary>
        public void Dispose()
        {
            try { process.Kill(); process.WaitForExit(5000); } catch (Exception) { }
            try { Directory.Delete(State, true); } catch (Exception) { }
        }
    }

    /// <summary>The server jobs of part 002 through the add-in's code, against the server stand-in.</summary>
    [Collection("Outlook stand-in process")]
    public class Part002ServerTests : IDisposable
    {
        /// <summary>
        /// A fresh server per test instance, since xUnit creates a new class instance for each
        /// fact.
        /// </summary>
        private readonly ServerProcess server = new ServerProcess();
        private readonly string store = Path.Combine(Path.GetTempPath(), "t002store-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The previous values are saved so Dispose can put them back after the constructor
        /// redirects them into the temp store.
        /// </summary>
        private readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly AccountSettingsObj account;

        public Part002ServerTests()
        {
            // Pointing these variables into the per-test store makes configuration and data
            // lookups that honour them land in that temp folder instead of the user's real one.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(store, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(store, "data"));
            // Registering the en-GB dictionary from the add-in's languages folder lets localized
            // lookups resolve during the tests.
            LanguageContext.Instance.Culture = new System.Globalization.CultureInfo("en-GB");
            LanguageDictionary.RegisterDictionary(LanguageContext.Instance.Culture,
                new XmlLanguageDictionary(Path.Combine(ServerProcess.Root, "002_commilatocs4outlook", "languages", "en-GB.xml")));
            // The one account used by most tests, tied to this test's server URL.
            account = new AccountSettingsObj { EMailAddress = "alice@example.com", ServerUrl = server.Url };
            // Replaces the global user settings, so every controller that reads Instance sees only
            // this account and the temp client store.
            PersistentDataModelUserSettings.Instance = new PersistentDataModelUserSettings
            {
                ClientStoreLocation = store,
                UserAccounts = new ObservableCollection<AccountSettingsObj> { account },
                AvailableOutlookAccounts = new ObservableCollection<AccountListObj> { new AccountListObj(account.EMailAddress) }
            };
        }

        public void Dispose()
        {
            // The server is disposed first, then the environment is restored and the temp store
            // removed, ignoring any failure to delete it.
            server.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
            try { Directory.Delete(store, true); } catch (Exception) { }
        }

        /// <summary>
        /// Completes sender verification end to end. It asks the server for a code, takes it from
        /// the X-Vericode header of the last mail sent to the address and confirms it. The regex's
        /// (.*) also takes the trailing carriage return, which Trim removes.
        /// </summary>
        private Client Verified(Client client, string address)
        {
            client.RequestSenderVerification();
            client.ConfirmSenderVerification(Regex.Match(server.MailHeaders(address), "X-Vericode: (.*)").Groups[1].Value.Trim());
            return client;
        }

        /// <summary>The add-in module loaded into the Outlook stand-in, with the account's mailbox.</summary>
        private Outlook.ApplicationClass Outlook()
        {
            // The add-in module is loaded into the Outlook process. The account is added only if
            // no existing account has its SMTP address, so repeated calls in the shared process do
            // not add it twice.
            var outlook = new Outlook.Application();
            if (!outlook.Session.Accounts.Cast<Outlook.Account>().Any(a => a.SmtpAddress == account.EMailAddress))
                ((Outlook.NameSpaceClass)outlook.Session).AddAccount("Alice", account.EMailAddress);
            Part002StartupTests.Load(outlook);
            return (Outlook.ApplicationClass)outlook;
        }

        /// <summary>
        /// Server values land in the per-account settings. Read-only options keep being forced back
        /// to the server's value while editable ones keep the user's, and the server's log level
        /// drives the NLog rule.
        /// </summary>
        [Fact]
        public void ServerSettingsAreAppliedByTheirRestriction()
        {
            server.Config(c =>
            {
                // The config holds option values as strings, and they reach the settings list
                // unchanged, as the assertions below compare them as strings.
                c["ClientSettings"]["automaticVerificationTimespan"]["Value"] = "40";
                c["ClientSettings"]["showTermsOfUse"]["Value"] = "false";
                c["ClientSettings"]["logLevel"]["Value"] = "4";
            });
            // a second account on the same server, its address as Outlook gives it
            var bob = new AccountSettingsObj { EMailAddress = "Bob@Example.org", ServerUrl = server.Url };
            PersistentDataModelUserSettings.Instance.UserAccounts.Add(bob);
            PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts.Add(new AccountListObj(bob.EMailAddress));
            // Default settings are created for every account before any sync, which gives Bob's
            // entries the default "0" that is checked further down.
            ControllerSettingsStatic.GenerateDefaultSettingsForEachMailAccount();
            ControllerSettingsStatic.ProcessSettings(account);
            var settings = DynamicDataModelSettings.Instance.SettingsList[account.EMailAddress];
            Assert.Equal("40", settings["automaticVerificationTimespan"].Value);
            Assert.Equal("false", settings["showTermsOfUse"].Value);
            Assert.Equal(AddonOptionRestriction.ReadOnly, settings["showTermsOfUse"].Restriction);
            // the server's log level (4, Warn) logs from there up to Fatal
            ControllerSettingsStatic.CheckIfLoggingWasActivatedInSomeAccounts();
            // Only the first logging rule is inspected. With level 4 it must reject Info and
            // accept Fatal.
            var rule = LogManager.Configuration.LoggingRules.First();
            Assert.False(rule.IsLoggingEnabledForLevel(LogLevel.Info));
            Assert.True(rule.IsLoggingEnabledForLevel(LogLevel.Fatal));

            // The user's value of an editable option stays; a read-only option takes the server's again.
            settings["automaticVerificationTimespan"].Value = "90";
            settings["showTermsOfUse"].Value = "true";
            // A second sync over the user's edits: 90 survives on the editable option, while true
            // on the read-only option is set back to false.
            ControllerSettingsStatic.ProcessSettings(account);
            Assert.Equal("90", settings["automaticVerificationTimespan"].Value);
            Assert.Equal("false", settings["showTermsOfUse"].Value);
            // The verification time span read through a newly generated client still comes out as
            // the server's 40, not the 90 the user stored.
            Assert.Equal(40, ControllerServerIOStatic.GetVerificationTimeSpan(ControllerServerIOStatic.GenerateClient(account)));

            // Each account has its own values: the other one keeps its defaults until its own sync, which finds
            // it under its address as given; a later account leaves the synced entries as they are.
            var bobs = DynamicDataModelSettings.Instance.SettingsList[bob.EMailAddress];
            // The key is the mixed-case address exactly as entered, and Alice's sync left Bob's
            // value at its default.
            Assert.Equal("0", bobs["automaticVerificationTimespan"].Value);
            ControllerSettingsStatic.ProcessSettings(bob);
            Assert.Equal("40", bobs["automaticVerificationTimespan"].Value);
            Assert.Equal("90", settings["automaticVerificationTimespan"].Value);
            // Defaults generated for a new address leave the already-synced entries alone, so
            // Alice's option stays marked as not initial.
            ControllerSettingsStatic.GenerateDefaultSettingsForEachMailAccount("carol@example.org");
            Assert.False(settings["automaticVerificationTimespan"].IsInitialValue);
        }

        /// <summary>
        /// With certificate checks switched off, the global callback forgives chain errors only for
        /// a request to the account's server URL and refuses them for any other host.
        /// </summary>
        [Fact]
        public void SwitchedOffCertificateChecksSpareOnlyTheAccountsServers()
        {
            ControllerServerIOStatic.ActivateSslEncryption(false);
            try
            {
                var check = ServicePointManager.ServerCertificateValidationCallback;
                Assert.True(check(WebRequest.Create(server.Url + "/api/"), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
                Assert.False(check(WebRequest.Create("https://other.example.org/"), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            }
            finally { ControllerServerIOStatic.ActivateSslEncryption(true); }
        }

        [Fact]
        public void LogEventsAreForwardedUntilTheServerRefusesThem()
        {
            // A "*" entry turns remote logging on at Info level for any client.
            server.Config(c => c["RemoteLogging"] = new JObject { ["*"] = new JObject { ["IsEnabled"] = true, ["Level"] = "Info" } });
            // An existing logging configuration is kept; an empty one is created only when none is
            // set.
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            var remote = new RemoteLogging(PersistentDataModelUserSettings.Instance, new ClientProvider());
            // Configure is awaited synchronously so the remote target is in place before anything
            // is logged.
            remote.Configure().Wait();
            Assert.True(remote.IsRemoteLoggingEnabled);
            var logger = LogManager.GetLogger("forwarded");
            logger.Trace("below the level");
            logger.Info("forwarded entry");
            var file = Path.Combine(server.State, "logs", remote.ClientId + ".log");
            // Waits up to ten seconds for the forwarded entry to show up in the server's
            // per-client log file, named after ClientId.
            for (var i = 0; i < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains("forwarded entry")); i++) Thread.Sleep(100);
            Assert.Contains("Info forwarded entry", File.ReadAllText(file));
            Assert.DoesNotContain("below the level", File.ReadAllText(file));

            // A refused upload removes the target.
            server.Config(c => c["RemoteLogging"] = new JObject());
            // With the RemoteLogging section emptied, the server refuses this upload, and the test
            // then waits up to ten seconds for the client to drop its remote target.
            logger.Error("refused");
            for (var i = 0; i < 100 && remote.IsRemoteLoggingEnabled; i++) Thread.Sleep(100);
            Assert.False(remote.IsRemoteLoggingEnabled);
        }

        /// <summary>
        /// A wrong code is refused with error code 20 and leaves the sender unverified, while the
        /// code read from the delivered mail's headers verifies it.
        /// </summary>
        [Fact]
        public void TheMailedCodeVerifiesTheSenderAndAWrongOneIsRefused()
        {
            var outlook = Outlook();
            var client = ControllerServerIOStatic.GenerateClient(account);
            Assert.False(ControllerServerIOStatic.GetVerificationState(client).Verified);
            client.RequestSenderVerification();
            Assert.Equal(20, Assert.Throws<CryptshareServerException>(() => client.ConfirmSenderVerification("000000x")).Code);
            Assert.False(ControllerServerIOStatic.GetVerificationState(client).Verified);

            // The server's mail arrives with its transport headers; the add-in reads the code from them.
            var headers = server.MailHeaders(account.EMailAddress).Split(new[] { "\r\n" }, StringSplitOptions.None)
                .Select(l => l.Split(new[] { ": " }, 2, StringSplitOptions.None)).ToDictionary(h => h[0], h => h[1]);
            // The header block is split into lines, and each line into a name and value at the
            // first ": ". ToDictionary needs every header name to be unique. The mail is then
            // delivered to the mailbox with these transport headers.
            var mail = outlook.Deliver("noreply@localhost", null, account.EMailAddress, "Verification", "", headers);
            // an arriving item that is no mail (EmailDataHelper.GetMailItemById gives none) has no code: the search goes on
            Assert.Null(RedemptionHelper.SearchForHeaderTag("X-Vericode", null, null));
            client.ConfirmSenderVerification(RedemptionHelper.SearchForHeaderTag("X-Vericode", null, mail));
            // A freshly generated client is used, so the verified state comes from the server
            // rather than from anything cached on the first client.
            Assert.True(ControllerServerIOStatic.GetVerificationState(ControllerServerIOStatic.GenerateClient(account)).Verified);
        }

        [Fact]
        public void QuickActivationCodeOfOneClientActivatesAnother()
        {
            var first = Verified(ControllerServerIOStatic.GenerateClient(account), account.EMailAddress);
            // Quick must be enabled on the verified first client before it can issue a recovery
            // code.
            ControllerServerIOStatic.EnableVerificationForQuick(first);
            var code = ControllerServerIOStatic.GenerateQuickRecoveryCode(first);

            // With another client store location, the next generated client counts as a separate
            // client that must be activated.
            PersistentDataModelUserSettings.Instance.ClientStoreLocation = Path.Combine(store, "other");
            var second = Verified(ControllerServerIOStatic.GenerateClient(account), account.EMailAddress);
            Assert.True(second.CheckVerification().ActivationRequired);
            // A wrong code throws with error code 30. The right code from the first client
            // activates the second, and Quick is then enabled on it.
            Assert.Equal(30, Assert.Throws<CryptshareServerException>(() => ControllerServerIOStatic.ApplyQuickRecoveryCode(second, "WRONG")).Code);
            Assert.True(ControllerServerIOStatic.ApplyQuickRecoveryCode(second, code));
            Assert.True(second.CheckVerification().QuickEnabled);
        }

        [Fact]
        public void ServerGatesRefuseTheLicenceAndFollowTheVersions()
        {
            // The server reports no valid product licence, and a null client gives null rather
            // than a result.
            Assert.False(ControllerServerIOStatic.ValidateServerLicense(ControllerServerIOStatic.GenerateClient(account)).ProductLicenseValid);
            Assert.Null(ControllerServerIOStatic.ValidateServerLicense(null));

            Assert.True(ControllerServerIOStatic.CheckServerCompatibility(server.Url));
            server.Config(c => c["MinimumClientVersion"] = "9.0.0.0");
            Assert.False(ControllerServerIOStatic.CheckServerCompatibility(server.Url));
            Assert.Null(ControllerServerIOStatic.CheckServerCompatibility("http://127.0.0.1:1"));

            var compatibility = new CompatibilityService();
            Assert.True(compatibility.IsCompatibleWithFeature(ControllerServerIOStatic.GenerateClient(account), Feature.TransferRevocation));
            // With the server version set to 4.4, Quick is still reported as supported. A fresh
            // CompatibilityService, queried through a fresh client, reports transfer revocation as
            // not supported.
            server.Config(c => c["ServerVersion"] = "4.4");
            Assert.True(compatibility.IsCompatibleWithFeature(ControllerServerIOStatic.GenerateClient(account), Feature.Quick));
            Assert.False(new CompatibilityService().IsCompatibleWithFeature(ControllerServerIOStatic.GenerateClient(account), Feature.TransferRevocation));
        }

        [Fact]
        public void PolicyDeclinedRecipientsReachTheTransferSequencesPolicyObject()
        {
            server.Config(c => c["PolicyRules"][0]["Recipients"] = new JArray("*@example.org"));
            var client = ControllerServerIOStatic.GenerateClient(account);
            // CheckPolicyRequirements copies the server's policy into the add-in's wrapper by property name.
            var policy = new WrapperPolicyObj();
            // The properties are copied by name the same way as in CheckPolicyRequirements.
            // Transfer limit, Quick mode and the password modes must come across along with the
            // failed addresses.
            ObjectHelper.CopyProperties(client.RequestPolicy(new[] { "bob@example.org", "eve@example.net" }), policy);
            Assert.Equal(new[] { "eve@example.net" }, policy.FailedEmailAddresses);
            Assert.Equal(2048, policy.TransferLimit);
            Assert.Equal(QuickMode.Enabled, policy.QuickMode);
            Assert.Contains(PasswordMode.Generated, policy.AllowedStandardPasswordModes);
        }

        [Fact]
        public void RevocationIsOnlyForTheOwnTransferAndItsNoticeComesFromTheServerTemplate()
        {
            var client = Verified(ControllerServerIOStatic.GenerateClient(account), account.EMailAddress);
            // CreateDirectory returns the folder whether or not it already exists, and the file to
            // upload is written inside it.
            var file = Path.Combine(Directory.CreateDirectory(store).FullName, "report.pdf");
            File.WriteAllText(file, "content");
            string trackingId = null, url = null;
            var done = new ManualResetEvent(false);
            // as the transfer sequence uploads: expiry moved into server time, no mails from the server
            client.BeginTransfer(new Transfer
            {
                Recipients = new List<Recipient> { new Recipient("bob@example.org", false) }, Files = new List<string> { file }, Subject = "Report",
                PasswordMode = PasswordMode.NoPassword, SendEmails = false,
                ExpirationDate = TimeHelper.CalculateTimeDifferenceOfServerAndClient(DateTime.Now.AddDays(3), ControllerServerIOStatic.GetServerTime(client), DateTime.Now)
            }, null, (urls, smtp, pw, error, id) => { trackingId = id; url = urls.Values.Single(); done.Set(); }, e => done.Set(), null, 3000, null);
            // Both the completion and the error callback set the event, so a failed upload ends
            // the wait early but leaves url null. On success the completion callback records the
            // tracking id and the transfer's single download URL.
            Assert.True(done.WaitOne(30000));
            Assert.Contains("report.pdf", new WebClient().DownloadString(url));

            // A second verified sender on the same server, created through the overload that takes
            // an address and a URL.
            var mallory = Verified(ControllerServerIOStatic.GenerateClient("mallory@example.com", server.Url), "mallory@example.com");
            // Another sender's revocation is refused with error code 41. The owner's succeeds,
            // after which the download URL answers 410 Gone.
            Assert.Equal(41, Assert.Throws<CryptshareServerException>(() => ControllerServerIOStatic.RevokeTransfer(mallory, trackingId)).Code);
            Assert.True(ControllerServerIOStatic.RevokeTransfer(client, trackingId));
            var gone = Assert.Throws<WebException>(() => new WebClient().DownloadString(url));
            Assert.Equal(HttpStatusCode.Gone, ((HttpWebResponse)gone.Response).StatusCode);

            // The notice is requested from the server's template for en-GB HTML. It must contain
            // the tracking id, the file as a list item and the given HTML message unchanged.
            var notice = new TemplateService(new CryptshareService(PersistentDataModelUserSettings.Instance)).RequestTransferRevocationTemplate(
                new TransferRevocationReplacement(server.Url, "Report", trackingId, "<p>Sorry</p>", new List<string> { "bob@example.org" }, null, new List<string> { "report.pdf" }),
                new System.Globalization.CultureInfo("en-GB"), EmailFormat.HTML);
            Assert.Contains(trackingId, notice);
            Assert.Contains("<li>report.pdf</li>", notice);
            Assert.Contains("<p>Sorry</p>", notice);
        }

        [Fact]
        public void RequestResponseDraftLinksTheServerUploadPage()
        {
            var outlook = Outlook();
            var received = outlook.Deliver("bob@example.org", "Bob Builder", account.EMailAddress, "Hello", "<p>hi</p>");
            var context = new ItemContextService(PersistentDataModelUserSettings.Instance);
            var service = new CreateNotificationMailService();

            // Without a selected mail no draft is opened, so the inspector count stays the same.
            var before = outlook.Inspectors.Count;
            service.ShowRequestResponseMail(context);
            Assert.Equal(before, outlook.Inspectors.Count);

            // The received mail is set as the single selection that the response draft is built
            // from.
            context.SetLastSelectedMailItem(received);
            context.SetIsSingleSelection(true);
            service.ShowRequestResponseMail(context);
            var draft = (Outlook.MailItem)outlook.ActiveInspector().CurrentItem;
            Assert.Equal("bob@example.org", draft.Recipients.Cast<Outlook.Recipient>().Single().Name);
            Assert.Contains("Hello Bob Builder", draft.HTMLBody);
            // The upload link carries the account as "to" and the sender as "from", each
            // URL-encoded so that @ becomes %40.
            Assert.Contains(server.Url + "/upload?to=alice%40example.com&from=bob%40example.org", draft.HTMLBody);
        }
    }
}
