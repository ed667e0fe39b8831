/*
 * Builds a support package and an email to send it. GatherSupportFiles collects log, configuration
 * and Add-in Express document paths. BuildSupportPackageZip packs them into one dated ZIP in a
 * temp folder. PrepareSupportMail creates a mail through Redemption with environment details and
 * attaches the ZIP. When email classification is inactive, CreateSupportDataMail then marks the
 * opened mail as sensitive and runs the forward check of a cached mail inspector controller. A
 * failure anywhere in this sequence is passed to ControllerExceptionsStatic.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.sharedresources;
using Ionic.Zip;
using NLog;
using LanguageDictionary = Tomers.WPF.Localization.LanguageDictionary;

namespace com.milato.cs4outlook.controllers
{
    internal class ControllerSupportData
    {
        private static ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created on first use in CreateSupportDataMail and kept for all later calls.
        /// </summary>
        private static attachmentmanager.ControllerMailInspectorStatic _controllerMailInspector;

        public static void CreateSupportDataMail()
        {
            _logger.Info("Creating support data email...");

            try
            {
                var supportPaths = GatherSupportFiles();
                var zipPath      = BuildSupportPackageZip(supportPaths);

                // When classification is off, PrepareSupportMail displays the mail, and that is
                // the same condition under which ActiveInspector is read below. So the inspector
                // read there is expected to be the newly displayed support mail.
                PrepareSupportMail(zipPath);

                if (_controllerMailInspector == null)
                {
                    _logger.Warn("_controllerMailInspector is null; creating new mail inspector...");

                    _controllerMailInspector = new attachmentmanager.ControllerMailInspectorStatic(models.main.DynamicDataModelSettings.Instance);
                }

                // With classification active, the mail was only saved to Drafts, so no inspector
                // is touched.
                if (!PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive)
                {
                    var inspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                    var olMailItem = inspector.GetOutlookMailItem();

                    if (olMailItem == null)
                    {
                        _logger.Warn("olMailItem is null; returning...");
                        return;
                    }

                    // Support mail should be tagged as sensitive in any case
                    _logger.Debug("Marking support email as 'sensitive'...");
                    olMailItem.MarkAsSensitiveInformation();
                    
                    _controllerMailInspector.CheckAutomaticCryptshareActivationOnForward(olMailItem, true);

                    // Releases the COM references obtained above once they are no longer needed.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(olMailItem);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(inspector);
                }
            }
            catch (Exception ex)
            {
                // A failure in gathering, zipping or preparing the mail stops the remaining steps
                // and is shown through the error window.
                ControllerExceptionsStatic.ProcessException(ex);
            }
        }

        /// <summary>
        /// Creates a new IPM.Note item in the default Drafts folder, fills its subject and HTML
        /// body from localized templates, and attaches the file at attachmentPath. It then either
        /// saves the mail and shows a notice (classification active) or displays it for editing.
        /// </summary>
        private static void PrepareSupportMail(string attachmentPath)
        {
            _logger.Info("Preparing support data email...");

            var rdoSession    = RedemptionHelper.GetRDOSession();
            var drafts        = rdoSession.GetDefaultFolder(Redemption.rdoDefaultFolders.olFolderDrafts);
            var supportMail   = drafts.Items.Add("IPM.Note");

            var currentVersion = LibHelper.GetAssemblyVersion(Assembly.GetExecutingAssembly()).Split(',')[1] + " (build " + LibHelper.GetAssemblyVersion(Assembly.GetExecutingAssembly()).Split(',')[2] + ")";
            var userFirstName  = models.main.PersistentDataModelUserSettings.Instance.ActiveUserAccount.FirstName;
            var userLastName   = models.main.PersistentDataModelUserSettings.Instance.ActiveUserAccount.LastName;

            // A missing first or last name on the active account is filled from the first stored
            // account, and only when at least one account exists.
            if (models.main.PersistentDataModelUserSettings.Instance.UserAccounts.Count > 0)
            {
                _logger.Debug("Using existing user account information to pre-fill personal information to the support email...");

                if (string.IsNullOrEmpty(userFirstName))
                    userFirstName = models.main.PersistentDataModelUserSettings.Instance.UserAccounts.First().FirstName;

                if (string.IsNullOrEmpty(userLastName))
                    userLastName = models.main.PersistentDataModelUserSettings.Instance.UserAccounts.First().LastName;
            }

            // The subject template receives the first name as {0} and the last name as {1}.
            supportMail.Subject = string.Format(LanguageDictionary.Current.Translate<string>("supportMailSubject", "Text"), userFirstName, userLastName);

            var version              = LibHelper.GetAssemblyVersion(Assembly.GetExecutingAssembly());
            var splittedVersion      = version.Split(',');
            // Example: if GetAssemblyVersion returns parts "X", "4" and "12" separated by commas,
            // the result is "4.12". Fewer than three parts make the indexing throw.
            var correctVersion       = splittedVersion[1] + "." + splittedVersion[2];
            var currentEmailAddress  = models.main.PersistentDataModelUserSettings.Instance.ActiveUserAccount.EMailAddress;
            // These defaults remain when detection below fails or the session type is not
            // recognized.
            var terminalServerStatus = "Unknown";
            var exchangeOnlineStatus = "'Exchange Online' OR 'On-Premise'? PLEASE FILL IN AND/OR ASK YOUR EXCHANGE ADMINISTRATOR";
            var terminalServer       = terminalServerStatus;
            var isExchangeOnline     = false;
            var isCachedExchange     = false;

            // Environment detection is best effort. A failure is reported through the error
            // window, but the mail is still built with the default values.
            try
            {
                // Only an Exchange mailbox store exposes IsCached; any other store type leaves
                // isCachedExchange false.
                var outlookDefaultStore = rdoSession.Stores.DefaultStore as Redemption.RDOExchangeMailboxStore;
                if (outlookDefaultStore != null)
                {
                     isCachedExchange = outlookDefaultStore.IsCached;
                }

                foreach (Redemption.RDOAccount account in rdoSession.Accounts)
                {
                    // The first account whose name equals the active address, compared
                    // case-insensitively, decides isExchangeOnline.
                    if (account.Name.Equals(currentEmailAddress, StringComparison.OrdinalIgnoreCase))
                    {
                        isExchangeOnline = account.IsExchange;
                        break;
                    }
                }

                // Example: "RDP-Tcp#5" becomes "RDP" and "Console" becomes "CON". A missing
                // variable gives null, which falls to the default case. A value shorter than three
                // characters makes Substring throw, which the catch below handles.
                var sessionName = Environment.GetEnvironmentVariable("SessionName")?.ToUpper().Substring(0, 3);

                // get a "three letter abbrevation (TLA)" of ICA, RDP, or CONSOLE
                switch (sessionName)
                {
                    case "ICA":
                        terminalServer = "Citrix - TerminalServer";
                        break;
                    case "RDP":
                        terminalServer = "RDP - TerminalServer";
                        break;
                    case "CON":
                        terminalServer = "PC";
                        break;
                    default:
                        break;
                }
                
            }
            catch (Exception ex)
            {
                ControllerExceptionsStatic.ProcessException(ex);
            }
            
            // For Exchange, the body shows "Yes" followed by the red fill-in prompt, so the user
            // states whether the server is Exchange Online or on-premise.
            var exchangeOnlineBodyText = isExchangeOnline ? "Yes - <em style=\"color:red\">>" + exchangeOnlineStatus + "<</em>" : "No";
            var exchangeCachedAvailableBodyText = isCachedExchange ? "Yes" : "No";

            
            supportMail.BodyFormat = (int)Redemption.rdoBodyFormat.olFormatHTML;
            // Template placeholders {0} to {6} receive, in order: machine name, add-in version,
            // Outlook version, OS version, Exchange text, cached-mode text and session kind.
            supportMail.HTMLBody = string.Format(LanguageDictionary.Current.Translate<string>("supportMailBody", "Text"),
                                          Environment.MachineName,
                                          correctVersion,
                                          AddinModule.CurrentInstance.OutlookApp.Version.ToString(),
                                          com.milato.sharedresources.OSVersionInfo.VersionString,
                                          exchangeOnlineBodyText,
                                          exchangeCachedAvailableBodyText,
                                          terminalServer);
            RedemptionHelper.AddEmailAttachments(supportMail, new List<string> { attachmentPath });

            // With classification active, the mail is saved to Drafts and the user is told by a
            // message box. Otherwise it opens in an inspector.
            if (PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive)
            {
                supportMail.Save();

                MessageBox.Show(string.Format(LanguageDictionary.Current.Translate<string>("SupportMailInDraftMsg","Text"), supportMail.Subject),
                                LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                supportMail.Display();
            }
        }

        /// <summary>
        /// Returns the full paths of the files to pack. Each candidate is added only if it exists,
        /// and missing locations are skipped with no more than a log entry.
        /// </summary>
        private static List<string> GatherSupportFiles()
        {
            _logger.Info("Collecting relevant directory information...");

            var paths                = new List<string>();
            var appDataFolder        = ControllerSystemIOStatic.GetAppDataFolder();
            var appLocationFolder    = ControllerSystemIOStatic.GetApplicationLocation();
            var commonAppDataFolder  = ControllerSystemIOStatic.GetCommonApplicationDataFolder();
            var documentsFolder      = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), @"Documents\Add-in Express\");

            if (Directory.Exists(appDataFolder))
            {
                _logger.Debug("AppData path exists; adding Trace and Error logs to support package...");

                // The name match is a case-sensitive substring test on top-level files only, with
                // no subfolders. For example, "ErrorLog.txt" qualifies, but "trace.txt" does not.
                foreach (var file in Directory.GetFiles(appDataFolder))
                    if ( Path.GetFileName(file).Contains("Trace")   || 
                         Path.GetFileName(file).Contains("Error")   ||
                         Path.GetFileName(file).Contains("Log")
                       )
                        paths.Add(file);

            }
                

            // This file name contains none of the three words above, so it is not already in the
            // list from the loop.
            if (File.Exists(Path.Combine(appDataFolder, "CS4OutlookUserConfig.xml")))
            {
                _logger.Debug("User config exists; adding to support package...");
                paths.Add(Path.Combine(appDataFolder, "CS4OutlookUserConfig.xml"));
            }
            

            if (File.Exists(commonAppDataFolder))
            {
                _logger.Debug("Common application data folder exists; adding to support package...");
                paths.Add(commonAppDataFolder);
            }
            

            if (File.Exists(Path.Combine(appLocationFolder, "CS4OutlookUserConfig.xml")))
            {
                _logger.Debug("Found pre-config; adding to support package...");
                paths.Add(Path.Combine(appLocationFolder, "CS4OutlookUserConfig.xml"));
            }
            
            if (File.Exists(Path.Combine(appLocationFolder, "CS4OutlookEmailClassifications.xml")))
            {
                _logger.Debug("Found classification config; adding to support package...");
                paths.Add(Path.Combine(appLocationFolder, "CS4OutlookEmailClassifications.xml"));
            }

            if (Directory.Exists(documentsFolder))
            {
                _logger.Debug("Add-In Express document folder exists; adding to support package...");

                // Every top-level file in the Add-in Express folder is added without filtering.
                foreach(var item in Directory.GetFiles(documentsFolder))
                    paths.Add(item);
            }

            return paths;
        }

        /// <summary>
        /// Packs each given path into a new ZIP and returns the full path of the saved archive.
        /// </summary>
        private static string BuildSupportPackageZip(List<string> pathList)
        {
            _logger.Info("Building support package ZIP...");
            var zipPath     = "";
            // The path ends with a backslash, which the plain string concatenation that builds
            // zipPath below relies on.
            var tempPath    = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Temp\CS4O-Temp\", "SupportZip\\");

            if (!Directory.Exists(tempPath))
            {
                _logger.Debug("Creating directory '" + tempPath + "' to store the support zip in...");
                Directory.CreateDirectory(tempPath);
            }

            using (var zip = new ZipFile())
            {
                _logger.Debug("Preparing to create the support zip package...");
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                // In DotNetZip, -1 turns off parallel deflate, so compression runs on one thread.
                zip.ParallelDeflateThreshold = -1;
                zip.BufferSize = 524288; // 512 KiB
                
                foreach (var path in pathList)
                {
                    // A path that cannot be added aborts the whole package, and the exception
                    // propagates to CreateSupportDataMail.
                    zip.AddFile(path);
                    _logger.Debug("Added '" + path + "' to the support zip.");
                }

                // Day and month are not zero-padded, and there is no time part, so packages built
                // on the same day get the same file name.
                zipPath = tempPath + "support_zip_" + DateTime.Today.Day + "_" + DateTime.Today.Month + "_" + DateTime.Today.Year + ".zip";

                zip.Save(zipPath);
                _logger.Info("Saved the support zip to '" + zipPath + "'.");
            }

            return zipPath;
        }
    }
}
