/*
 * Wraps calls to the server made through the Cryptshare.API Client and plain HttpWebRequest
 * probes. These cover license, compatibility, availability, server time, language packs, terms of
 * use, mail templates, transfer revocation, and the QUICK recovery and verification calls. Most
 * methods take a Client, often built by GenerateClient from an account's settings, and either log
 * and return a fallback (null, false or an empty string) or log and rethrow. Some methods change
 * process-wide state: WebRequest.DefaultWebProxy, ServicePointManager's certificate callback and
 * DynamicDataModelSystemState.Instance.ServerAvailability, so later requests everywhere see these
 * settings. CheckServerAvailabilityAsync chains the compatibility, license and reachability checks
 * on a BackgroundWorker and reports them to one callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Cryptshare.API;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.models.main.dataobjects;
using NLog;
using System.Threading;
using System.ComponentModel;
using Tomers.WPF.Localization;
using System.Windows;
using System.Windows.Threading;
using System.IO;

namespace com.milato.cs4outlook.controllers.main
{
    internal partial class ControllerServerIOStatic
    {
        private static Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Timer that ends a temporary SSL deactivation; it is replaced on each new deactivation,
        /// and its IsEnabled flag tells whether one is still running.
        /// </summary>
        private static DispatcherTimer _deactivateSslForTime;
        /// <summary>
        /// Serializes only the setup and start of the BackgroundWorker in
        /// CheckServerAvailabilityAsync, not the checks the worker runs afterwards.
        /// </summary>
        private static readonly object _locker = new object();
        private static object _getClientSettingsLock = new object();
        /// <summary>
        /// Serializes GetTermsOfUseFromServer so that concurrent callers request the terms one
        /// after another.
        /// </summary>
        private static object _getTermsOfUseLock = new object();

        /// <summary>
        /// Creates an idle timer up front so that the IsEnabled check in
        /// DeactivateSslEncryptionForMinutes has an instance to read on its first call.
        /// </summary>
        static ControllerServerIOStatic()
        {
            _deactivateSslForTime = new DispatcherTimer();
        }

        ///<summary>
        /// Validate Server license
        /// </summary>
        public static LicenseInfo ValidateServerLicense(Client client)
        {
            // Stays null unless RequestLicenseInfo succeeds, so every failure path except server
            // code 10 yields null.
            LicenseInfo response = null;
            log.Info("Started to validate server license...");
            try
            {
                // A null client throws here and is caught by the general handler below, so the
                // caller gets null rather than an exception.
                if (client == null) throw new ArgumentNullException(nameof(client));
                response = client.RequestLicenseInfo();
            }
            catch (CryptshareServerException e)
            {
                log.Warn(e, "Failed to check server compatibility!");
                // Server code 10 is answered with a LicenseInfo whose flags are all false instead
                // of null. Any other server code falls through to return the still-null response.
                if (e.Code == 10) return new LicenseInfo(null, null, false, null, null, false);
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to check server compatibility!");
                return null;
            }

            return response;
        }

        ///<summary>
        /// Update Transfer Error Object
        /// </summary>
        public static void UpdateTransferErrorObject(Client client, TransferError transferErrorObject, string trackingID)
        {
            // Failures are only logged; the caller gets no signal that the transfer error was not
            // stored on the server.
            log.Info("Started to transfer error object...");

            try
            {
                if (client == null) throw new ArgumentNullException(nameof(client));
                client.UpdateTransferError(trackingID, transferErrorObject);
            }
            catch (CryptshareServerException e)
            {
                log.Warn(e, "Failed to update transfer error object!");
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to update transfer error object!");
            }
        }

        ///<summary>
        /// Check server compability to Outlook client
        /// </summary>
        public static bool? CheckServerCompatibility(string url)
        {
            // Remains empty if the request fails before a body is read; the empty case is answered
            // with null below.
            var output = "";

            log.Info("Started to check server compatibility for: " + url);
            try
            {
                var version = "5.2.0.0";
                var product = "client.outlook";
                string completeUrl = url + $"/Compatibility?version={version}&product={product}";
                log.Trace("Complete request url: " + completeUrl);

                var req = (HttpWebRequest) WebRequest.Create(completeUrl);
                // Redirects are not followed, so the answer must come from the given url itself.
                req.AllowAutoRedirect = false;
                using (var res = req.GetResponse())
                {
                    Stream stream = res.GetResponseStream();
                    var reader = new StreamReader(stream);
                    output = reader.ReadToEnd();
                }

                // An empty body means "unknown" and yields null, which callers can tell apart from
                // an explicit false.
                if (string.IsNullOrEmpty(output))
                {
                    log.Trace("Request result is null or empty!");
                    return null;
                }
            }
            catch (Exception e)
            {
                // Any failure, whether network, parse or otherwise, is reported as null (unknown),
                // not as incompatible.
                log.Warn(e, "Failed to check server compatibility!");
                return null;
            }

            // The body is searched for "true" anywhere, ignoring case. A body of "TRUE" returns
            // true, while "false" or any text without that word returns false.
            if (output.IndexOf("true", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;

            return false;
        }

        public static string GetServerTime(Client client)
        {
            // Remains empty when the client is null or the request fails, so callers see ""
            // instead of an exception.
            string result = "";
            log.Info("Started to get server time...");
            try
            {
                if (client == null) throw new ArgumentNullException(nameof(client));
                ServerData serverData = client.RequestServerData();
                // Only the time zone string from the server data is returned; nothing else from
                // ServerData is kept.
                result = serverData.ServerTimeZone;
                log.Trace("Server time request result: {0}.", result);
            }
            catch (CryptshareServerException se)
            {
                log.Warn(se, "Failed to get server time zone difference!");
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to get server time zone difference!");
            }

            return result;
        }

        /// <summary>
        /// Deactivate SSL encryption for a certain amount of minutes (timespan).
        /// </summary>
        public static void DeactivateSslEncryptionForMinutes(TimeSpan interval)
        {
            log.Info(
                $"Started to deactivate SSL encryption for minutes (timespan: {interval})..."
            );
            // If a deactivation is still running, the call does nothing, so the first interval is
            // not extended or shortened.
            if (!_deactivateSslForTime.IsEnabled)
            {
                // Certificate checks for account servers are relaxed first, then a fresh timer is
                // built to restore them when it ticks.
                ActivateSslEncryption(false);
                _deactivateSslForTime = new DispatcherTimer();
                _deactivateSslForTime.Interval = interval;
                log.Trace("DispatcherTimer start now.");
                // The timer raises its Tick on the Dispatcher of the thread that created it, so
                // that thread's dispatcher must keep running for SSL to be switched back on.
                _deactivateSslForTime.Start();
                // The handler is attached after Start, which still works because the first Tick
                // can only fire after this call returns to the dispatcher.
                _deactivateSslForTime.Tick += (sender, e) =>
                                              {
                                                  log.Trace(
                                                      "DispatcherTimer has reached end. Activate SSL Encryption again.");
                                                  // Stopping the timer keeps it from firing again and
                                                  // clears IsEnabled, so a later call can start a new
                                                  // deactivation.
                                                  _deactivateSslForTime.Stop();

                                                  ActivateSslEncryption(true);
                                              };
            }
        }

        /// <summary>
        /// Activates SSL encryption.
        /// </summary>
        /// <param name="value">when true, SSL is active; when false, the servers of the user's accounts are
        /// taken without a valid certificate, and every other connection keeps its certificate check</param>
        public static void ActivateSslEncryption(bool value)
        {
            // Setting the callback to null removes every handler added by earlier false calls, so
            // default certificate validation applies again to all connections.
            log.Trace("Activated SSL encryption: {0}.", value);
            if (value)
                ServicePointManager.ServerCertificateValidationCallback = null;
            else
                ServicePointManager.ServerCertificateValidationCallback +=
                    (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                        || PersistentDataModelUserSettings.Instance.UserAccounts.Any(account =>
                            Uri.TryCreate(account.ServerUrl, UriKind.Absolute, out var server)
                            && string.Equals(server.Host, (sender as WebRequest)?.RequestUri.Host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sets the global default proxy used by every WebRequest that has no proxy of its own; any
        /// exception is only logged, which leaves the previous default in place.
        /// </summary>
        public static void SetProxyServerReachability(ProxyTypes type, string proxyUrl, int port,
                                                      string username, string password)
        {
            try
            {
                log.Info(
                   $"Start to set proxy server reachability ProxyType: {type} proxyUrl: {proxyUrl} port: {port}"
                );
                // For a defined proxy, both username and password arrive encrypted and are
                // decrypted with a key hashed from AlphaNumericSequence and a fixed salt.
                if (type == ProxyTypes.DefinedProxy)
                {
                    var dec_pw = password;
                    dec_pw = EncryptionHelper.DecryptMessage(dec_pw,
                        EncryptionHelper.GenerateHashWithSalt(
                            DynamicDataModelTransferManagerList.Instance.AlphaNumericSequence,
                            "<PROXY_CREDENTIAL_SALT>"));
                    var dec_user = username;
                    dec_user = EncryptionHelper.DecryptMessage(dec_user,
                        EncryptionHelper.GenerateHashWithSalt(
                            DynamicDataModelTransferManagerList.Instance.AlphaNumericSequence,
                            "<PROXY_CREDENTIAL_SALT>"));

                    // Credentials depend on the encrypted inputs being empty or not. A username
                    // with an empty password gets the user name and an empty password. A username
                    // with a password gets both. An empty username leaves the proxy without
                    // credentials.
                    var proxy = new WebProxy(proxyUrl, port);
                    if (!string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                        proxy.Credentials = new NetworkCredential(dec_user, "");
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                        proxy.Credentials = new NetworkCredential(dec_user, dec_pw);
                    log.Debug("Set DefaultWebProxy to DefinedProxy");
                    WebRequest.DefaultWebProxy = proxy;
                }
                else if (type == ProxyTypes.SystemProxy)
                {
                    // For the system proxy, the current Windows logon credentials are attached.
                    // Only when those come back null is the user asked via AskForProxyCredentials.
                    var proxy = WebRequest.GetSystemWebProxy();
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    if (proxy.Credentials == null)
                        AskForProxyCredentials();

                    log.Debug("Set DefaultWebProxy to SystemProxy");
                    WebRequest.DefaultWebProxy = proxy;
                }
                else
                {
                    // Any other ProxyTypes value clears the default proxy, so requests go out
                    // directly.
                    log.Debug("Set DefaultWebProxy to NoProxy");
                    WebRequest.DefaultWebProxy = null;
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to set proxy server reachability!");
            }
        }

        // On its own, so that the start-up worker can set the proxy where no WPF is loaded (Mono).
        private static void AskForProxyCredentials()
        {
            // Shows a fixed-text message box only; it does not collect or return credentials.
            MessageBox.Show("ASK FOR CREDENTIALS");
        }

        public static void CheckServerAvailabilityAsync(string host, int port, int timeout = 15000,
                                                        Action<bool, bool?, bool, string, LicenseInfo> callback = null,
                                                        AccountSettingsObj accSettingsObject = null)
        {
            // The lock covers only validation and worker setup; the checks themselves run later on
            // a thread-pool thread outside it.
            lock (_locker)
            {
                bool? urlIsValid = null;

                // urlIsValid is always taken from IsValidUri here. An invalid host returns at once
                // without starting the worker and without invoking the callback.
                urlIsValid = urlIsValid ?? StringHelper.IsValidUri(host);
                if (urlIsValid == false)
                {
                    return;
                }

                BackgroundWorker worker = new BackgroundWorker();
                // These locals are captured by both worker lambdas. DoWork sets them and
                // RunWorkerCompleted passes them to the callback.
                bool? isServerCompatible = true;
                LicenseInfo licenseInfo = null;

                worker.DoWork += (sender, e) =>
                                 {
                                     // 1. Check server compatibility 
                                     isServerCompatible = CheckServerCompatibility(host);

                                     // 2. Validate server license
                                     if (accSettingsObject != null && !string.IsNullOrEmpty(accSettingsObject.ServerUrl))
                                         licenseInfo = ValidateServerLicense(GenerateClient(accSettingsObject));

                                     // 3. Check server reachability
                                     log.Trace("Started check server reachability ASYNC...");
                                     // The reachability check gets no account settings, and its
                                     // CustomConnectionResult becomes the worker's Result read in
                                     // the completion handler.
                                     e.Result = CheckServerAvailabilitySync(host, port, timeout, null);
                                 };

                // RunWorkerCompleted is raised on the synchronization context current when
                // RunWorkerAsync was called, so under WPF the callback runs on that UI thread.
                worker.RunWorkerCompleted += (sender, e) =>
                                             {
                                                 // A cancelled run only logs; the callback is not
                                                 // invoked in that case.
                                                 if (e.Cancelled)
                                                     log.Debug("RunWorkerCompleted: Canceled!");
                                                 else if (e.Error != null)
                                                 {
                                                     // exception was thrown and not handled
                                                     log.Error("Error in RunWorker: " + e.Error.Message);

                                                     if (callback != null)
                                                     {
                                                         var customConnectionResult = e.Result as CustomConnectionResult;
                                                         callback(customConnectionResult.Result, isServerCompatible,
                                                                  customConnectionResult.Redirected,
                                                                  e.Error.Message + "\n" + customConnectionResult.Msg,
                                                                  licenseInfo);
                                                     }
                                                 }
                                                 else
                                                 {
                                                     // process the result
                                                     if (callback != null)
                                                     {
                                                         var customConnectionResult = e.Result as CustomConnectionResult;
                                                         // The callback receives reachability, compatibility
                                                         // (true, false or null for unknown), the redirect
                                                         // flag, the status or error message and the license
                                                         // info, which is null when no account with a server
                                                         // url was given.
                                                         callback(
                                                             customConnectionResult.Result,
                                                             isServerCompatible,
                                                             customConnectionResult.Redirected,
                                                             customConnectionResult.Msg,
                                                             licenseInfo
                                                         );
                                                     }
                                                     log.Trace("Finished to check server reachability ASYNC!");
                                                 }
                                             };

                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Returns a result object for every outcome instead of throwing, and records the outcome
        /// in the global ServerAvailability flag.
        /// </summary>
        public static CustomConnectionResult CheckServerAvailabilitySync(string host, int port, int timeout = 15000
                                                                        , AccountSettingsObj accSettingsObj = null)
        {
            log.Info("Started to check server availability Sync...");
            var connResult = new CustomConnectionResult();
            try
            {
                // The probe targets the client service url derived from host by WebServiceUri, not
                // host itself.
                string serverUrl = new WebServiceUri(host).ClientServiceUrl;
                HttpWebRequest req = (HttpWebRequest) WebRequest.Create(serverUrl);
                req.Timeout = timeout;
                // Redirects are followed here, unlike in CheckServerCompatibility, so the final
                // ResponseUri can be compared with the request scheme below.
                req.AllowAutoRedirect = true;
                req.Method = "GET";

                log.Trace("Start GetResponse()");
                using (var resp = (HttpWebResponse) req.GetResponse())
                {
                    // An http request that ended on https is treated as a failure. Redirected is
                    // set before the throw, and the general catch below turns the translated
                    // message into the result, so callers get Result false with Redirected true.
                    if (req.RequestUri.Scheme.ToLower().Equals("http") &&
                           resp.ResponseUri.Scheme.ToLower().Equals("https"))
                    {
                        log.Warn("Server availability URL redirect was detected!");
                        connResult.Redirected = true;
                        throw new Exception(
                            LanguageDictionary.Current.Translate<string>("ExceptionDescriptionRedirect", "Text"));
                    }

                    // On success, Msg holds the HTTP status description, for example "OK".
                    connResult.Result = true;
                    connResult.Msg = resp.StatusDescription;
                    DynamicDataModelSystemState.Instance.ServerAvailability = true;

                    log.Trace(
                        $"Response is valid. CustomConnectionResult: {connResult.Msg} ServerAvailability = true"
                    );

                    resp.Close();
                    return connResult;
                }
            }
            catch (WebException ex)
            {
                // HttpWebRequest throws WebException for network failures and for error status
                // codes, so those end here with Result false.
                log.Warn(ex, "Failed to check server availability Sync!");
                connResult.Result = false;
                // A certificate trust failure gets a translated SSL message; other web errors keep
                // the exception's own text.
                if (ex.Status == WebExceptionStatus.TrustFailure)
                    connResult.Msg = LanguageDictionary.Current.Translate<string>("ExceptionDescriptionSslFailure",
                        "Text");
                else
                    connResult.Msg = ex.Message;
                DynamicDataModelSystemState.Instance.ServerAvailability = false;

                log.Trace(
                    $"Response is not valid (WebException). CustomConnectionResult: {connResult.Msg} ServerAvailability = false"
                );

                return connResult;
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Failed to check server availability Sync!");
                connResult.Result = false;
                connResult.Msg = ex.Message;
                DynamicDataModelSystemState.Instance.ServerAvailability = false;

                log.Trace(
                    $"Response is not valid (Exception). CustomConnectionResult: {connResult.Msg} ServerAvailability = false"
                );

                return connResult;
            }
        }

        public static bool GetLanguagePacksFromServerSync()
        {
            // Each account is handled in its own try, so a failure on one account is logged and
            // the loop moves on to the next.
            foreach (AccountSettingsObj accountSettings in PersistentDataModelUserSettings.Instance.UserAccounts)
                try
                {
                    // The account's list of server cultures is cleared first and rebuilt from the
                    // packs found below; it stays empty when the account has no server url or the
                    // request fails.
                    accountSettings.ServerLanguagePacks.Clear();

                    log.Trace("Start to get language packs from server sync...");
                    if (!string.IsNullOrEmpty(accountSettings.ServerUrl))
                    {
                        CS4OutlookConnection connection =
                            new CS4OutlookConnection(new WebServiceUri(accountSettings.ServerUrl));
                        // The client here is built from EMailAddress, while GenerateClient uses
                        // SenderEmailAddress.
                        Client client = new Client(accountSettings.EMailAddress, connection,
                                                   PersistentDataModelUserSettings.Instance.ClientStoreLocation);
                        // The folder path ends with "/", so appending a culture name gives for
                        // example ".../languages/de-DE.xml".
                        string saveLangIndir = Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(),
                            "languages/");
                        // Rebuilt for each account, so the pruning at the end compares the stored
                        // GUI languages only with the cultures of the current account's server.
                        List<string>
                            availableLanguages = new List<string>();

                        log.Trace("Start to get available language packs from {0} ...",
                                  accountSettings.ServerUrl);
                        ICollection<LanguagePack> languagepacks = null;
                        try
                        {
                            languagepacks = client.RequestLanguagePacks();
                        }
                        catch (ClientException e)
                        {
                            log.Warn(e, "Failed to request language pack!");
                            // Client error codes 330 and 5000 end the whole method with false at
                            // once, leaving any remaining accounts unprocessed.
                            if (e.Code == 330 || e.Code == 5000)
                                return false;
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, "Failed to request language pack!");
                            log.Trace("Did not found language packages on server {0} for version {1}!",
                                      accountSettings.ServerUrl,
                                      "20.0");
                        }

                        // A null list, after a request error that did not return, skips both the
                        // downloads and the pruning for this account.
                        if (languagepacks != null)
                        {
                            foreach (LanguagePack packet in languagepacks)
                            {
                                // LastUpdate is turned into Unix seconds and cut to int, which is
                                // then compared with the stored timestamps below.
                                int serverPackTimeStamp = (int) TimeHelper.ConvertToUnixTime(packet.LastUpdate);
                                log.Trace("Culture {0} || Update {1} || Version {2}", packet.Language,
                                          serverPackTimeStamp,
                                          packet.Version);
                                string cultureName = packet.Language.TextInfo.CultureName;

                                log.Trace("Add culture '{0}' to languagepacks ...", cultureName);
                                accountSettings.ServerLanguagePacks.Add(cultureName);

                                if (!availableLanguages.Contains(cultureName))
                                    availableLanguages.Add(cultureName);

                                // A known culture whose file is missing is recorded with the
                                // server's version and timestamp and downloaded again, whatever
                                // versions are stored.
                                if (PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.ContainsKey(
                                    cultureName))
                                {
                                    // language already exists
                                    if (!File.Exists(saveLangIndir + cultureName + ".xml"))
                                    {
                                        // File does not exist! Add to dictionary and request file
                                        PersistentDataModelUserSettings.Instance.AvailableGuiLanguages[
                                            cultureName] = new LangValuePair(
                                            float.Parse(packet.Version,
                                                        System.Globalization.CultureInfo.InvariantCulture
                                                              .NumberFormat), serverPackTimeStamp);
                                        log.Trace("Start to request language pack file and save {0}...",
                                                  packet.Language);
                                        try
                                        {
                                            byte[] contentFile = client.RequestLanguagePackFile("lang.xml",
                                                                                                packet.Language);
                                            log.Trace("Write to disk: " + saveLangIndir + cultureName + ".xml");
                                            File.WriteAllBytes(saveLangIndir + cultureName + ".xml", contentFile);
                                        }
                                        catch (Exception e)
                                        {
                                            log.Warn(e, "Failed to requesting language pack!");
                                        }

                                        log.Trace("Finished to request language pack file and save.",
                                                  packet.Language);
                                    }
                                    else
                                    {
                                        // With the file present, a download happens only when the
                                        // stored version is not above the server's and the stored
                                        // timestamp is older. For example, stored 1.0 at 1000
                                        // against server 1.0 at 2000 downloads; stored 1.1 against
                                        // server 1.0 does not.
                                        if (PersistentDataModelUserSettings.Instance.AvailableGuiLanguages[
                                               cultureName].Version
                                            <= float.Parse(packet.Version,
                                                           System.Globalization.CultureInfo.InvariantCulture
                                                                 .NumberFormat))
                                        {
                                            if (PersistentDataModelUserSettings.Instance.AvailableGuiLanguages[
                                                       cultureName]
                                                      .TimeStamp <
                                                   serverPackTimeStamp)
                                            {
                                                // The stored entry is replaced before the download
                                                // is attempted, so it carries the server's version
                                                // even when the download below fails.
                                                PersistentDataModelUserSettings.Instance.AvailableGuiLanguages[
                                                    cultureName] = new LangValuePair(
                                                    float.Parse(packet.Version,
                                                                System.Globalization.CultureInfo
                                                                      .InvariantCulture.NumberFormat),
                                                    serverPackTimeStamp);
                                                log.Trace("Start to request language pack file and save {0}...",
                                                          packet.Language);
                                                try
                                                {
                                                    byte[] contentFile = client.RequestLanguagePackFile("lang.xml",
                                                                                                        packet
                                                                                                           .Language);
                                                    log.Trace("Write to disk: " + saveLangIndir + cultureName +
                                                              ".xml");
                                                    File.WriteAllBytes(saveLangIndir + cultureName + ".xml",
                                                                       contentFile);
                                                }
                                                catch (Exception e)
                                                {
                                                    log.Warn(e, "Failed to requesting language pack!");
                                                }

                                                log.Trace("Finished to request language pack file and save.",
                                                          packet.Language);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // a new language was found on the server. add it and request it.
                                    PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.Add(
                                        cultureName, new LangValuePair(
                                            float.Parse(packet.Version,
                                                        System.Globalization.CultureInfo.InvariantCulture
                                                              .NumberFormat),
                                            serverPackTimeStamp));
                                    log.Trace("Started to request language pack file and save {0}...",
                                              packet.Language);
                                    try
                                    {
                                        byte[] contentFile = client.RequestLanguagePackFile("lang.xml",
                                                                                            packet.Language);
                                        log.Trace("Write to disk: " + saveLangIndir + cultureName + ".xml");
                                        File.WriteAllBytes(saveLangIndir + cultureName + ".xml", contentFile);
                                    }
                                    catch (Exception e)
                                    {
                                        log.Warn(e, "Failed to requesting language pack!");
                                    }

                                    log.Trace("Finished to request language pack file and save {0}!",
                                              packet.Language);
                                }
                            }

                            // Keys are gathered first and removed afterwards because a Dictionary
                            // cannot be changed while it is being enumerated.
                            List<string> removeAfterwards = new List<string>();
                            // now check if there is an existing language, which was not found on server. Then delete it. It was removed from server.
                            foreach (KeyValuePair<string, LangValuePair> itemAvailableLanguage in
                                PersistentDataModelUserSettings.Instance.AvailableGuiLanguages)
                                if (!availableLanguages.Contains(itemAvailableLanguage.Key))
                                    removeAfterwards.Add(itemAvailableLanguage.Key);

                            foreach (string key in removeAfterwards)
                            {
                                log.Trace("Remove culture " + key +
                                          " which were not found anymore via compare lists");
                                PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.Remove(key);
                            }
                        }
                    }

                    log.Trace("Finished to get language packs from server sync!");
                }
                catch (Exception e)
                {
                    log.Error(e, "Failed to get language packs from server!");
                }
            // Reached after all accounts unless a 330 or 5000 error returned false earlier;
            // failures logged inside the loop still end in true.
            return true;
        }

        public static string GetTermsOfUseFromServer(Client client, string lang)
        {
            lock (_getTermsOfUseLock)
            {
                // Stays empty when the client is null, the culture name is unknown or the request
                // fails, since all of these are caught below.
                string termsOfUse = "";
                try
                {
                    log.Trace("Start to get terms of use from server ...");
                    if (client == null) throw new ArgumentNullException(nameof(client));
                    TermsOfUse termsOfUseObj = client.RequestTermsOfUse();
                    // GetCultureInfo accepts names such as "de" or "en-US" and throws for unknown
                    // names, which leads to the empty result.
                    var culture = System.Globalization.CultureInfo.GetCultureInfo(lang);
                    // GetClosestMatch picks the terms text nearest to the requested culture from
                    // the texts the server returned per language.
                    termsOfUse = termsOfUseObj.TextByLanguage.GetClosestMatch(culture);
                    log.Trace("Finished to get terms of use from server.");
                }
                catch (Exception e)
                {
                    log.Error(e, "Failed to get terms of use from server!");
                }

                return termsOfUse;
            }
        }

        public static IDictionary<ICollection<string>, string> GetMailTemplateFromServer(Client client,
                                                                                         string title,
                                                                                         EmailFormat type,
                                                                                         string culture,
                                                                                         IDictionary<ICollection<string>,
                                                                                             ICollection
                                                                                                 <TemplateReplacement>>
                                                                                             replacementsRequest)
        {
            IDictionary<ICollection<string>, string> template = null;
            try
            {
                log.Info("Started to get template from {0} server ...", title);
                if (client == null) throw new ArgumentNullException(nameof(client));
                // CreateSpecificCulture maps a neutral name to a specific one, for example "de" to
                // "de-DE", before the template is requested.
                System.Globalization.CultureInfo cult =
                    System.Globalization.CultureInfo.CreateSpecificCulture(culture);
                // The result maps each collection of keys, the same kind of key used in
                // replacementsRequest, to the template text for that group.
                template = client.RequestEmailTemplate(title, replacementsRequest, cult, type);
                log.Debug("Finished to get template from {0} server!", title);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to get mail template from server!");
                // Unlike most methods here, errors are logged and rethrown, so callers must handle
                // them.
                throw;
            }

            return template;
        }

        /// <summary>
        /// Returns true on success and otherwise rethrows, so false is never returned.
        /// </summary>
        public static bool RevokeTransfer(Client client, string trackingId)
        {
            try
            {
                log.Info("Started to revoke transfer with tracking id '" + trackingId + "'...");
                Args.AsRequired(trackingId, "trackingId");
                Args.AsRequired(client, "client");
                // The revoke call is made with both flags false and no extra argument.
                client.RevokeTransfer(trackingId, false, false, null);
                log.Debug("Finished to revoke transfer with tracking id '" + trackingId + "'.");
                return true;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to revoke transfer with tracking ID '" + trackingId + "'.");
                throw;
            }
        }

        public static string GenerateQuickRecoveryCode(Client client)
        {
            // Returned unchanged as "" when a non-server exception is handed to
            // ControllerExceptionsStatic.ProcessException and the method continues.
            string recoveryCode = "";
            log.Info("Started to generate quick recovery code...");
            try
            {
                if (client == null)
                {
                    throw new ArgumentNullException(nameof(client));
                }

                recoveryCode = client.GenerateQuickActivationCode();
            }
            catch (CryptshareServerException se)
            {
                // The log text is looked up by error code; for example, code 12 reads the
                // translation key "ServerException_12".
                var key = "ServerException_" + se.Code;
                log.Error(se, LanguageDictionary.Current.Translate<string>(key, "Text"));
                throw;
            }
            catch (Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e);
            }

            return recoveryCode;
        }

        public static bool ApplyQuickRecoveryCode(Client client, string token)
        {
            // Only set to true after the code is applied; every failure path rethrows, so callers
            // never see false.
            var returnResult = false;
            log.Info("Started to apply quick recovery code...");
            try
            {
                if (client == null) throw new ArgumentNullException(nameof(client));
                if (string.IsNullOrEmpty(token)) throw new ArgumentNullException("QUICK activation code is null or empty.");
                client.ApplyQuickActivationCode(token);
                returnResult = true;
            }
            catch (CryptshareServerException se)
            {
                var key = "ServerException_" + se.Code;
                log.Error(se, LanguageDictionary.Current.Translate<string>(key, "Text"));
                throw;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to apply quick recovery code!");
                throw;
            }

            return returnResult;
        }

        internal static IDictionary<string, QuickConnectionState> CheckQuickConnectionStates(Client client, List<string> userEmailAddresses)
        {
            log.Info("Started to check quick connection state...");
            IDictionary<string, QuickConnectionState> result = null;
            try
            {
                if (client == null)
                    throw new ArgumentNullException(nameof(client));
                // An empty list is rejected before any request is made, just like a null list.
                if (userEmailAddresses == null || !(userEmailAddresses.Count > 0))
                    throw new ArgumentException("The list of email addresses must not be null or empty.");
                // The result maps each given email address to its QUICK connection state.
                result = client.RequestQuickConnectionStates(userEmailAddresses);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check QUICK connection state!");
                throw;
            }

            return result;
        }

        /// <summary>
        /// Has no null check of its own; any failure, a null client included, is logged and
        /// rethrown.
        /// </summary>
        internal static void EnableVerificationForQuick(Client client)
        {
            log.Info("Started to enable verfication for quick...");
            try
            {
                client.EnableVerificationForQuick();
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to enable verification for QUICK!");
                throw;
            }
        }

        /// <summary>
        /// Same pattern as EnableVerificationForQuick: log, call the client, and rethrow any
        /// failure.
        /// </summary>
        internal static void ResetQuickState(Client client)
        {
            log.Info("Started to reset quick state...");
            try
            {
                client.ResetQuickState();
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to reset QUICK state!");
                throw;
            }
        }

        /// <summary>
        /// Returns the client's verification result directly and rethrows any failure after logging
        /// it.
        /// </summary>
        internal static CheckVerificationResult GetVerificationState(Cryptshare.API.Client client)
        {
            log.Info("Started to get Verification State...");
            try
            {
                return client.CheckVerification();
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to get verification state!");
                throw;
            }
        }

        /// <summary>
        /// Takes the IClient interface rather than the Client class, so any implementation can be
        /// passed in.
        /// </summary>
        internal static RecipientQuickState RequestRecipientQuickState(IClient client, string transferId)
        {
            log.Info("Started to request recipient quick state...");
            try
            {
                return client.RequestRecipientQuickState(transferId);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to request recipient QUICK state!");
                throw;
            }
        }

        /// <summary>
        /// Reads the "automaticVerificationTimespan" client setting and converts it with
        /// Convert.ToInt16, so a value outside the Int16 range throws OverflowException, which is
        /// logged and rethrown.
        /// </summary>
        internal static int GetVerificationTimeSpan(Cryptshare.API.Client client)
        {
            log.Info("Started to get verification time span...");
            try
            {
                var clientSettings = ControllerServerIOStatic.GetClientSettingsFromServer(client);
                return System.Convert.ToInt16(clientSettings["automaticVerificationTimespan"].Value);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to request recipient QUICK state!");
                throw;
            }
        }

        /// <summary>
        /// Generate a client using settings of selected account.
        /// </summary>
        /// <param name="accountSettingsObj"></param>
        /// <returns>Cryptshare.API client</returns>
        public static Client GenerateClient(AccountSettingsObj accountSettingsObj)
        {
            // Remains null when validation or construction fails, so callers must check for null.
            // ValidateServerLicense, for example, then yields null through its own null check.
            Client client = null;
            log.Info("Started to generate client...");

            try
            {
                if (accountSettingsObj == null) throw new ArgumentNullException(nameof(accountSettingsObj));
                // The email address and server url are both required, although the client below is
                // built for SenderEmailAddress.
                if (string.IsNullOrEmpty(accountSettingsObj.EMailAddress))
                    throw new ArgumentNullException("The email address may not be null or empty.");
                if (string.IsNullOrEmpty(accountSettingsObj.ServerUrl))
                    throw new ArgumentNullException("The server URL may not be null or empty.");

                // The connection targets the web service url derived from ServerUrl, and the
                // client store location is shared by all accounts through the user settings.
                CS4OutlookConnection connection =
                    new CS4OutlookConnection(new WebServiceUri(accountSettingsObj.ServerUrl));
                client = new Client(accountSettingsObj.SenderEmailAddress, connection,
                                    PersistentDataModelUserSettings.Instance.ClientStoreLocation);
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to generate a client!");
            }

            return client;
        }

        /// <summary>
        /// Generate a client using settings of selected account.
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="serverUrl"></param>
        /// <returns>Cryptshare.API client</returns>
        internal static Client GenerateClient(string emailAddress, string serverUrl)
        {
            log.Info("Started to generate client for emailAdress: " + emailAddress + " serverUrl: " + serverUrl);
            try
            {
                // Only EMailAddress and ServerUrl are set here, and the overload above builds the
                // client from SenderEmailAddress.
                AccountSettingsObj accountSettingsObj = new AccountSettingsObj()
                                                        {
                                                            EMailAddress = emailAddress,
                                                            ServerUrl = serverUrl
                                                        };
                return GenerateClient(accountSettingsObj);
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to generate a client!");
                return null;
            }
        }
    }

    /// <summary>
    /// Outcome of CheckServerAvailabilitySync: Result is true only when the server answered without
    /// an http-to-https redirect, Redirected marks such a redirect, and Msg holds the status
    /// description or the error text.
    /// </summary>
    public class CustomConnectionResult
    {
        public bool Result { get; set; }
        public bool Redirected { get; set; }
        public string Msg { get; set; }
    }
}
