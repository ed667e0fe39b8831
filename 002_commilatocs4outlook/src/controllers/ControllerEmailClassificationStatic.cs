/*
 * Email classification for the Outlook add-in is driven from here. Classification sets are read
 * from an XML file beside the add-in assembly into the static
 * PersistentDataModelEmailClassification.Instance. A set is then picked for the current mail by
 * matching the sender's address to a user account and that account's server URL, and the ribbon
 * classification menu is enabled or disabled to match. When the menu is enabled, one entry is
 * preselected and a delayed StartSendWithCryptshare call is scheduled. Other methods copy the
 * selected entry onto a transfer policy, decide whether classification applies to a send, and
 * filter recipients against suffix lists. Loading must happen first, since an empty
 * ListOfClassificationSets makes every lookup return null.
 */
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using Cryptshare.API;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using NOutlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.controllers
{
    /// <summary>
    /// Holds no instance state: every member is static and works on
    /// PersistentDataModelEmailClassification.Instance, PersistentDataModelUserSettings.Instance
    /// and the ribbon menu of AddinModule.CurrentInstance, so calls from different places read and
    /// change the same data.
    /// </summary>
    class ControllerEmailClassificationStatic
    {
        static private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The inspector comes in as an object and is cast here; with null the method falls back to
        /// the application's active inspector. The sender address decides which classification set
        /// becomes active, and the menu is enabled with a preselection only when a set is found.
        /// Any exception is logged and swallowed, so the ribbon keeps whatever state it had before
        /// the call.
        /// </summary>
        public static void ShowOrDeactivateEmailClassification(object inspector = null)
        {
            try
            {
                log.Info("Started to Show or Deactivate Email Classification...");

                NOutlook._Inspector _inspector = null;
                if (inspector != null)
                {
                    log.Trace("Parameter Inspector is not null");
                    _inspector = (NOutlook._Inspector)inspector;
                }
                else
                {
                    log.Trace("Parameter Inspector is null - getting the current active Inspector in OutlookApp...");
                    _inspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                }
                object itemObj = _inspector.CurrentItem;
                // The as cast gives null when the inspector shows an item that is not a MailItem.
                NOutlook.MailItem currentItem = itemObj as NOutlook.MailItem;

                string smtpSenderAddress = "";
                // Address sources are tried in order: the resolved Sender, then the
                // SendUsingAccount address if it is not empty, then the standard account. For
                // example, a new draft with no Sender but with an account chosen takes the second
                // branch.
                if (currentItem.Sender != null)
                {
                    smtpSenderAddress = RedemptionHelper.GetSmtpSenderAddressFromOutlookItemViaExchangeServer(currentItem);
                    log.Trace("Sender email adress: (" + smtpSenderAddress);
                } else if (currentItem.SendUsingAccount != null && !string.IsNullOrEmpty(currentItem.SendUsingAccount.SmtpAddress)) {
                    smtpSenderAddress = currentItem.SendUsingAccount.SmtpAddress;
                    log.Trace("Getted Sender email adress from outlookMailItem.SendUsingAccount: (" + smtpSenderAddress);
                }
                else
                {
                    smtpSenderAddress = RedemptionHelper.GetStandardAccountSMTPAddress();
                    log.Warn("Failed to show or deactivate email classification. No email item account was found. Fallback to standard account {0}!", smtpSenderAddress);
                }

                

                // The result is stored even when it is null, so a set left from a previous mail is
                // cleared for an account without one; the null check below then chooses to
                // deactivate.
                PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList = CheckForClassificationSourceBySmtpAddress(smtpSenderAddress);

                if (PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList != null)
                {
                    log.Trace("Activate Classification Button List...");
                    // The preselection runs before the menu is enabled, so its image and tooltip
                    // already show the chosen entry; it reads the list that was just stored.
                    SetPreselectedClassification();
                    ActivateClassificationButtonList();
                }
                else
                {
                    log.Trace("Deactivate Classification Button List...");
                    DeactivateClassificationButtonList();
                }

                if (currentItem != null)
                {
                    // Releases the COM reference that was taken through CurrentItem.
                    Marshal.ReleaseComObject(currentItem);
                }
                // Only an inspector fetched here is released. One passed in by the caller stays in
                // the caller's hands.
                if (inspector == null)
                {
                    if (_inspector != null)
                    {
                        Marshal.ReleaseComObject(_inspector);
                    }
                }

                log.Info("Finished to Show or Deactivate Email Classification.");
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to show or deactivate Email classification!");
            }
        }

        

        /// <summary>
        /// The lookup has two steps: first the account whose EMailAddress equals smtp ignoring
        /// case, then the classification set whose key equals that account's ServerUrl ignoring
        /// case. It returns null when either step finds nothing, and callers treat null as meaning
        /// no classification for this sender.
        /// </summary>
        public static EmailClassificationObj CheckForClassificationSourceBySmtpAddress(string smtp)
        {
            log.Info("Started to check for classification source by smtp adress '" + smtp + "'");
            //get url in account list, that containst smtp - should be just one entry
            AccountSettingsObj userAccount = PersistentDataModelUserSettings.Instance.UserAccounts.ToList().Find(x =>
                x.EMailAddress.Equals(smtp, StringComparison.OrdinalIgnoreCase)
            );
            EmailClassificationObj classification = null;
            if(userAccount != null) {
                log.Trace("UserAccount was found.");

                // FirstOrDefault over dictionary entries returns a default pair with null Key and
                // Value when nothing matches, which is why Value is tested instead of the pair.
                // Keys were passed through StringHelper.TrimURL when loaded, so a match needs
                // ServerUrl to equal the trimmed key apart from case.
                var listPairEntry = PersistentDataModelEmailClassification.Instance.ListOfClassificationSets.FirstOrDefault(p => p.Key.Equals(userAccount.ServerUrl, StringComparison.OrdinalIgnoreCase));

                if (listPairEntry.Value != null)
                {
                    log.Trace("ListOfClassificationSets for UserAccount was found.");
                    
                    classification = listPairEntry.Value;
                }
                else
                {
                    log.Warn("No classification list entry was found for url {0}!", userAccount.ServerUrl);
                }
            } else
            {
                log.Warn("No user account found for address {0}.", smtp);
            }
            
            log.Info("Finished to check for classification source by smtp adress '" + smtp + "'.");
            
            return classification;

        }

       
        /// <summary>
        /// Returns true only when the file exists and both deserializing and key clean-up finish;
        /// it returns false when the file is missing or on any exception, which is logged. On
        /// success the static Instance is replaced by a new object, so runtime values held by the
        /// old instance, such as the current selection, are not carried over.
        /// </summary>
        public static bool LoadClassificationXml()
        {
            try
            {
                log.Info("Started to load classification xml...");

                // The file name is fixed and is looked up in the folder of the executing assembly.
                string classificationUserConfPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\CS4OutlookEmailClassifications.xml";

                if (!File.Exists(classificationUserConfPath))
                {
                    log.Debug("Failed to load classification xml. InstallationPathUserConf '" + classificationUserConfPath + "' was not found!");
                    return false;
                }

                using (FileStream fileReadStream = new FileStream(classificationUserConfPath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(PersistentDataModelEmailClassification));
                    PersistentDataModelEmailClassification.Instance = (PersistentDataModelEmailClassification)serializer.Deserialize(fileReadStream);
                }

                // Keys are changed in a second dictionary because the loop below enumerates
                // ListOfClassificationSets, and changing a dictionary while it is being enumerated
                // throws.
                SerializableDictionary<string, EmailClassificationObj> cleanedUpShallowCopy = new SerializableDictionary<string, EmailClassificationObj>(PersistentDataModelEmailClassification.Instance.ListOfClassificationSets);


                // iterate trough listName:classificationObj
                foreach (KeyValuePair<string, EmailClassificationObj> listNameAndClassificationListObj in PersistentDataModelEmailClassification.Instance.ListOfClassificationSets){
                    string originalKey = listNameAndClassificationListObj.Key;
                    // Only keys that TrimURL changes are removed and added again under the trimmed
                    // key with the same value; all other entries stay as loaded.
                    string cleanedKey = StringHelper.TrimURL(originalKey);
                    if (!originalKey.Equals(cleanedKey))
                    {
                        cleanedUpShallowCopy.Remove(originalKey);
                        cleanedUpShallowCopy.Add(cleanedKey, listNameAndClassificationListObj.Value);

                        log.Info("Classification list key was cleaned up: {0} -> {1}.", originalKey, cleanedKey);
                    }
                }

                // The cleaned dictionary takes the place of the loaded one, so
                // CheckForClassificationSourceBySmtpAddress compares against trimmed keys.
                PersistentDataModelEmailClassification.Instance.ListOfClassificationSets = cleanedUpShallowCopy;               

                log.Info("Finished to load classification xml!");

                return true;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to load classification xml!");
                return false;
            }
        }

        /// <summary>
        /// The feature flag follows the load result. On success it is set to true and the ribbon
        /// button is loaded; on failure it is set to false, which makes
        /// IsClassificationActiveForThisRun return false at its first check.
        /// </summary>
        public static void ActivateEmailClassification()
        {
            log.Info("Started to activate Email classification...");
            if (LoadClassificationXml())
            {
                PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive = true;
                LoadEmailClassificationButton();
                log.Info("Finished to activate Email classification!");
            }
            else
            {
                PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive = false;
                log.Info("Failed to activate Email classification. Classification XML could not be loaded properly. Setting IsClassificationFeatureActive to false");
            }
        }

        /// <summary>
        /// Preconditions: ActiveClassificationObjectList must not be null, and its
        /// ClassificationSettingsList must hold at least one entry, or ElementAt(0) throws.
        /// ShowOrDeactivateEmailClassification calls this only after that null check. Besides
        /// choosing the entry, the method updates the menu and schedules a StartSendWithCryptshare
        /// call.
        /// </summary>
        public static void SetPreselectedClassification()
        {
            log.Info("Started to set preselected classification...");

            EmailClassificationSettingsObj classificationSettingObj = null;

            // A selection left over from another account is kept only if it is the same object in
            // the new account's list. Otherwise the account's PreselectionId is used, and if that
            // is missing, the first entry. When the id matches nothing, the first entry is used as
            // well.
            if(PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList.Contains(PersistentDataModelEmailClassification.Instance.SelectedClassification))
            {
                classificationSettingObj = PersistentDataModelEmailClassification.Instance.SelectedClassification;
                log.Trace("Found classification ID# " + classificationSettingObj?.ID + ". Can be used after account switching.");
            } else if (PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.PreselectionId != null)
            {
                // The ID match ignores case, so a PreselectionId of "b" selects the entry whose ID
                // is "B". A PreselectionId that matches nothing falls through ?? to the first
                // entry.
                classificationSettingObj = PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList.Find(x => x.ID.Equals(PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.PreselectionId, StringComparison.OrdinalIgnoreCase))
                    ?? PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList.ElementAt(0);
                log.Trace("Found preselected classification ID# " + classificationSettingObj?.ID + ".");
            } else
            {
                classificationSettingObj = PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList.ElementAt(0);
                log.Warn("Failed to match preselected id to actual classification list. First item will be selected.");
            }

            // The choice is written back even when it did not change, because the menu lines below
            // and IsClassificationActiveForThisRun read it from the singleton.
            PersistentDataModelEmailClassification.Instance.SelectedClassification = classificationSettingObj;


            //set button image and hint label
            AddinModule.CurrentInstance.adxRibbonMenu_EmailClassification.Image = PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId;
            AddinModule.CurrentInstance.adxRibbonMenu_EmailClassification.ScreenTip = PersistentDataModelEmailClassification.Instance.SelectedClassification.Label;


            // delay via timer so it wont conflict with PersonalizeWithCryptshare
            Timer classificationTimer = new System.Windows.Forms.Timer();
            classificationTimer.Interval = 500;
            log.Trace(string.Format("Start Timer with interval {0} ms", classificationTimer.Interval));
            classificationTimer.Start();
            classificationTimer.Tick += (object t, EventArgs args) => {
                log.Trace("Stop Timer and fire StartSendWithCryptshare()!");
                AddinModule.CurrentInstance.StartSendWithCryptshare(null, null);
                classificationTimer.Stop();
            };

            log.Info("Finished to set preselected classification!");
        }

        /// <summary>
        /// Apply possible changed setting from the preselected classification
        /// </summary>
        /// <param name="emailClaPolObj"></param>
        /// <param name="classificationObj"></param>
        public static void RecorrectDynamicModelTransferDialogByClassificationSetting(WrapperPolicyObj emailClaPolObj, EmailClassificationSettingsObj classificationObj)
        {
            log.Info("Started to recorrect dynamic model transfer dialog by classification setting...");
            emailClaPolObj.ForceConfidentialMessage = classificationObj.EncryptedMessageForced ?? emailClaPolObj.ForceConfidentialMessage;
            emailClaPolObj.AllowConfidentialMessage = classificationObj.EncryptedMessageForcedChangeable ?? emailClaPolObj.AllowConfidentialMessage;
            emailClaPolObj.AllowConfidentialMessageVisible = classificationObj.EncryptedMessageForcedVisible ?? emailClaPolObj.AllowConfidentialMessageVisible;
            log.Trace(string.Format("ForceConfidentialMessage: {0}", emailClaPolObj.ForceConfidentialMessage));
            log.Trace(string.Format("AllowConfidentialMessage: {0}", emailClaPolObj.AllowConfidentialMessage));
            log.Trace(string.Format("AllowConfidentialMessageVisible: {0}", emailClaPolObj.AllowConfidentialMessageVisible));

            emailClaPolObj.EncryptedSubject = classificationObj.EncryptedSubjectForced ?? emailClaPolObj.EncryptedSubject;
            emailClaPolObj.EncryptedSubjectChangeable = classificationObj.EncryptedSubjectForcedChangeable ?? emailClaPolObj.EncryptedSubjectChangeable;
            emailClaPolObj.EncryptedSubjectVisible = classificationObj.EncryptedSubjectForcedVisible ?? emailClaPolObj.EncryptedSubjectVisible;
            log.Trace(string.Format("EncryptedSubject: {0}", emailClaPolObj.EncryptedSubject));
            log.Trace(string.Format("EncryptedSubjectChangeable: {0}", emailClaPolObj.EncryptedSubjectChangeable));
            log.Trace(string.Format("EncryptedSubjectVisible: {0}", emailClaPolObj.EncryptedSubjectVisible));

            emailClaPolObj.DownloadNotification = classificationObj.ConfirmDelivery ?? emailClaPolObj.DownloadNotification;
            emailClaPolObj.DownloadNotificationChangeable = classificationObj.ConfirmDeliveryChangeable ?? emailClaPolObj.DownloadNotificationChangeable;
            emailClaPolObj.DownloadNotificationVisible = classificationObj.ConfirmDeliveryVisible ?? emailClaPolObj.DownloadNotificationVisible;
            log.Trace(string.Format("DownloadNotification: {0}", emailClaPolObj.DownloadNotification));
            log.Trace(string.Format("DownloadNotificationChangeable: {0}", emailClaPolObj.DownloadNotificationChangeable));
            log.Trace(string.Format("DownloadNotificationVisible: {0}", emailClaPolObj.DownloadNotificationVisible));

            emailClaPolObj.ShowFilenames = classificationObj.ShowFileNames ?? emailClaPolObj.ShowFilenames;
            emailClaPolObj.ShowFilenamesChangeable = classificationObj.ShowFileNamesChangeable ?? emailClaPolObj.ShowFilenamesChangeable;
            emailClaPolObj.ShowFilenamesVisible = classificationObj.ShowFileNamesVisible ?? emailClaPolObj.ShowFilenamesVisible;
            log.Trace(string.Format("ShowFilenames: {0}", emailClaPolObj.ShowFilenames));
            log.Trace(string.Format("ShowFilenamesChangeable: {0}", emailClaPolObj.ShowFilenamesChangeable));
            log.Trace(string.Format("ShowFilenamesVisible: {0}", emailClaPolObj.ShowFilenamesVisible));

            emailClaPolObj.ShowZipContent = classificationObj.ShowZipContentClassification ?? emailClaPolObj.ShowZipContent;
            emailClaPolObj.ShowZipContentChangeable = classificationObj.ShowZipContentClassificationChangeable ?? emailClaPolObj.ShowZipContentChangeable;
            emailClaPolObj.ShowZipContentVisible = classificationObj.ShowZipContentClassificationVisible ?? emailClaPolObj.ShowZipContentVisible;
            log.Trace(string.Format("ShowZipContent: {0}", emailClaPolObj.ShowZipContent));
            log.Trace(string.Format("ShowZipContentChangeable: {0}", emailClaPolObj.ShowZipContentChangeable));
            log.Trace(string.Format("ShowZipContentVisible: {0}", emailClaPolObj.ShowZipContentVisible));

            emailClaPolObj.RecipientLanguage = classificationObj.RecipientLanguage ?? emailClaPolObj.RecipientLanguage;
            emailClaPolObj.RecipientLanguageChangeable = classificationObj.RecipientLanguageChangeable ?? emailClaPolObj.RecipientLanguageChangeable;
            emailClaPolObj.RecipientLanguageVisible = classificationObj.RecipientLanguageVisible ?? emailClaPolObj.RecipientLanguageVisible;
            log.Trace(string.Format("RecipientLanguage: {0}", emailClaPolObj.RecipientLanguage));
            log.Trace(string.Format("RecipientLanguageChangeable: {0}", emailClaPolObj.RecipientLanguageChangeable));
            log.Trace(string.Format("RecipientLanguageVisible: {0}", emailClaPolObj.RecipientLanguageVisible));

            emailClaPolObj.StorageDuration = classificationObj.RetentionPeriod ?? emailClaPolObj.StorageDuration;
            emailClaPolObj.StorageDurationChangeable = classificationObj.RetentionPeriodChangeable ?? emailClaPolObj.StorageDurationChangeable;
            emailClaPolObj.StorageDurationVisible = classificationObj.RetentionPeriodVisible ?? emailClaPolObj.StorageDurationVisible;
            log.Trace(string.Format("StorageDuration: {0}", emailClaPolObj.StorageDuration));
            log.Trace(string.Format("StorageDurationChangeable: {0}", emailClaPolObj.StorageDurationChangeable));
            log.Trace(string.Format("StorageDurationVisible: {0}", emailClaPolObj.StorageDurationVisible));

            // Narrows the allowed password modes to those also listed by the classification, in
            // the policy's order. With policy modes A, B, C and classification modes C, A, the
            // result is A, C, and disjoint lists give an empty array. The modes stay unchanged
            // when either list is null.
            if (emailClaPolObj.AllowedStandardPasswordModes != null && classificationObj.PasswordModeClassificationIntermediate != null)
            {
                List<PasswordMode> recorrectedStandardPWModeList = emailClaPolObj.AllowedStandardPasswordModes.ToList();
                // The loop runs over a separate copy because it removes items from
                // recorrectedStandardPWModeList, and removing from the list being enumerated would
                // throw.
                foreach(PasswordMode pwMode in recorrectedStandardPWModeList.ToList())
                {
                    if(!classificationObj.PasswordModeClassificationIntermediate.Contains(pwMode) && recorrectedStandardPWModeList.Count > 0)
                    {
                        recorrectedStandardPWModeList.Remove(pwMode);
                    }
                }
                

                emailClaPolObj.AllowedStandardPasswordModes = recorrectedStandardPWModeList.ToArray();

                // The log numbers the modes from 1.
                for(int i = 0; i < recorrectedStandardPWModeList.Count; i++) {
                    log.Trace(string.Format("AllowedStandardPasswordModes #{0}: {1}", i+1, recorrectedStandardPWModeList[i]));
                }
            }

            // Unlike the fields above, a null value here gives false instead of keeping the
            // policy's value.
            emailClaPolObj.ShowInfoText = classificationObj.ShowInfoText ?? false;
            emailClaPolObj.DescriptionText = classificationObj.DescriptionText;
            emailClaPolObj.ColorId = classificationObj.ColorId;
            emailClaPolObj.ClassificationLabel = classificationObj.Label;
            log.Trace(string.Format("ShowInfoText: {0}", emailClaPolObj.ShowInfoText));
            log.Trace(string.Format("DescriptionText: {0}", emailClaPolObj.DescriptionText));
            log.Trace(string.Format("ColorId: {0}", emailClaPolObj.ColorId));
            log.Trace(string.Format("ClassificationLabel: {0}", emailClaPolObj.ClassificationLabel));

            // A null SkipTransferDialog also gives false, so the dialog is skipped only when the
            // classification sets it to true.
            emailClaPolObj.SkipTransferDialog = classificationObj.SkipTransferDialog ?? false;
            log.Trace(string.Format("SkipTransferDialog: {0}", emailClaPolObj.SkipTransferDialog));

            emailClaPolObj.UseSmsGateway = classificationObj.UseSmsGateway ?? emailClaPolObj.UseSmsGateway;
            emailClaPolObj.UseSmsGatewayChangeable = classificationObj.UseSmsGatewayChangeable ?? emailClaPolObj.UseSmsGatewayChangeable;
            emailClaPolObj.UseSmsGatewayVisible = classificationObj.UseSmsGatewayVisible ?? emailClaPolObj.UseSmsGatewayVisible;
            log.Trace(string.Format("UseSmsGateway: {0}", emailClaPolObj.UseSmsGateway));
            log.Trace(string.Format("UseSmsGatewayChangeable: {0}", emailClaPolObj.UseSmsGatewayChangeable));
            log.Trace(string.Format("UseSmsGatewayVisible: {0}", emailClaPolObj.UseSmsGatewayVisible));

            log.Info("Finished to recorrect dynamic model transfer dialog by classification setting!");
        }

        /// <summary>
        /// Only logs, then delegates to the AddinModule method of the same name.
        /// </summary>
        public static void LoadEmailClassificationButton() {
            log.Info("Start to Load Email Classification Button...");
            AddinModule.CurrentInstance.LoadEmailClassificationButton();
        }

        /// <summary>
        /// IsClassificationActiveForThisRun checks the menu's Enabled flag, so disabling it here
        /// also turns classification off for sends.
        /// </summary>
        public static void DeactivateClassificationButtonList()
        {
            log.Info("Deactivating Classification Button List...");
            AddinModule.CurrentInstance.adxRibbonMenu_EmailClassification.Enabled = false ;
        }

        /// <summary>
        /// IsClassificationActiveForThisRun relies on this Enabled flag, and
        /// SetPreselectedClassification sets the selection just before it is enabled.
        /// </summary>
        public static void ActivateClassificationButtonList()
        {
            log.Info("Activating Classification Button List...");
            AddinModule.CurrentInstance.adxRibbonMenu_EmailClassification.Enabled = true;
        }

        /// <summary>
        /// Returns true only when every check passes: the feature flag is set, the menu is enabled,
        /// a selection exists, its ColorId is not 0, and its UseCryptshare is null or true. A
        /// failed check or an exception gives false. The finally block logs the result on every
        /// return path, including the early returns.
        /// </summary>
        public static bool IsClassificationActiveForThisRun()
        {

            bool isClaActiveForThisRun = false;

            try
            {
                // check if the whole cla stuff is used and active
                if (!PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive)
                {
                    return isClaActiveForThisRun;
                }

                if (!AddinModule.CurrentInstance.adxRibbonMenu_EmailClassification.Enabled)
                {
                    return isClaActiveForThisRun;
                }

                // check if the button was not set second time in a fast row, so that inbetween the classification process was updated in a wrong way (pre select classification on send problem)
                if (PersistentDataModelEmailClassification.Instance.SelectedClassification == null)
                {
                    return isClaActiveForThisRun;
                }

                if (PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId == 0)
                {
                    return isClaActiveForThisRun;
                }

                // if classification is set to false do not use it for this run - not reachable, because the button would be set to enabled = false
                if (PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare == null ||
                    (bool)PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare == true)
                {
                    isClaActiveForThisRun = true;
                    return isClaActiveForThisRun;
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check if is classification active for this run!");
            }
            finally
            {
                log.Debug(string.Format("Is Classification for this run: {0}", isClaActiveForThisRun));
            }

            return isClaActiveForThisRun;
        }

        /// <summary>
        /// Caches the HTML snippet across calls; an empty string means it has not been loaded yet.
        /// </summary>
        static private string _htmlClassificationSnippet = "";

        /// <summary>
        /// Reads the file on the first call and returns the cached text after that. If the load
        /// yields null or an empty string, the next call tries again.
        /// </summary>
        public static string GetClassificationHtmlSnippet()
        {
            log.Debug("Started to get the classification html snippet...");
            // load classification html element only once
            if (string.IsNullOrEmpty(_htmlClassificationSnippet))
                _htmlClassificationSnippet = ControllerSystemIOStatic.LoadHtmlElementFromFile("ClassificationNotificationElement.html");
            else
                log.Warn("Classification html snippet is empty!");

            return _htmlClassificationSnippet;
        }


        public static List<string> GetFaildRecipients(List<string> recipients, List<string> whiteList = null, List<string> blackList = null) {
            log.Info("Started to get faild recipients...");

            //strech whitelist entries to be case insensitve
            List<string> failedRecipients = new List<string>(recipients);

            List<string> okRecipents = new List<string>();

            List<string> whiteListRecipients = new List<string>();

            List<string> invalidRecipents = new List<string>();
            
            // When neither list has entries, as reported by IsNullOrEmpty, no recipient fails.
            if (blackList.IsNullOrEmpty() && whiteList.IsNullOrEmpty())
            {
                log.Debug("No faild recipients were found!");
                return new List<string>();
            }
                
            if(whiteList != null && whiteList.Count > 0)
            {   
                log.Trace(string.Format("Whitelist entries found. Whitelist count: ${0}", whiteList.Count));
                //search for matches and collect them
                foreach (var entry in whiteList) {
                    // A recipient that matches several entries is added several times; this makes
                    // no difference, because Except below yields distinct elements.
                    okRecipents.AddRange(failedRecipients.Where(x =>
                        x.ToLower().EndsWith(entry.ToLower())
                    ).ToList());
                }
                
                //if there is no blacklist, just return non successfull recipients
                if(blackList.IsNullOrEmpty())
                {
                    log.Debug("No blacklist entries found, only whitelist entries were found.");
                    // Except also drops duplicate addresses that appear in recipients.
                    return failedRecipients.Except(okRecipents).ToList();
                }

                // the whitelist workflow ran, and removedd all entries found as white list recipients
                whiteListRecipients = failedRecipients.Except(okRecipents).ToList();
            }

            // the blacklist workflow containts just matches in the recipients
            // but remembers that previously entries where found by whitelist ticket
            // blacklist ticket wins over white ticket - if the recipients email is not known -> invalid
            List<string> knownListRecipients = blackList.Concat(whiteListRecipients).ToList().ToList();

            foreach (string entry in recipients)
            {
                // The Contains check keeps each address only once, even if recipients repeats it.
                if ((knownListRecipients.Exists(x =>
                    entry.ToLower().EndsWith(x.ToLower()))) && !invalidRecipents.Contains(entry))
                {
                    invalidRecipents.Add(entry);
                }
            }

            // The result keeps the order of the recipients list.
            failedRecipients = invalidRecipents;
            log.Debug(string.Format("Failed recipents count: {0}", failedRecipients.Count));

            return failedRecipients;
        }


    }
}
