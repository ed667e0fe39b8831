/*
 * Static helpers that read and change Outlook mail items through the Outlook object model and
 * Redemption. They tag items with custom user properties, append an HTML or plain-text block of
 * file links to the body, turn linked images into attachments referenced by content ID, and cut
 * body and head HTML out of a message. Methods that take an EntryID resolve it through
 * GetMailItemById, which returns null in cached offline or disconnected mode, and release the
 * returned item in their finally blocks. The recipient methods expand distribution lists into
 * (type, address) tuples that RemoveListOfRecipient can write back after clearing the item's
 * recipients. Shared state is limited to the compiled regexes and the two HTML templates, which
 * AddFileLinkToEmail loads on first use and keeps for the process lifetime. Many methods log
 * failures and return normally or return null, while GetCS4OPROPS and the recipient methods let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Windows;
using Tomers.WPF.Localization;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Outlook = Microsoft.Office.Interop.Outlook;
using Marshal = System.Runtime.InteropServices.Marshal;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.controllers.main;
using Redemption;
using com.milato.cs4outlook.Utils;
using System.Net.Mail;
using NLog;
using System.Runtime.ExceptionServices;

namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// This class is a helper class and used to work with emails / email files and email objects.
    /// </summary>
    internal class EmailDataHelper
    {
        /// <summary>
        /// Logger instance of this class. (NLog)
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A static RegEx to identify the body content of an HTML email.
        /// </summary>
        private static Regex bodyContentRegex = new Regex(@"<body[^>]*>(.*?)</body", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// A static RegEx to identify the header content of an HTML email.
        /// </summary>
        private static Regex headContentRegex = new Regex(@"<head[^>]*>(.*?)</head", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A static RegEx to filter the head content.
        /// </summary>
        private static Regex headFilterRegex = new Regex(@"^(.*?)<meta[^>]*content-type[^>]*>(.*?)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A static RegEx to filter anchor elements.
        /// </summary>
        private static Regex autoSigAnchorRegex = new Regex(@"<a[^>]*?name=[""']_MailAutoSig[""'][^>]*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A static RegEx to filter span elements.
        /// </summary>
        private static Regex autoSigSpanRegex = new Regex(@"<span[^>]*style=[""']mso-bookmark:_MailAutoSig[""'][^>]*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_FOLDER_PATH_REPLACEMENT = "{{FOLDER_PATH}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_FILE_LIST_REPLACEMENT = "{{LIST_ELEMENTS}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_FILE_PATH_REPLACEMENT = "{{FILE_PATH}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_FILE_NAME_REPLACEMENT = "{{FILE_NAME}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_TEXT_INTRO_REPLACEMENT = "{{TEXT_INTRO}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_TEXT_LINK_REPLACEMENT = "{{TEXT_LINK}}";

        /// <summary>
        /// Replacement element of a HTML template file.
        /// </summary>
        public const string HTML_TEXT_FILE_REPLACEMENT = "{{TEXT_FILE}}";

        /// <summary>
        /// Used to store the HTML folder path element as a static value.
        /// </summary>
        private static string _htmlFolderPathElement = "";

        /// <summary>
        /// Used to store the HTML folder bullet point element as a static value.
        /// </summary>
        private static string _htmlFolderBulletPointElement = "";

        /// <summary>
        /// Saves the EntryID as a TXT-file and creates a hidden marker file named after the hashed EntryID.
        /// </summary>
        /// <param name="tempPath"></param>
        /// <param name="entryId"></param>
        public static void SaveMappingIdIntoTmpFolder(string tempPath, string entryId)
        {
            // Leaves two files in tempPath: a hidden, empty marker named '#CS4O#' plus the hashed
            // EntryID, and entryId.txt holding the plain EntryID as one UTF-8 line.
            // AddFileLinkToEmail calls this only for folders under the CS4O temp directory, and
            // any failure is logged and swallowed.
            log.Info("Saving mapping ID into temp folder...");

            try
            {
                // The hash of the EntryID forms the marker name; EmbeddLinkedAttachments hashes
                // the EntryID with the same helper to name its per-mail temp subfolder.
                string hashedEntryId = EncryptionHelper.GetHashCode(entryId);

                // tempPath is expected without a trailing backslash; for example, tempPath
                // 'C:\T\X' gives 'C:\T\X\#CS4O#' followed by the hash.
                string hashedEntryIdMapFilePath = tempPath + "\\#CS4O#" + hashedEntryId;
                log.Trace("hashedEntryIdMapFilePath: " + hashedEntryIdMapFilePath);

                string entryIdMapFilePath = tempPath + "\\entryId.txt";
                log.Trace("entryIdMapFilePath: " + entryIdMapFilePath);

                string[] content = { entryId };

                // GetDirectoryName of the marker path is tempPath itself, so this makes sure the
                // target folder exists before either file is written.
                if (!Directory.Exists(Path.GetDirectoryName(hashedEntryIdMapFilePath)))
                {
                    log.Debug("Directory '" + hashedEntryIdMapFilePath + "' does not exist and will be created.");
                    Directory.CreateDirectory(Path.GetDirectoryName(hashedEntryIdMapFilePath));
                }

                // The existing marker acts as the done flag: a second call with the same folder
                // and EntryID touches nothing. A call with a different EntryID creates a second
                // marker and overwrites entryId.txt.
                if (!File.Exists(hashedEntryIdMapFilePath))
                {
                    log.Debug("File '" + hashedEntryIdMapFilePath + "' does not exist and will be created.");
                    // Create returns an open stream; disposing it at once leaves an empty file
                    // whose name alone carries the information.
                    File.Create(hashedEntryIdMapFilePath).Dispose();
                    File.WriteAllLines(entryIdMapFilePath.Replace("\r\n", string.Empty), content, Encoding.UTF8);
                    // Only the marker is hidden; entryId.txt keeps its default attributes.
                    File.SetAttributes(hashedEntryIdMapFilePath, FileAttributes.Hidden);
                }
            }

            catch(Exception e)
            {
                log.Error(e, "Failed to save mapping id into tmp folder!");
            }
        }

        /// <summary>
        /// Adds a user property to (Outlook) email object.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddCS4OPROPS(Outlook.MailItem olMailItem, string key, object value)
        {
            // Creates the user property, assigns the value and saves the item, so the change is
            // persisted at once. Failures, including rejected arguments, are logged and not
            // rethrown. The caller keeps ownership of olMailItem, which is not released here.
            log.Info("Adding CS4O property to Outlook mail item...");
            log.Debug(string.Format("Key: {0} - Value: {1}", key, value));

            Outlook.UserProperties mailUserProps = null;
            Outlook.UserProperty mailUserProp = null;

            // Text is the default type and only a bool switches it to Yes/No, so any non-bool
            // value is assigned to a text-typed property.
            Outlook.OlUserPropertyType propertyType = Outlook.OlUserPropertyType.olText;

            try
            {
                // Validate
                Args.AsRequired(olMailItem, nameof(olMailItem));
                Args.AsRequired(key, nameof(key));
                Args.AsRequired(value, nameof(value));

                // Get mailUserProps
                mailUserProps = olMailItem.UserProperties;
                // This throw lands in the catch below, so a missing collection is only logged.
                if (mailUserProps == null) throw new MailboxException("Outlook mail user properties could not be derived.");

                // Check property type
                if (value is bool)
                    propertyType = Outlook.OlUserPropertyType.olYesNo;

                // Add property
                mailUserProp = mailUserProps.Add(key, propertyType, false, 1);

                // Set property value
                mailUserProp.Value = value;

                // And save
                olMailItem.Save();
            }
            catch (Exception ex)
            {
                // The null-coalescing keeps the log call itself from failing when validation
                // rejected a null argument.
                log.Error(ex, "Failed to add a UserProperty to a MailItem.\nEntry ID: {0}\nkey: {1}\nvalue: {2}", olMailItem?.EntryID ?? "Unknown Entry ID", key ?? "Unknown key", value ?? "Unknown value");
            }
            finally
            {
                // The property is released before its collection, the reverse of the order they
                // were obtained; both stay null when the try fails early, which these checks
                // cover.
                if (mailUserProp != null) Marshal.ReleaseComObject(mailUserProp);
                if (mailUserProps != null) Marshal.ReleaseComObject(mailUserProps);
            }
        }
        /// <summary>
        /// Adds a user property to (RedemptionDotNet) email object.
        /// </summary>
        /// <param name="rdoMail"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddCS4OPROPS(RDOMail rdoMail, string key, object value)
        {
            // Redemption counterpart of the method above with the same flow: text type unless the
            // value is a bool, add with the same arguments, assign, save, and log on failure.
            log.Info("Adding CS4O property to Redemption mail item...");
            log.Debug(string.Format("Key: {0} - Value: {1}", key, value));

            RDOUserProperties mailUserProps = null;
            RDOUserProperty mailUserProp = null;

            rdoUserPropertyType propertyType = rdoUserPropertyType.olText;

            try
            {
                // Validate
                Args.AsRequired(rdoMail, nameof(rdoMail));
                Args.AsRequired(key, nameof(key));
                Args.AsRequired(value, nameof(value));

                // Get mailUserProps
                mailUserProps = rdoMail.UserProperties;
                if (mailUserProps == null) throw new MailboxException("Outlook mail user properties could not be derived.");

                // Check property type
                if (value is bool)
                    propertyType = rdoUserPropertyType.olYesNo;

                // Add property
                mailUserProp = mailUserProps.Add(key, propertyType, false, 1);

                // Set property value
                mailUserProp.Value = value;

                // And save
                rdoMail.Save();
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to add a UserProperty to a MailItem.\nEntry ID: {0}\nkey: {1}\nvalue: {2}", rdoMail?.EntryID ?? "Unknown Entry ID", key ?? "Unknown key", value ?? "Unknown value");
            }
            finally
            {
                // Redemption objects are COM objects as well, so they are released the same way.
                if (mailUserProp != null) Marshal.ReleaseComObject(mailUserProp);
                if (mailUserProps != null) Marshal.ReleaseComObject(mailUserProps);
            }
        }

        /// <summary>
        /// Accesses user property of (Outlook) email object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="olMailItem"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetCS4OPROPS<T>(Outlook.MailItem olMailItem, string key) where T : class
        {
            // Unlike the add methods, this one has no catch. A null item, a missing collection or
            // a failed conversion throws to the caller, while the finally still releases the COM
            // objects.
            log.Info("Accessing CS4O property of Outlook mail item...");
            log.Debug("Key: " + key);

            Outlook.UserProperties mailUserProps = null;
            Outlook.UserProperty mailUserProp = null;

            object value = null;

            try
            {
                if (olMailItem == null) throw new ArgumentNullException(nameof(olMailItem));

                // Get UserProperties
                mailUserProps = olMailItem.UserProperties;
                if (mailUserProps == null) throw new MailboxException("Outlook mail user properties could not be derived.");

                // Find Property
                mailUserProp = mailUserProps.Find(key);
                // A missing key is not an error: the method returns default(T), which is null
                // because T is constrained to class.
                if (mailUserProp == null)
                {
                    log.Debug("Could not find user property. (" + key + ")");
                    return default(T);
                }

                // Get Value and object type
                value = mailUserProp.Value;
                // The raw COM value then goes through Convert.ChangeType, so T must be a type the
                // value can convert to. With T = string, a Yes/No value true comes back as "True".
                log.Trace(string.Format("Result: {0}", value));

                // Convert to requested type
                return (T)Convert.ChangeType(value, typeof(T));
            }
            finally
            {
                if (mailUserProp != null) Marshal.ReleaseComObject(mailUserProp);
                if (mailUserProps != null) Marshal.ReleaseComObject(mailUserProps);
            }
        }

        /// <summary>
        /// Removes a user property to (Outlook) email object.
        /// </summary>
        /// <param name="mailID"></param>
        /// <returns></returns>
        public static void RemoveCS4OPROPS(string mailID)
        {
            // Deletes only the 'CS4OPROPS' user property and saves. An absent collection or
            // property ends the method early without saving.
            log.Info("Removing CS4O property...");

            Outlook.MailItem outookMailItem = null;
            Outlook.UserProperties mailUserProps = null;
            Outlook.UserProperty mailUserProp = null;

            try
            {
                log.Trace("Trying to get mail item by id " + mailID + "...");
                // GetMailItemById returns null when the item is missing or Exchange is offline.
                // The next line then throws, and the catch below logs it instead of the warning
                // branches.
                outookMailItem = GetMailItemById(mailID);

                mailUserProps = outookMailItem.UserProperties;
                if (mailUserProps == null)
                {
                    log.Warn("Can't access mail UserProperties. Operation will be aborted.");
                    return;
                }

                mailUserProp = mailUserProps.Find("CS4OPROPS");
                if (mailUserProp == null)
                {
                    log.Debug("Can't access mail mailUserProp. Operation will be aborted.");
                    return;
                }

                // Delete alone does not persist; the Save right after writes the removal to the
                // store.
                mailUserProp.Delete();
                outookMailItem.Save();
            }

            catch (Exception e)
            {
                log.Error(e, "Failed to remove cs4o props!");
            }

            finally
            {
                // The item came from GetMailItemById, so this method owns it and releases it
                // together with the property objects.
                if (mailUserProp != null) Marshal.ReleaseComObject(mailUserProp);
                if (mailUserProps != null) Marshal.ReleaseComObject(mailUserProps);
                if (outookMailItem != null) Marshal.ReleaseComObject(outookMailItem);
            }
        }

        /// <summary>
        /// Adds a cancel id to (Outlook) email object.
        /// This id is used to identify the link in later steps.
        /// </summary>
        /// <param name="cancelId"></param>
        /// <param name="mailId"></param>
        public static void AddCancelId(string cancelId, string mailId)
        {
            // Stores cancelId in a text user property 'CS4OCANCELID' on the item found by mailId
            // and saves it; GetCancelId reads it back and deletes it.
            log.Info("Adding cancel id to identify the uploaded item...");
            log.Debug("CancelId: " + cancelId + " - MailId: " + mailId);

            Outlook.MailItem outookMailItem = null;
            Outlook.UserProperties mailUserProps = null;
            Outlook.UserProperty cancelIdProp = null;

            try
            {
                // There is no null check, so a missing item or collection throws inside the try
                // and is only logged.
                outookMailItem = GetMailItemById(mailId);
                mailUserProps = outookMailItem.UserProperties;
                cancelIdProp = mailUserProps.Add("CS4OCANCELID", Outlook.OlUserPropertyType.olText, false, 1);
                cancelIdProp.Value = cancelId;
                outookMailItem.Save();
            }

            catch(Exception e)
            {
                log.Error(e, "Failed to add cs4o cancel id!");
            }

            finally
            {
                if (cancelIdProp != null) Marshal.ReleaseComObject(cancelIdProp);
                if (mailUserProps != null) Marshal.ReleaseComObject(mailUserProps);
                if (outookMailItem != null) Marshal.ReleaseComObject(outookMailItem);
            }
        }

        /// <summary>
        /// Gets the cancel id from (Outlook) email object.
        /// This id is used to identify the link in later steps.
        /// </summary>
        /// <param name="mailId"></param>
        /// <returns></returns>
        public static string GetCancelId(string mailId)
        {
            // A cancel id that is found is deleted from the item right after it is read. Null
            // means either no such property or a failure.
            log.Info("Trying to access cancel id to identify the uploaded item...");
            log.Debug("MailId: " + mailId);

            string result = null;
            Outlook.MailItem outookMailItem = null;
            Outlook.UserProperty cancelIdProp = null;

            try
            {
                outookMailItem = GetMailItemById(mailId);

                cancelIdProp = outookMailItem.UserProperties.Find("CS4OCANCELID");
                if (cancelIdProp == null)
                {
                    log.Debug("mailUserProp could not be found. Operation will be aborted an returning null.");
                    return result;
                }

                // The value is converted with ToString, so whatever type sits in the property
                // comes back as text.
                result = cancelIdProp.Value.ToString();

                log.Debug("The cancel id was found (" + result + ") and will be deleted from the mail object.");
                cancelIdProp.Delete();
            }

            catch(Exception e)
            {
                log.Error(e, "Failed to get cs4o cancel id!");
                return null;
            }

            finally
            {
                if (cancelIdProp != null) Marshal.ReleaseComObject(cancelIdProp);
                if (outookMailItem != null) Marshal.ReleaseComObject(outookMailItem);
            }

            return result;
        }

        /// <summary>
        /// Adds the file link info into the (Outlook) email object.
        /// </summary>
        /// <param name="mailItemId"></param>
        /// <param name="filePaths"></param>
        /// <param name="replacementType"></param>
        public static void AddFileLinkToEmail(string mailItemId, List<string> filePaths, FileLinkInfoTextReplacementType replacementType)
        {
            // Builds one HTML block from the folder template, with one bullet per path, fills its
            // placeholders and inserts it into the body according to the item's format. The insert
            // is skipped when an identical block is already present, so repeated calls with the
            // same input do not duplicate it.
            log.Info("Adding file links to email...");

            Outlook.MailItem outookMailItem = null;
            string sourcePath = "";
            string fileList = "";
            string fileLinkInfoElement = "";
            string oldBody = "";

            try
            {
                // Only the first path decides the folder, so all paths are expected to share one
                // directory; 'C:\Docs\a.pdf' gives sourcePath 'C:\Docs'. An empty list throws here
                // and the catch logs it.
                sourcePath = Path.GetDirectoryName(filePaths[0]);

                string cryptshareURIScheme = "cryptshare:";
                string pathScheme = "path:";
                log.Debug("File path: " + sourcePath);
                // Continuing the example, the folder URI becomes 'cryptshare:path:C:\Docs'; each
                // file gets the same prefix in the loop below.
                string folderPathCryptshare = cryptshareURIScheme + pathScheme + sourcePath;
                log.Debug("Folder path as Cryptshare URI: " + folderPathCryptshare);

                // The combined path ends in a backslash while sourcePath does not, so only
                // subfolders match. '...\CS4O-Temp\abc' gets the mapping files; '...\CS4O-Temp'
                // itself does not.
                if (sourcePath.Contains(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp\\CS4O-Temp\\")))
                    SaveMappingIdIntoTmpFolder(sourcePath, mailItemId);

                // A null item here (not found or offline) makes the next line throw, which ends
                // the method in the catch without changing anything.
                outookMailItem = GetMailItemById(mailItemId);
                // The body is read once, and the HTML branch builds its new body from this copy.
                oldBody = outookMailItem.HTMLBody;

                // Both templates are cached in static fields after the first load and reused by
                // every later call. They are loaded together, based only on the folder element
                // being empty.
                if (string.IsNullOrEmpty(_htmlFolderPathElement))
                {
                    log.Trace("Because _htmlFolderPathElement is empty, the resource will be loaded from external.");
                    _htmlFolderPathElement = ControllerSystemIOStatic.LoadHtmlElementFromFile("FolderLinkElement.html");
                    _htmlFolderBulletPointElement = ControllerSystemIOStatic.LoadHtmlElementFromFile("FolderLinkBulletPointElement.html");
                }

                // The folder template is the outer frame; its list placeholder receives the
                // concatenated bullets built next.
                fileLinkInfoElement = _htmlFolderPathElement;

                log.Debug("Filling the file list...");
                // Each bullet fills the file path and file name. 'C:\Docs\a.pdf' yields the link
                // 'cryptshare:path:C:\Docs\a.pdf' when TrustDownloadedFiles is set, otherwise the
                // plain path, and the name 'a.pdf'.
                foreach (string filePath in filePaths)
                {

                    string filePathCryptshare = cryptshareURIScheme + pathScheme + filePath;
                    log.Trace("File path as Cryptshare URI: " + filePathCryptshare);

                    fileList += _htmlFolderBulletPointElement
                        .Replace(HTML_FILE_PATH_REPLACEMENT, PersistentDataModelUserSettings.Instance.TrustDownloadedFiles ? filePathCryptshare : filePath)
                        .Replace(HTML_FILE_NAME_REPLACEMENT, Path.GetFileName(filePath));
                }

                log.Debug("Doing replacements...");
                // The folder link follows TrustLocalDirectories, a separate setting from the
                // per-file one, so the folder and the files can end up with different link forms.
                fileLinkInfoElement = fileLinkInfoElement.Replace(
                    HTML_FOLDER_PATH_REPLACEMENT, PersistentDataModelUserSettings.Instance.TrustLocalDirectories ? folderPathCryptshare : sourcePath);
                fileLinkInfoElement = fileLinkInfoElement.Replace(
                    HTML_FILE_LIST_REPLACEMENT, fileList);

                // Only the intro text depends on replacementType: RecipientMail picks the receive
                // wording, and every other value picks the send wording.
                if (replacementType == FileLinkInfoTextReplacementType.RecipientMail)
                    fileLinkInfoElement = fileLinkInfoElement.Replace(
                        HTML_TEXT_INTRO_REPLACEMENT, LanguageDictionary.Current.Translate<string>("FileLinkReceiveIntroTextReplacement", "Text"));
                else
                    fileLinkInfoElement = fileLinkInfoElement.Replace(
                        HTML_TEXT_INTRO_REPLACEMENT, LanguageDictionary.Current.Translate<string>("FileLinkSendIntroTextReplacement", "Text"));

                // The file label is the same for both types. The link-text placeholder is still
                // open and is filled differently by the two format branches below.
                fileLinkInfoElement = fileLinkInfoElement.Replace(
                    HTML_TEXT_FILE_REPLACEMENT, LanguageDictionary.Current.Translate<string>("FileLinkFileTextReplacement", "Text"));

                // Only HTML and plain-text bodies are changed. Any other format falls through both
                // branches, and the item is still saved.
                if (outookMailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML)
                {
                    log.Debug("Mail has HTML format. Replacements will be done in HTML.");

                    // In HTML the link placeholder gets a translated label, whereas the plain-text
                    // branch puts the path itself there.
                    fileLinkInfoElement = fileLinkInfoElement.Replace(
                        HTML_TEXT_LINK_REPLACEMENT, LanguageDictionary.Current.Translate<string>("FileLinkLinkTextReplacement", "Text"));

                    // Duplicate guard: the finished block is compared as a whole, so any
                    // difference in paths, settings or language produces a second block.
                    if (!outookMailItem.HTMLBody.ToString().Contains(fileLinkInfoElement))
                    {
                        // With a closing body tag, the block goes right before it (string.Replace
                        // acts on each occurrence); without one, it is appended to the end of the
                        // body string.
                        if(oldBody.Contains("</body>"))
                            outookMailItem.HTMLBody = oldBody.Replace("</body>", fileLinkInfoElement + "</body>");

                        else
                            outookMailItem.HTMLBody = oldBody + fileLinkInfoElement;
                    }

                }

                else if (outookMailItem.BodyFormat == Outlook.OlBodyFormat.olFormatPlain)
                {
                    log.Debug("Mail has Plain Text format. Replacements will be done in Plain Text.");

                    // Plain text cannot carry hyperlinks, so the path is written out in
                    // parentheses, for example '(cryptshare:path:C:\Docs)' or '(C:\Docs)',
                    // depending on TrustLocalDirectories.
                    fileLinkInfoElement = fileLinkInfoElement.Replace(HTML_TEXT_LINK_REPLACEMENT, "(" +
                        (PersistentDataModelUserSettings.Instance.TrustLocalDirectories ? folderPathCryptshare : sourcePath) + ")");

                    // The filled HTML block is turned into text before the same duplicate check is
                    // applied against Body.
                    string plainText = HtmlParser.HtmlToPlainText(fileLinkInfoElement);

                    if (!outookMailItem.Body.ToString().Contains(plainText))
                        outookMailItem.Body += plainText;
                }

                // Save runs for every format, even when nothing was inserted.
                outookMailItem.Save();
            }

            catch (Exception e)
            {
                log.Error(e, "Failed to add file link to email!");
            }

            finally
            {
                if (outookMailItem != null) Marshal.ReleaseComObject(outookMailItem);
            }
        }

        /// <summary>
        /// Gets the current user SMTP address.
        /// </summary>
        /// <param name="getResponsibleAccount"></param>
        /// <returns></returns>
        public static string GetCurrentUserSmtpAddress(bool getResponsibleAccount = false)
        {
            // Works on the item in the active inspector, so it needs an open item window. Without
            // one, the null inspector makes the next line throw, the catch logs it and null is
            // returned.
            log.Info("Getting current user SMTP address...");

            string result = "";

            Outlook.Inspector oInspector = null;
            Outlook.MailItem olMailItem = null;

            try
            {
                log.Trace("Trying to get the active Inspector...");

                oInspector = (AddinModule.CurrentInstance.OutlookApp as Outlook.Application).ActiveInspector();
                olMailItem = oInspector.CurrentItem as Outlook.MailItem;

                // The on-behalf address is read first because it chooses between the last two
                // branches. It is "" when the property could not be read.
                string sentOnBehalfEmailAddress = GetSentOnBehalfEmailAddress(olMailItem);

                // In rare cases the SendUsingAccount property is null.
                // We then need to retrieve the email address another way.
                if (PersistentDataModelUserSettings.Instance.UseDefaultAccountOnly || olMailItem.SendUsingAccount == null || (olMailItem.SendUsingAccount.SmtpAddress == null && olMailItem.SendUsingAccount.CurrentUser.Address == null))
                {
                    if (PersistentDataModelUserSettings.Instance.UseDefaultAccountOnly) log.Warn("UseDefaultAccountOnly is activated!");
                    else log.Warn("Send using account is null, try to get standard account...");

                    // The standard account from Redemption is used when the setting forces it,
                    // when SendUsingAccount is null, or when that account has neither an SMTP
                    // address nor a current-user address.
                    result = RedemptionHelper.GetStandardAccountSMTPAddress();
                }
                // If the user is using a delegate or shared mailbox
                // SendUsingAccount will yield the address of the relevant account.
                // We only want to use the responsible accounts if it is not listet in the available outlook accounts
                // or the calling function insists on resonsible account.
                else if (((string.IsNullOrEmpty(sentOnBehalfEmailAddress) && !PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts.Any(x => x.AccountEmail.ToLower() == sentOnBehalfEmailAddress.ToLower())) || getResponsibleAccount))
                {
                    // This branch is reached when getResponsibleAccount is true, or when the
                    // on-behalf address is empty and no configured account's email lowercases to
                    // that same empty string. The account's SMTP address wins over its
                    // current-user address, and one of them is non-null because the first branch
                    // took the case where both are.
                    if (olMailItem.SendUsingAccount.SmtpAddress != null)
                        result = olMailItem.SendUsingAccount.SmtpAddress;

                    else if (olMailItem.SendUsingAccount.CurrentUser.Address != null)
                        result = olMailItem.SendUsingAccount.CurrentUser.Address;

                }

                else
                {
                    // Otherwise, with getResponsibleAccount false, the on-behalf address read
                    // above is the result.
                    result = sentOnBehalfEmailAddress;
                }

                log.Debug("Current used SMTP address is " + result + ".");
            }

            catch(Exception e)
            {
                log.Error(e, "Failed to get current user smtp address!");
                return null;
            }

            finally
            {
                // Both the item and the inspector are released here, so the caller gets only a
                // string back.
                if (olMailItem != null) Marshal.ReleaseComObject(olMailItem);
                if (oInspector != null) Marshal.ReleaseComObject(oInspector);
            }

            return result;
        }

        /// <summary>
        /// Embedded linked attachments into the (Outlook) email HTML body.
        /// </summary>
        /// <param name="olMailItem"></param>
        public static void EmbeddLinkedAttachments(Outlook.MailItem olMailItem)
        {
            // Rewrites image sources in the HTML body. Images loaded from local files are
            // attached, and their src becomes a cid: reference. Images whose src mentions cid are
            // saved from the matching attachment to a temp folder and attached again. The body is
            // written back and the item saved at the end.
            log.Trace("Embedding linked attachment to Outlook mail item...");

            Outlook.Attachments olMailAttachments = null;

            try
            {
                string htmlBody = olMailItem.HTMLBody;
                string pattern = "<img.+?src=[\"'](.+?)[\"'].*?>";
                log.Trace("Patter is: " + pattern);

                MatchCollection imgTagMatches = Regex.Matches(htmlBody, pattern);

                // The EntryID hash names the per-mail temp subfolder used by the cid branch below.
                string mailEntryIdHashCode = EncryptionHelper.GetHashCode(olMailItem.EntryID);

                // count numbers the generated content IDs across both branches, starting at 1.
                int count = 1;
                if (imgTagMatches.Count > 0)

                    // Use foreach-loop go go through the check for each img emelemt
                    foreach (Match m in imgTagMatches)
                    {
                        string imgTagMatch = m.Groups[1].ToString();

                        // The 'file' test comes first, so a src containing both 'file' and 'cid'
                        // is handled as a local file.
                        if (imgTagMatch.Contains("file"))
                        {
                            log.Trace("The pattern match contains 'file'.");

                            Outlook.Attachment currAttachment = null;
                            // The literal '00' precedes the counter: count 1 gives
                            // 'convertedImage001.png@', count 12 gives 'convertedImage0012.png@',
                            // followed by two random 8-character parts joined by a dot.
                            string randString = "convertedImage00" + (count).ToString() + ".png@" + StringHelper.RandomString(8) + "." + StringHelper.RandomString(8);
                            log.Trace("Created random string for attachment: " + randString);

                            string filepath = imgTagMatch.Replace(@"file:///", "");
                            log.Trace("Reamove 'file://'");

                            log.Trace("UrlDecoding source file...");
                            filepath = System.Web.HttpUtility.UrlDecode(filepath);
                            log.Trace("Result: " + filepath);

                            olMailAttachments = olMailItem.Attachments;

                            // The item-event connection is dropped while the attachment is added
                            // and is re-established to this same item right after, bracketing the
                            // Add call.
                            AddinModuleEvents.Instance.OutlookItemEvents.RemoveConnection();

                            log.Trace("Adding attachment after unhook event listener...");
                            // A path that cannot be read makes Add throw. The method then ends in
                            // the catch before the body is written back, so the body stays
                            // unchanged.
                            currAttachment = olMailItem.Attachments.Add(
                                filepath,
                                Outlook.OlAttachmentType.olEmbeddeditem,
                                0);

                            log.Trace("Hooking event listener again...");
                            AddinModuleEvents.Instance.OutlookItemEvents.ConnectTo(olMailItem, true);

                            log.Trace("Setting propery accessor...");
                            // This MAPI property on the new attachment is set to randString, the
                            // same value the 'cid:' reference written next uses.
                            // HasOutlookMailNonEmbeddedAttachments reads the same property.
                            currAttachment.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", randString);

                            log.Trace("Replacing match with rndString...");
                            // Every occurrence of this src text in the body becomes 'cid:' plus
                            // randString.
                            htmlBody = htmlBody.Replace(imgTagMatch, "cid:" + randString);

                            count++;
                        }
                        else if (imgTagMatch.Contains("cid"))
                        {
                            log.Trace("Match contains 'cid'.");

                            Outlook.Attachment currAttachment = null;
                            // This branch tags its ID with .jpg, while the file branch uses .png,
                            // whatever the actual image type.
                            string randString = "convertedImage00" + (count).ToString() + ".jpg@" + StringHelper.RandomString(8) + "." + StringHelper.RandomString(8);
                            log.Trace("Created random string for attachment: " + randString);

                            // Prepare folder path
                            string targetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp\\CS4O-Temp\\");

                            // The attachment whose FileName appears inside the src is the one
                            // saved to disk, and the loop stops at the first such match.
                            olMailAttachments = olMailItem.Attachments;

                            foreach (Outlook.Attachment attachment in olMailAttachments)
                            {
                                if (imgTagMatch.Contains(attachment.FileName))
                                {
                                    log.Trace("Saving " + attachment.FileName + " to folder...");
                                    // Create filepath
                                    if (!Directory.Exists(targetFolder + "\\" + mailEntryIdHashCode) && olMailItem.Attachments.Count > 0)
                                        Directory.CreateDirectory(targetFolder + "\\" + mailEntryIdHashCode);

                                    // targetFolder is reused to hold the full file path, for
                                    // example '<temp>\CS4O-Temp\<hash>\image001.png', which the
                                    // Add below reads.
                                    targetFolder = targetFolder + mailEntryIdHashCode + "\\" + attachment.FileName;
                                    attachment.SaveAsFile(targetFolder);
                                    break;
                                }
                            }

                            // Same unhook and re-hook bracket as in the file branch.
                            AddinModuleEvents.Instance.OutlookItemEvents.RemoveConnection();

                            log.Trace("Adding attachment after unhook event listener...");
                            currAttachment = olMailItem.Attachments.Add(
                                targetFolder,
                                Outlook.OlAttachmentType.olEmbeddeditem,
                                0);

                            log.Trace("Hooking event listener again...");
                            AddinModuleEvents.Instance.OutlookItemEvents.ConnectTo(olMailItem, true);

                            log.Trace("Setting propery accessor...");
                            // The content ID is set on the new attachment as in the file branch.
                            currAttachment.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", randString);

                            log.Trace("Replacing match with rndString...");

                            count++;
                        }
                    }
                else
                    log.Debug("No matches were found.");

                // The collected replacements are written back in one assignment and then saved;
                // this also happens when no img tags matched.
                olMailItem.HTMLBody = htmlBody;
                olMailItem.Save();
            }
            catch (Exception ex)
            {
                // Failures are logged at Trace level, and the method returns normally.
                log.Trace(ex, "Failed to embedd linked attachment!");
            }

            finally
            {
                if(olMailAttachments != null) Marshal.ReleaseComObject(olMailAttachments);
            }
        }

        /// <summary>
        /// Saves a (Outlook) email attachment in a special CS4O temp folder.
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        public static string SaveAttachmentBevoreAdd(Outlook.Attachment attachment, Outlook.MailItem olMailItem)
        {
            // Thin wrapper; RedemptionHelper.SaveSingleAttachmentToTemp does the saving, and its
            // returned string is passed through unchanged.
            return RedemptionHelper.SaveSingleAttachmentToTemp(attachment, olMailItem);
        }

        /// <summary>
        /// Removes all attachments (file-attached and embedded via file reference from embedded file objects).
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <param name="addedAttachments"></param>
        /// <returns></returns>
        public static void RemoveAllAttachments(Outlook.MailItem olMailItem, List<Tuple<string,string,int>> addedAttachments)
        {
            RedemptionHelper.RemoveAllAttachments(olMailItem, addedAttachments);
        }

        /// <summary>
        /// Gets all available user account.
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<AccountListObj> GetAllAvailableUserAccount()
        {
            // The UseDefaultEmailAccountOnly setting chooses between the primary account alone and
            // a list built from both the Outlook session and a Redemption session.
            log.Trace("Getting all available attachments...");

            return PersistentDataModelUserSettings.Instance.UseDefaultEmailAccountOnly ?
                RedemptionHelper.GetPrimaryUserAccount() :
                RedemptionHelper.GetListOfAllUserAccount(AddinModule.CurrentInstance.OutlookApp.Session, RedemptionHelper.GetRDOSession());
        }

        /// <summary>
        /// Gets the (Outlook) email object which will be found by the entry id.
        /// Returns null if Exchange is unavailable or no email was found.
        /// </summary>
        /// <param name="entryId"></param>
        /// <returns></returns>
        public static Outlook.MailItem GetMailItemById(string entryId)
        {
            // The caller owns the returned item and must release it, as every caller in this class
            // does in its finally block.
            log.Debug("Getting MailItem by id...");

            Outlook.NameSpace olNamespace = null;
            Outlook.MailItem olMailItem = null;

            try
            {
                // Cached mode that is disconnected or offline returns null before any lookup, so
                // offline callers get the same result as for a missing item.
                if (AddinModule.CurrentInstance.OutlookApp.Session.ExchangeConnectionMode == Outlook.OlExchangeConnectionMode.olCachedDisconnected
                    || AddinModule.CurrentInstance.OutlookApp.Session.ExchangeConnectionMode == Outlook.OlExchangeConnectionMode.olCachedOffline)
                {
                    log.Warn("Failed to get Outlook.MailItem by id! Exchange seems to be unavailable.");
                    return null;
                }

                log.Trace("Starting to get Outlook.MailItem by id {0}...", entryId);
                olNamespace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                // The 'as' cast turns the EntryID of a non-mail item, such as an appointment or
                // contact, into null rather than an exception.
                olMailItem = olNamespace.GetItemFromID(entryId) as Outlook.MailItem;

                if (olMailItem == null)
                {
                    log.Trace("Outlook.MailItem NOT found!");
                    return null;
                }

                log.Trace("Outlook.MailItem found!");
                return olMailItem;
            }

            catch (COMException e)
            {
                // Only COMException is caught here, so other exception types reach the caller,
                // while the finally still releases the namespace.
                log.Warn(e, "Failed to get mail item by id!");

                // MAPI_E_NOT_FOUND
                if (e.ErrorCode == -2147221241)
                    log.Trace("Outlook.MailItem NOT found!");

                return null;
            }

            finally
            {
                if (olNamespace != null) Marshal.ReleaseComObject(olNamespace);
            }
        }

        /// <summary>
        /// Shows the email to the user which will be found by the entry id.
        /// </summary>
        /// <param name="mailEntryID"></param>
        public static void ShowEmailByEntryID(string mailEntryID)
        {
            // Display(false) opens the item non-modally. When the lookup yields null, the user
            // sees a localized not-found message box instead. Only COMException is caught.
            log.Info("Showing email to user which will be found by entry id (" + mailEntryID + ")...");

            Outlook.MailItem outookMailItem = null;

            try
            {
                outookMailItem = EmailDataHelper.GetMailItemById(mailEntryID);

                if (outookMailItem != null)
                    outookMailItem.Display(false);
                else
                    MessageBox.Show(LanguageDictionary.Current.Translate<string>("ElementNotFoundMsgBox", "Text"),
                        LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"));
            }

            catch(COMException e)
            {
                log.Error(e, "Failed to show email by entry id!");
            }

            finally
            {
                if (outookMailItem != null) Marshal.ReleaseComObject(outookMailItem);
            }
        }

        /// <summary>
        /// Extracts the body content from an email.
        /// </summary>
        /// <param name="body"></param>
        /// <param name="bodyFormat"></param>
        /// <returns></returns>
        public static string ExtractBodyContent(string body, int bodyFormat)
        {
            // bodyFormat follows Outlook's OlBodyFormat numbering; any value other than 1 or 2,
            // such as 3 for rich text, returns an empty string.
            log.Info("Extracting body content out of email...");

            string result = "";

            // HTML
            if (bodyFormat == 2)
            {
                log.Debug("Extracting HTML body...");

                // The lazy group stops at the first '</body', and Singleline lets it span lines.
                // '<html><body class=x><p>Hi</p></body></html>' yields '<p>Hi</p>'. A body without
                // a body tag leaves the result empty.
                Match match = bodyContentRegex.Match(body);

                if (match.Success)
                {
                    result = match.Groups[1].Value;

                    // The signature bookmark anchors are unwrapped before the spans; the tags are
                    // removed, but their inner content stays.
                    result = RemoveTags(result, "a", autoSigAnchorRegex);
                    result = RemoveTags(result, "span", autoSigSpanRegex);
                }

            }

            // Plain
            else if (bodyFormat == 1)
            {
                log.Debug("Extracting plain body...");

                result = body;
            }

            return result;
        }

        /// <summary>
        /// Removes tags from input string.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="tag"></param>
        /// <param name="startTagRegex"></param>
        /// <returns></returns>
        internal static string RemoveTags(string input, string tag, Regex startTagRegex)
        {
            // Unwraps elements: each start tag matched by startTagRegex is cut out together with
            // the closing tag paired with it, and the text between them is kept. Input without
            // matches comes back unchanged.
            log.Info("Removing tags from input (" + tag + ")...");

            // startRegex finds any start tag of the same name so that nesting can be counted;
            // endRegex tolerates whitespace, as in '</ a >'.
            Regex startRegex = new Regex("<" + tag + ".*?>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Regex endRegex = new Regex(@"</\s*" + tag + @"\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            MatchCollection startTagMatches = startTagRegex.Matches(input);

            // Each pass removes one element and then re-runs startTagRegex, because removal shifts
            // every later index. The loop ends when no matching start tag is left.
            while (startTagMatches.Count > 0)
            {
                // The last match is taken, so elements are removed from the end of the input
                // toward the start.
                Match startTagMatch = startTagMatches[startTagMatches.Count - 1];
                int afterStartTag = startTagMatch.Index + startTagMatch.Value.Length;

                // Both searches begin right after the start tag, so only tags inside or after the
                // element are considered.
                MatchCollection endTagMatches = endRegex.Matches(input, afterStartTag);
                MatchCollection startNameTagMatches = startRegex.Matches(input, afterStartTag);

                int tagDepth = 0;
                int j = 0;

                // Starts with the first closing tag after the start tag. With no further start
                // tags, the loop below does nothing and this is the tag removed; '<a
                // name="_MailAutoSig"></a>Text' becomes 'Text'.
                Match endTagMatch = endTagMatches[j];

                // Go through each start anchor and for each one go through one start and end tag.
                // If no start tag is found before the next end tag we're at depth 0 -> Remove elements.
                foreach (Match m in startNameTagMatches)
                {
                    // A later start tag before the current end tag raises tagDepth; otherwise one
                    // end tag is consumed (j moves on) and tagDepth falls. The loop stops as soon
                    // as tagDepth is back to zero.
                    if (m.Index < endTagMatch.Index)
                        tagDepth++;
                    else
                    {
                        j++;
                        tagDepth--;
                    }

                    if (tagDepth == 0)
                        break;

                    endTagMatch = endTagMatches[j];
                }

                // The end tag is cut first because it lies after the start tag, so removing it
                // leaves startTagMatch.Index valid for the second cut.
                if (endTagMatch != null)
                    input = input.Substring(0, endTagMatch.Index) + input.Substring(endTagMatch.Index + endTagMatch.Length);

                input = input.Substring(0, startTagMatch.Index) + input.Substring(startTagMatch.Index + startTagMatch.Length);

                startTagMatches = startTagRegex.Matches(input);
            }

            return input;
        }

        /// <summary>
        /// Extracts the head content out of an email.
        /// Keep in mind that this method is only usable with HTML format!
        /// </summary>
        /// <param name="body"></param>
        /// <param name="bodyFormat"></param>
        /// <returns></returns>
        public static string ExtractHeadContent(string body, int bodyFormat)
        {
            // Returns null for non-HTML formats and when no head element is found, so callers must
            // treat null as no head.
            log.Info("Extracting header content...");

            // HTML only
            if (bodyFormat != 2)
            {
                log.Warn("Because the body format is not HTML, the operation will be aborted.");
                return null;
            }

            // Uses the same lazy, multi-line match as the body regex, from '<head ...>' up to the
            // first '</head'.
            Match match = headContentRegex.Match(body);

            if (!match.Success)
            {
                log.Debug("Message does not contain any header information.");
                return null;
            }

            string headContent = match.Groups[1].Value;

            if (headContent != null)
            {
                // The first meta tag mentioning content-type is dropped, and the text on both
                // sides is kept. '<meta http-equiv=Content-Type
                // content="text/html"><title>T</title>' becomes '<title>T</title>'. Without such a
                // tag, the regex does not match and the content is returned as is.
                headContent = headFilterRegex.Replace(headContent, "$1$2");
            }

            return headContent;

        }

        /// <summary>
        /// Sets category on (Outlook) email item.
        /// So user can visually separate the mail that had been sent away via CS4O.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="color"></param>
        /// <param name="olMailItem"></param>
        public static void SetCategory(string name, int color, Outlook.MailItem olMailItem)
        {
            // Makes sure the session's category list has name with exactly this color, then works
            // on the item's comma-separated Categories string. It does not call Save on the item.
            log.Info("Setting category (" + name + ") on Outlook mail item...");

            try
            {
                // Create categorie if not exists
                if (AddinModule.CurrentInstance.OutlookApp.Session.Categories[name] == null)
                {
                    log.Debug("Adding category to Outlook categories...");
                    AddinModule.CurrentInstance.OutlookApp.Session.Categories.Add(name, color);
                }

                // Change color of existing categorie if necessary
                else if ((int)AddinModule.CurrentInstance.OutlookApp.Session.Categories[name].Color != color)
                {
                    log.Debug("Changing color of category because name is already listed...");
                    // A category's color is changed by removing it and adding it again under the
                    // same name with the new color.
                    AddinModule.CurrentInstance.OutlookApp.Session.Categories.Remove(name);
                    AddinModule.CurrentInstance.OutlookApp.Session.Categories.Add(name, color);
                }

                // Set categorie on mail
                if (olMailItem.Categories == null)
                {
                    log.Debug("Adding category to email item...");
                    // An item without categories gets name as its only category.
                    olMailItem.Categories = name;
                }

                else if (!olMailItem.Categories.Contains(name))
                {
                    log.Debug("Replacing category on email item...");
                    olMailItem.Categories = olMailItem.Categories.Replace($"{name}, ", "").Replace($"{name}", "");
                }
            }

            catch(Exception e)
            {
                // Failures are logged, and the method returns normally.
                log.Error(e, "Failed to create categorie!");
            }

            
        }

        /// <summary>
        /// Gets the 'Send on Behalf' email address.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        public static string GetSentOnBehalfEmailAddress(Outlook.MailItem olMailItem)
        {
            // Reads the sent-representing SMTP address through PropertyAccessor. When the property
            // is missing or unreadable, GetProperty throws, the error is logged and "" is
            // returned, so callers test the result with IsNullOrEmpty.
            log.Info("Getting 'Send on Behalf' email address...");

            Outlook.PropertyAccessor propAccessor = null;
            string result = "";

            try
            {
                string PR_SENT_REPRESENTING_SMTP_ADDRESS = @"http://schemas.microsoft.com/mapi/proptag/0x0065001F";
                propAccessor = olMailItem.PropertyAccessor;
                result = propAccessor.GetProperty(PR_SENT_REPRESENTING_SMTP_ADDRESS).ToString();
            }
            catch(Exception e)
            {
                log.Error(e, "Failed to get sender email address via prop!");
            }

            log.Debug("Result: " + result);
            return result;
        }

        /// <summary>
        /// Gets list of (Outlook) email recipient as a list.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        public static List<Tuple<int,string>> GetListOfRecipient(Outlook.MailItem olMailItem)
        {
            // Produces (recipient type, address) pairs with distribution lists expanded to their
            // members. Each entry ends as a valid SMTP address, as the display name when its
            // address is empty, or as an exception that aborts the whole call.
            log.Info("Determining list of recipients of Outlook mail item...");

            List<Tuple<int, string>> result = new List<Tuple<int, string>>();

            if (olMailItem == null) throw new ArgumentException("The Outlook mail object reference is null.");
            // GetAllRecipientAddressEntriesFormOutlookMail releases olMailItem in its finally, so
            // the caller's reference to that item has been released once by the time this returns.
            List<Tuple<int, Outlook.AddressEntry>> olAddressEntries = GetAllRecipientAddressEntriesFormOutlookMail(olMailItem);

            foreach (Tuple<int, Outlook.AddressEntry> olAddressEntry in olAddressEntries)
            {
                try
                {
                    if (olAddressEntry != null)
                    {
                        // An empty address falls to the else branch, which keeps the display name
                        // in place of an address.
                        if (olAddressEntry.Item2.Address.Length > 0)
                        {
                            // A non-SMTP address is first resolved through the Outlook object
                            // model, and the result is written back onto the AddressEntry before
                            // it is checked again.
                            if (!olAddressEntry.Item2.Address.IsValidSmtpAddress())
                                olAddressEntry.Item2.Address = ResolveAddressHelper.GetSMTPAddressViaOutlookObjectModel(olAddressEntry.Item2.Address);

                            if (olAddressEntry.Item2.Address.IsValidSmtpAddress())
                            {
                                log.Trace(olAddressEntry.Item2.Address + " is valid SMTP address and will be added to the result list.");
                                result.Add(new Tuple<int, string>(olAddressEntry.Item1, olAddressEntry.Item2.Address));
                            }

                            else
                            {
                                // The second fallback is the ExchangeUser's primary SMTP address.
                                // A null user or any failure raises an exception naming the
                                // recipient, which ends the whole method.
                                log.Trace(olAddressEntry.Item2.Address + " is NOT valid SMTP. Trying to get SMTP address via Exchange user...");
                                try
                                {
                                    Outlook.ExchangeUser exchangeUser = olAddressEntry.Item2.GetExchangeUser();

                                    if (exchangeUser != null)
                                    {
                                        result.Add(
                                            new Tuple<int, string>(olAddressEntry.Item1,
                                            exchangeUser.PrimarySmtpAddress)
                                        );

                                        Marshal.ReleaseComObject(exchangeUser);
                                    }

                                    else
                                    {
                                        throw new System.Exception("The recipient address from " + olAddressEntry.Item2.Name + " could not be resolved correct. The process has been aborted.");
                                    }
                                }

                                catch (System.Exception)
                                {
                                    throw new System.Exception("The recipient address from " + olAddressEntry.Item2.Name + " could not be resolved correct. The process has been aborted.");
                                }
                            }
                        }

                        else
                        {
                            result.Add(new Tuple<int, string>(olAddressEntry.Item1, olAddressEntry.Item2.Name));
                        }
                    }
                }

                finally
                {
                    // Each AddressEntry from the gathering step is released here, even when its
                    // own processing threw.
                    if (olAddressEntry?.Item2 != null)
                    {
                        Marshal.ReleaseComObject(olAddressEntry.Item2);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes a list of (Outlook) email recipients.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <param name="listOfRecipients"></param>
        public static void RemoveListOfRecipient(Outlook.MailItem olMailItem, List<Tuple<int, string>> listOfRecipients)
        {
            // Clears every existing recipient, then adds and resolves the given (type, address)
            // pairs in the form GetListOfRecipient returns. Errors reach the caller.
            log.Info("Removing listed recipients from Outlook mail item...");

            Outlook.Recipients olRecipients = null;

            try
            {
                if (olMailItem == null) throw new ArgumentException("Outlook mail item is null.");
                olRecipients = olMailItem.Recipients;
                if (olRecipients == null) throw new ArgumentException("Outlook mail item recipient list is null.");

                // Deletion runs from the last index down to 1 because Outlook collections are
                // 1-based and deleting shifts later recipients down; counting upward would skip
                // entries.
                int recipCount = olRecipients.Count;

                while (recipCount > 0)
                {
                    Outlook.Recipient olRecip = olRecipients[recipCount];

                    if (olRecip == null)
                    { }

                    else
                    {
                        log.Trace("Deleting recipient " + olRecip.Name + "...");
                        olRecip.Delete();
                        Marshal.ReleaseComObject(olRecip);
                    }

                    recipCount--;
                }

                foreach (var obj in listOfRecipients)
                {
                    log.Trace("Resolving left recipients...");
                    Outlook.Recipient recipient = olMailItem.Recipients.Add(obj.Item2);

                    if (recipient == null) throw new ArgumentException("The recipient (" + obj.Item2 + ") could not be added because recipient object is null.");

                    // Item1 holds the Type read from the original recipient, so each address goes
                    // back into the field it came from, such as To or Cc.
                    recipient.Type = obj.Item1;
                    recipient.Resolve();

                    Marshal.ReleaseComObject(recipient);
                }
            }

            catch (Exception e)
            {
                throw e;
            }

            finally
            {
                if (olRecipients != null) Marshal.ReleaseComObject(olRecipients);
            }
        }

        /// <summary>
        /// Gets a list of AddressEntry out of (Outlook) email recipient which were addressed in EmailAddress2Type formatting.
        /// This is necessary to identify recipients or even distribution lists.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        public static List<Tuple<int,Outlook.AddressEntry>> GetAllRecipientAddressEntriesFormOutlookMail(Outlook.MailItem olMailItem)
        {
            // Resolves all recipients, then flattens distribution lists through
            // GetAddressEntriesRecursively. An entry with Members is replaced by its members, and
            // other entries are kept with the recipient's Type.
            log.Info("Gathering all recipient addresses from Outlook mail item...");

            if (olMailItem == null) throw new ArgumentException("Outlook mail item is null, address entry gathering skipped.");
            List<Tuple<int, Outlook.AddressEntry>> result = new List<Tuple<int, Outlook.AddressEntry>>();

            try
            {
                Outlook.Recipients olRecipients = olMailItem.Recipients;
                if (olRecipients == null) throw new ArgumentException("Recipients list is null, address entry gathering skipped.");

                // Names are resolved against the address book before their AddressEntry objects
                // are read.
                olRecipients.ResolveAll();

                foreach (Outlook.Recipient olRecipient in olRecipients)
                {
                    Outlook.AddressEntry addressEntry = olRecipient.AddressEntry;

                    if (addressEntry != null)
                    {
                        if (addressEntry.Members != null)
                            result.AddRange(GetAddressEntriesRecursively(olRecipient.Type, addressEntry.Members));

                        else
                            result.Add(new Tuple<int, Outlook.AddressEntry>(olRecipient.Type, addressEntry));

                        Marshal.ReleaseComObject(olRecipient);

                    }
                }

                Marshal.ReleaseComObject(olRecipients);
            }

            catch (Exception e)
            {
                log.Warn(e);
                // Any failure is logged at Warn level and wrapped in a new exception that carries
                // the original as its inner exception.
                throw new System.Exception("Something went wrong while gathering recipient address entries.", e);
            }

            finally
            {
                // The mail item passed in is released here whether or not gathering succeeded, so
                // ownership of that reference ends with this call.
                Marshal.ReleaseComObject(olMailItem);
            }

            return result;
        }

        /// <summary>
        /// Searches for possible Outlook Recipients.
        /// Has to be done recursive because of distribution list.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="olAddressEntries"></param>
        /// <returns></returns>
        private static List<Tuple<int, Outlook.AddressEntry>> GetAddressEntriesRecursively(int type, Outlook.AddressEntries olAddressEntries)
        {
            // Depth-first flattening: a member with its own Members is expanded in place, so
            // nested lists end up as their leaf entries, each tagged with the outer recipient's
            // type. A Cc list holding one person and a sub-list of two yields three Cc entries.
            log.Info("Getting address entries recursively...");

            List<Tuple<int, Outlook.AddressEntry>> result = new List<Tuple<int, Outlook.AddressEntry>>();

            try
            {
                foreach (Outlook.AddressEntry olAddressEntry in olAddressEntries)
                {
                    if (olAddressEntry == null) { }

                    else if(olAddressEntry.Members != null)
                        result.AddRange(GetAddressEntriesRecursively(type, olAddressEntry.Members));

                    else
                        result.Add(new Tuple<int, Outlook.AddressEntry>(type, olAddressEntry));
                }
            }

            catch(System.Exception)
            {
                log.Warn("A problem occured while getting andress entries!");
                // The bare throw keeps the original stack trace after the warning is logged.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Gets the recipient out of (Outlook) email object.
        /// </summary>
        /// <param name="mail"></param>
        /// <returns></returns>
        internal static MailAddress GetRecipientFromMailItem(Outlook.MailItem mail)
        {
            // Tries four sources in order: the X-CS-Recipient header, the To header, the Cc header
            // and finally the SMTP address of the store holding the mail's parent folder. Any
            // exception, including MailAddress rejecting a null, empty or malformed value, moves
            // on to the next source, and null is returned only when all four fail.
            log.Info("Get recipients from Outlook mail items...");

            MailAddress result = null;

            try
            {
                result = new MailAddress(RedemptionHelper.SearchForHeaderTag("X-CS-Recipient", null, mail));
            }
            catch (Exception)
            {
                try
                {
                    result = new MailAddress(RedemptionHelper.SearchForHeaderTag("to", null, mail));
                }
                catch (Exception)
                {
                    try
                    {
                        result = new MailAddress(RedemptionHelper.SearchForHeaderTag("cc", null, mail));
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // The cast assumes the mail's parent is a Folder; any other parent
                            // type throws here and ends in the catch, which returns null.
                            var folder = (Outlook.Folder)mail.Parent;
                            var storeId = folder.StoreID;
                            result = new MailAddress(RedemptionHelper.GetSmtpAddressFromStoreId(storeId));
                        }
                        catch(Exception e)
                        {
                            log.Error(e, "Failed to get recipient from mail item!");
                            return null;
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Checks if (Outlook) email item has non embedded attachemnts.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        internal static List<string> HasOutlookMailNonEmbeddedAttachments(Outlook.MailItem olMailItem)
        {
            // Returns the display names of attachments that the HTML body does not reference
            // through 'cid:'. An empty list means that none were found or that the item has no
            // attachments.
            log.Debug("Checking if Outlook mail item has non embedded attachments and return result list...");

            Outlook.Attachments attachments = null;
            Outlook.Attachment attachment = null;

            List<string> nonEmbeddedAttachments = null;

            try
            {
                nonEmbeddedAttachments = new List<string>();

                attachments = olMailItem.Attachments;

                // No attachments found -> Return empty list
                if (attachments.Count <= 0)
                    return nonEmbeddedAttachments;

                // Outlook collections are 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= attachments.Count; i++)
                {
                    attachment = attachments[i];

                    if (attachment == null)
                    { }
                        

                    else
                    {
                        // This is the same MAPI property EmbeddLinkedAttachments fills with its
                        // generated IDs. GetProperty throws when it cannot be read, which ends the
                        // scan in the catch with the names collected so far.
                        string currentAttachementId = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E").ToString();
                        MatchCollection attachementIdMatches = null;

                        if (!string.IsNullOrEmpty(currentAttachementId))
                        {
                            // Matching ignores case, so an attachment with the id 'img1@x' counts
                            // as embedded when the body contains either 'cid:img1@x' or
                            // 'CID:img1@x'.
                            Regex attachmentIdRegex = new Regex("cid:" + currentAttachementId, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            attachementIdMatches = attachmentIdRegex.Matches(olMailItem.HTMLBody);
                        }

                        // Attached and non-embedded attachment found -> Add name to list
                        if (string.IsNullOrEmpty(currentAttachementId) || attachementIdMatches?.Count == 0)
                            nonEmbeddedAttachments.Add(attachment.DisplayName);

                        Marshal.ReleaseComObject(attachment);
                    } 
                }
            }

            catch(Exception e)
            {
                // Errors are logged, and the partial list is returned rather than an exception.
                log.Error(e, "Failed to check has outlook mail non embedded attachments attached!");
            }

            finally
            {
                if (attachment != null) Marshal.ReleaseComObject(attachment);
                if (attachments != null) Marshal.ReleaseComObject(attachments);
            }

            return nonEmbeddedAttachments;
        }

        /// <summary>
        /// Extracts the senders SMTP address from a (Outlook) email item.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <returns></returns>
        internal static string ExtractSenderSmtpAddress(Outlook.MailItem olMailItem)
        {
            // Prefers the SMTP address of the sending account and falls back to
            // SenderEmailAddress; with neither available, the result is "" rather than null.
            log.Debug("Extracting sender SMTP address out of Outlook email item...");

            // Validate
            Args.AsRequired(olMailItem, nameof(olMailItem));

            string result = "";

            // Standard via SMTP
            if(olMailItem.SendUsingAccount?.SmtpAddress != null)
                result = olMailItem.SendUsingAccount.SmtpAddress;

            // Self-developed method. KEEP IN MIND -> Not all Outlook clients provides all different methods!
            else if(olMailItem.SenderEmailAddress != null)
                result = olMailItem.SenderEmailAddress;

            log.Trace("Result is: " + result);
            return result;
        }

        /// <summary>
        /// Extracts the 'On Behalf' senders SMTP address from a Redemption email item
        /// </summary>
        /// <param name="rdoMail"></param>
        /// <returns></returns>
        internal static string ExtractSentOnBehalfSmtpAddress(RDOMail rdoMail)
        {
            log.Debug("Extracting 'On Behalf' SMTP address out of Redemption email item...");

            // Validate
            Args.AsRequired(rdoMail, nameof(rdoMail));

            // The null-conditionals turn a missing on-behalf sender or a missing SMTP address into
            // "", so the return value is never null.
            string result = rdoMail?.SentOnBehalfOf?.SMTPAddress ?? "";

            log.Trace("Result is: '" + result + "'");
            return result;
        }

    }
}
