/*
 * Connects the Outlook mail inspector to the attachment manager side panel (WPFSubpaneHost) and
 * its IsCryptshareActive mode. It switches a mail into that mode, restores the mode for drafts,
 * and steers the send and close events. Nearly every entry point reads the active Inspector, finds
 * the panel through GetForm, and reads or sets flags on the panel's DynamicModelAttachmentManager.
 * Saving a draft stores the panel's attachment paths as a ';'-joined CS4OPROPS property. Reopening
 * that draft reads the property back, removes it and re-adds the files after a short timer. COM
 * objects taken here are released in finally blocks, and failures are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.views.main;
using com.milato.cs4outlook.windows;
using Redemption;
using Tomers.WPF.Localization;
using AddinExpress.MSO;
using AddinExpress.OL;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using BackgroundWorker = System.ComponentModel.BackgroundWorker;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using DoWorkEventArgs = System.ComponentModel.DoWorkEventArgs;
using Exception = System.Exception;
using Inspector = Microsoft.Office.Interop.Outlook.Inspector;
using Marshal = System.Runtime.InteropServices.Marshal;
using MessageBox = System.Windows.MessageBox;
using NLog;
using OlTaskItemState = Microsoft.Office.Interop.Outlook.OlTaskItemState;
using RunWorkerCompletedEventArgs = System.ComponentModel.RunWorkerCompletedEventArgs;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace com.milato.cs4outlook.controllers.attachmentmanager
{
    internal class ControllerMailInspectorStatic
    {
        /// <summary>
        /// Shared by every call of CheckIfMailIsOpenedFromDraftAndWaitForStartup: the first call
        /// creates it and later calls reuse the same instance, so one timer polls for the end of
        /// the add-in start procedure.
        /// </summary>
        private static Timer _checkForDraftTimer;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Upper bound for a full attachment path in IsFilePathTooLong: a path of 256 characters or
        /// more counts as too long. The same number is shown to the user by
        /// ShowFilenameTooLongDialog.
        /// </summary>
        private const int MAX_ATTACHMENT_PATH_CHARS = 255;

        //constructor vars
        private readonly IServerSettingsService _serverSettings;

        #region Konstruktor

        /// <summary>
        /// Only CheckAutomaticCryptshareActivationOnForward reads the injected settings service;
        /// every other member is static and reads its settings from
        /// DynamicDataModelSettings.Instance.
        /// </summary>
        public ControllerMailInspectorStatic(IServerSettingsService serverSettings)
        {
            _serverSettings = serverSettings;
        }

        #endregion

        /// <summary>
        /// Entry point when an inspector opens. If the add-in start procedure has not finished, it
        /// starts the shared one-second timer and returns at once. The draft check then runs from
        /// the first tick after StartProcedureFinished turns true, and that tick stops the timer.
        /// If start-up has already finished, the check runs at once on the caller's thread.
        /// </summary>
        public static void CheckIfMailIsOpenedFromDraftAndWaitForStartup(object inspector, ADXOlFormsCollectionItem formsCollection)
        {
            log.Info("Checking if mail was opened from draft...");

            // Start-up timer to wait for DI startup to succeed
            if (!AddinModule.CurrentInstance.StartProcedureFinished)
            {
                log.Debug("Start procedure is not finished yet. Call method again in one second.");

                _checkForDraftTimer = _checkForDraftTimer ?? new Timer();
                _checkForDraftTimer.Interval = 1000;
                _checkForDraftTimer.Start();
                _checkForDraftTimer.Tick += (sender, args) =>
                {
                    if (!AddinModule.CurrentInstance.StartProcedureFinished)
                        return;

                    log.Debug("Start procedure finished.");

                    log.Trace("Stopping timer.");
                    _checkForDraftTimer.Stop();

                    // The inspector and forms collection captured when the timer was armed are
                    // used here, so the check runs for the window that triggered the wait even if
                    // it runs seconds later.
                    CheckIfMailIsOpenedFromDraft(inspector, formsCollection);
                };
                return;
            }

            CheckIfMailIsOpenedFromDraft(inspector, formsCollection);
        }

        /// <summary>
        /// Rebuilds the panel state of a draft that was saved while IsCryptshareActive was set.
        /// userPropsString is the ';'-joined path list that SaveOlMailItemToDraftsOrDelete wrote
        /// into CS4OPROPS. Each path is validated, and the mode is switched on only if at least one
        /// existing file is left. The panel must already be ready, so this is called from a delayed
        /// timer tick.
        /// </summary>
        private static void RestoreCryptshareDraft(_Inspector olInsp, ADXOlFormsCollectionItem formsCollection, string userPropsString)
        {
            log.Info("Restoring Cryptshare mail from drafts...");

            InspectorSubpaneHost form = GetForm(olInsp as Inspector, formsCollection);

            //delete initialized inspector
            if (olInsp != null)
            {
                log.Trace("Releasing _Inspector object...");
                // The inspector is released right after the form has been looked up; the rest of
                // the method works only through the form and its WPFSubpaneHost.
                Marshal.ReleaseComObject(olInsp);
            }

            //check if form was removed in the meantime
            if (form == null)
            {
                log.Warn("form is null! Procedure will be aborted.");
                return;
            }

            WPFSubpaneHost wpfSubPaneHost = form.WPFSubPaneHost;

            //skip if host was removed in the meantime
            if (wpfSubPaneHost == null)
            {
                log.Warn("wpfSubPaneHost is null. Procedure will be aborted.");
                return;
            }

            log.Trace("Splitting paths string and create List object...");
            // For example, "C:\a.txt;;C:\b.txt" splits into three entries, and the empty middle
            // entry is dropped in the loop below.
            List<string> userPropsPaths = new List<string>(userPropsString.Split(';'));
            log.Debug("Iterating trough all paths...");
            for (int i = 0; i < userPropsPaths.Count; i++)
            {
                //check if null or empty
                if (string.IsNullOrEmpty(userPropsPaths[i]))
                {
                    log.Trace("Path is null or empty and will be removed from the list.");
                    // After RemoveAt the next entry shifts into index i, so i is stepped back to
                    // look at that same index again on the next pass. Without this, the entry
                    // after a removed one would be skipped.
                    userPropsPaths.RemoveAt(i);
                    i--;
                }
                else if (File.Exists(userPropsPaths[i]))
                {
                    log.Trace($"Path {userPropsPaths[i]} exists.");

                    //check if path is too long
                    if (IsFilePathTooLong(userPropsPaths[i]))
                    {
                        log.Warn("Path is too long! Operation will be aborted.");
                        // A single path that is too long stops the whole restore: no file is added
                        // and the mode is not switched on.
                        ShowFilenameTooLongDialog(userPropsPaths[i]);
                        return;
                    }

                    FileInfo fileInfo = new FileInfo(userPropsPaths[i]);

                    //check if file is encrypted message name
                    log.Trace($"Checking if {userPropsPaths[i]} is encrypted message...");
                    // A file named like the encrypted message itself may not be re-attached; the
                    // user is told and the restore stops without switching the mode on.
                    if (AttachmentNameIsEncryptedMessageName(fileInfo.Name))
                    {
                        log.Trace("Creating object of WindowInfo...");
                        WindowInfo info = new WindowInfo(string.Format(LanguageDictionary.Current.Translate<string>("InfoWindowEncryptedMessageFileForbiddenText", "Text"), fileInfo.Name));

                        log.Trace("Showing WindowInfo and abort operation...");
                        info.ShowDialog();
                        return;
                    }
                }
                else
                {
                    log.Debug($"Path {userPropsPaths[i]} does not exist and will be removed from the list.");

                    // A missing file is reported to the user unless it is the generated
                    // encrypted_message.eml under a Temp\CS4O-Temp\ folder. For example,
                    // ...\Temp\CS4O-Temp\x\encrypted_message.eml is dropped quietly, while a
                    // missing C:\docs\a.pdf shows the warning. Either way the entry is removed.
                    if (!userPropsPaths[i].Contains("Temp\\CS4O-Temp\\") || !userPropsPaths[i].EndsWith("encrypted_message.eml"))
                    {
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("AttachmentManagerFileNotFound", "Text") + "\n" + userPropsPaths[i], LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"));
                    }

                    userPropsPaths.RemoveAt(i);
                    i--;
                }
            }

            //don't execute any command if file names are empty
            if (userPropsPaths.Count == 0)
            {
                log.Debug("Paths count is zero. Operation will be aborted.");
                return;
            }


            log.Debug("Setting responsible inspector in WPFSubpaneHost...");
            // The order matters. The panel is first bound to this form, then the controller is
            // triggered, then IsCryptshareActive is set, and only then are the stored files added,
            // so they land in the manager of the panel that was just activated.
            wpfSubPaneHost.SetResponsibleInspector(form);

            log.Debug("Triggering SendWithCryptshareButtonPressed programatically...");
            wpfSubPaneHost.ControllerMailInspector.SendWithCryptshareButtonPressed(formsCollection, form);

            log.Trace("Setting Cryptshare IsCryptshareActive to true...");
            wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = true;

            foreach (string path in userPropsPaths)
            {
                log.Trace($"Adding {path} to DynamicModelAttachmentManager...");
                wpfSubPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(path));
            }
        }

        /// <summary>
        /// Decides whether the item opened in an inspector is a draft saved in IsCryptshareActive
        /// mode. It does this by reading the CS4OPROPS user property. Non-mail items and mails
        /// without the property return quietly, and any exception is logged.
        /// </summary>
        private static void CheckIfMailIsOpenedFromDraft(object inspector, ADXOlFormsCollectionItem formsCollection)
        {
            log.Info("Checking if opened mail is a draft...");

            _Inspector olInsp = null;
            MailItem olMail = null;

            try
            {
                //verify _Inspector type
                olInsp = (_Inspector)inspector;
                if (olInsp == null)
                    throw new MailboxException("Could not obtain Outlook mail inspector.");

                //verify MailItem object
                object currentItem = olInsp.CurrentItem;
                if (currentItem == null)
                    throw new MailboxException("Could not obtain Outlook mail inspectors current item.");

                //verify if is MailITem
                if (!(currentItem is MailItem))
                {
                    log.Debug("Current item is not a mail. Peration will be aborted.");
                    return;
                }

                //cast to MailItem
                olMail = currentItem as MailItem;

                //check for key values in CS4OPROPS
                string userPropsString = EmailDataHelper.GetCS4OPROPS<string>(olMail, "CS4OPROPS");
                if (string.IsNullOrEmpty(userPropsString))
                {
                    log.Debug($"{userPropsString} is empty. Because of this, the mail is not a Cryptshare mail which was opened from the draft.");
                    return;
                }

                // The property is removed before the restore is scheduled, so reopening the same
                // item later does not restore the attachment list a second time.
                EmailDataHelper.RemoveCS4OPROPS(olMail.EntryID);

                Marshal.ReleaseComObject(olMail);

                // A 500 ms single-shot delay gives the inspector time to build its side panel
                // before RestoreCryptshareDraft looks it up. The Stop in the finally block makes
                // the tick run once, even when the restore throws.
                Timer timer = new Timer { Interval = 500 };
                timer.Start();
                log.Debug($"Starting delay timer with an interval of {timer.Interval} to restore Cryptsare session from draft...");
                timer.Tick += (t, args) =>
                {
                    log.Debug("Timer executed.");

                    try
                    {
                        RestoreCryptshareDraft(olInsp, formsCollection, userPropsString);
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Failed to restore Cryptshare session from email draft!");
                    }
                    finally
                    {
                        timer.Stop();
                    }
                };
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to open mail from draft!");
            }
        }

        /// <summary>
        /// Handler for closing an inspector. It only acts when the panel has IsCryptshareActive
        /// set. For a transfer not yet sent it asks Yes/No/Cancel. Yes keeps the draft and stores
        /// the panel's attachment paths in CS4OPROPS for RestoreCryptshareDraft. No deletes the
        /// temp folder and the mail and discards the item. Cancel sets e.Cancel so the inspector
        /// stays open. For an already sent transfer only the temp folder is removed.
        /// </summary>
        public static void SaveOlMailItemToDraftsOrDelete(ADXOlFormsCollectionItem formsCollection, ADXCancelEventArgs e)
        {
            log.Info("Saving Outlook mail item to the drafts folder or delete...");

            Inspector ins = null;
            object currentItem = null;
            MailItem mailItem = null;

            try
            {
                log.Trace("Trying to get the active Inspector...");
                ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                currentItem = ins.CurrentItem;

                if (!(currentItem is MailItem))
                {
                    log.Debug("The item is not an email. Operation will be aborted.");
                    return;
                }

                mailItem = currentItem as MailItem;

                InspectorSubpaneHost subPaneHost = GetForm(ins, formsCollection);

                if (subPaneHost == null)
                {
                    log.Info("The form is null. Cryptshare is not available. Operation will be aborted.");
                    return;
                }

                WPFSubpaneHost wpfSubPaneHost = subPaneHost.WPFSubPaneHost;

                // if Cryptshare is not activated stop method 
                if (wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                {
                    log.Debug("Cryptshare is active.");

                    if (!wpfSubPaneHost.DynamicModelAttachmentManager.IsSent)
                    {
                        log.Info("Asking user if email should save to draft or should be deleted...");
                        MessageBoxResult result = MessageBox.Show(LanguageDictionary.Current.Translate<string>("AttachmentManagerSaveToDraftsBox", "Text"), LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.YesNoCancel);

                        log.Info($"User result is: {result}.");
                        switch (result)
                        {
                            case MessageBoxResult.Yes:
                                // Changed behaviour, as in some circumstances Outlook deletes the email and won't create a new one
                                var mailBody = mailItem.Body;
                                mailItem.Body = mailBody;

                                // The attachment list is joined with ';', the same separator
                                // RestoreCryptshareDraft splits on, so the paths can be rebuilt
                                // one by one when the draft is reopened.
                                EmailDataHelper.AddCS4OPROPS(mailItem, "CS4OPROPS", wpfSubPaneHost.DynamicModelAttachmentManager.Attachments.GetDelimitedList(';'));
                                break;
                            case MessageBoxResult.No:
                                // The temp folder and the stored item are both found by EntryID,
                                // so they are removed before Close discards the open item.
                                ControllerSystemIOStatic.DeleteTempFolder(mailItem.EntryID);
                                RedemptionHelper.DeleteMailItem(mailItem.EntryID);

                                mailItem.Close(OlInspectorClose.olDiscard);
                                break;
                            default:
                                e.Cancel = true;
                                break;
                        }
                    }
                    else
                    {
                        log.Debug("Deleting temp folder, because transfer was already sent.");

                        // A mail that was never saved has no EntryID, so there is no temp folder
                        // to find and the method leaves at once.
                        if (mailItem.EntryID == null)
                            return;
                      
                        ControllerSystemIOStatic.DeleteTempFolder(mailItem.EntryID);

                        //prevent attachment lost if invalidate was clicked
                        if (wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                            return;

                        MessageBoxResult result = MessageBox.Show(LanguageDictionary.Current.Translate<string>("AttachmentManagerSaveToDraftsBox", "Text"), LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.YesNoCancel);

                        //delete mail after invalidate button was clicked by user
                        if (result == MessageBoxResult.No)
                            RedemptionHelper.DeleteMailItem(mailItem.EntryID);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to save OlMailItem to drafts or delete!");
            }
            finally
            {
                if(mailItem != null)
                    Marshal.ReleaseComObject(mailItem);

                if (currentItem != null)
                    Marshal.ReleaseComObject(currentItem);

                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }
        }
        
        /// <summary>
        /// Switches the current mail into IsCryptshareActive mode. It stops without a change when
        /// the session is offline, cached offline or disconnected, when the body is Rich Text, when
        /// the attachment export returns null, or when the start conditions block. Otherwise it
        /// moves the mail's attachments into the panel, activates the panel and strips the
        /// attachments from the mail. If no Explorer is active, it shows a note and saves the mail
        /// instead.
        /// </summary>
        public static void SendWithCryptshareButtonPressed(ADXOlFormsCollectionItem formsCollection, InspectorSubpaneHost currForm = null)
        {
            log.Info("Sending with Cryptshare triggered...");

            MailItem mailItem = null;
            Explorer explorer = null;
            Inspector ins = null;

            try
            {
                log.Trace("Trying to get the active Explorer...");
                explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();

                if (explorer != null)
                {
                    log.Debug("Checking if Outlook is offline or disconnected...");
                    if (explorer.Session.ExchangeConnectionMode == OlExchangeConnectionMode.olOffline ||
                        explorer.Session.ExchangeConnectionMode == OlExchangeConnectionMode.olCachedOffline ||
                        explorer.Session.ExchangeConnectionMode == OlExchangeConnectionMode.olDisconnected)
                    {
                        log.Warn("Showing warning message to user, because Outlook is offline or disconnected...");
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("NoConnectionMsgBox", "Text"), LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    log.Trace("Trying to get the active Inspector...");
                    ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();

                    // Der aktuellen MailItem
                    mailItem = ins.GetOutlookMailItem();
                    Args.AsRequired(mailItem, "olMailItem");
                    
                    // Abbrechen, falls sich die Email im RichtText-Format befindet
                    if (mailItem.BodyFormat == OlBodyFormat.olFormatRichText)
                    {
                        log.Warn("Showing warning message to user, because email format is 'Rich Text'. The operation will be aborted.");
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("RtfWarningMsgBox", "Text"), LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // Das gesuchte Form
                    InspectorSubpaneHost form = currForm ?? GetForm(ins, formsCollection);

                    // The attachments are saved to temp files first, and each tuple's Item1 path
                    // is what gets handed to the panel. The originals are removed from the mail
                    // only at the end, after the panel is active, so the files are never only
                    // inside the mail when it is stripped.
                    List<Tuple<string, string, int>> attachments = RedemptionHelper.GetEmailAttachmentsAndSaveToTemp(mailItem, form);
                    if (attachments == null)
                    {
                        log.Debug("attachments are null. Operation will be aborted.");
                        return;
                    }

                    WPFSubpaneHost wpfSubPaneHost = form.WPFSubPaneHost;

                    // ??esetzte Bedingungen f??er das Cryptshare-Plugin(black/white-list) abfragen
                    if (wpfSubPaneHost.ControllerMailInspector.StartConditionList != null)
                    {
                        log.Info("Checking for StartConditionList...");
                        // CryptshareHasToStayDeactivated is read only when a StartConditionList
                        // exists. A true Condition shows its dialog and ends the activation before
                        // any attachment is added.
                        var res = wpfSubPaneHost.ControllerMailInspector.CryptshareHasToStayDeactivated;

                        if (res.Condition)
                        {
                            log.Warn("Showing WindowConditionDialog and aborting operation...");
                            WindowConditionDialog wndWarning = new WindowConditionDialog(res);
                            wndWarning.ShowDialog();
                            return;
                        }
                    }

                    //check if file name is unique
                    //if file name is not unique remove all attachments and abort to prevent issues
                    log.Debug("Checking if if attachment file names are unique...");
                    bool startCryptshareSidebar = true;
                    foreach (var att in attachments)
                    {
                        log.Debug($"Trying to add attachment ({att.Item1}) to Attachments...");
                        // AttachmentAdd returns false for a file it will not take, for example a
                        // name that is not unique. One false result is enough to turn the flag
                        // off, but the loop still tries every remaining file.
                        bool ret = wpfSubPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(att.Item1));

                        if (ret) continue;

                        log.Debug("Attachment could not be added. startCsSidebar will be set to false.");
                        startCryptshareSidebar = false;
                    }

                    // The summed FileSize values are divided twice by 1024, so 5,242,880 gives 5.
                    // If an add failed and that total is below the
                    // forceCryptshareAttachmentSizeMin setting for the current SMTP address, every
                    // entry is cleared and the mail keeps its own attachments. At or above the
                    // minimum, the activation goes on even with the failed files.
                    if (!startCryptshareSidebar && wpfSubPaneHost.DynamicModelAttachmentManager.Attachments.Select(x => x.FileSize).Sum() / 1024 / 1024 < DynamicDataModelSettings.Instance.GetDictValue<int>(EmailDataHelper.GetCurrentUserSmtpAddress(), "forceCryptshareAttachmentSizeMin"))
                    {
                        log.Warn("Clearing list of attachments because startCsSidebar is false and sum of attachment size is below forceCryptshareAttachmentSizeMin. Operation will be aborted.");
                        wpfSubPaneHost.DynamicModelAttachmentManager.Attachments.Clear();
                        return;
                    }

                    wpfSubPaneHost.SetResponsibleInspector(form);
                    wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = true;
                    wpfSubPaneHost.ControllerMailInspector.SendWithCryptshareButtonPressed(formsCollection, form);
                    
                    // The mail item is read again from ins.CurrentItem here rather than using
                    // mailItem. The attachments tuple list tells EmailDataHelper which attachments
                    // to remove.
                    EmailDataHelper.RemoveAllAttachments(ins.CurrentItem as MailItem, attachments);
                }
                else
                {
                    log.Info("Showing simple MAPI warning to user...");
                    MessageBox.Show(LanguageDictionary.Current.Translate<string>("SimpleMapiMsgBox", "Text"), LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Information);

                    // With no Explorer the connection mode cannot be read, so the user only gets
                    // the note, and the open mail is saved as it stands.
                    ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                    mailItem = ins.CurrentItem as MailItem;
                    mailItem.Save();
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to Send with Cryptshare button pressed!");
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);

                if (explorer != null)
                    Marshal.ReleaseComObject(explorer);

                if (mailItem != null)
                    Marshal.ReleaseComObject(mailItem);
            }
        }

        /// <summary>
        /// For some operations like replace attachment the cryptshare panel has to be hid before executed. After the operations were done, the panel is visible again. In this case the current sequence has to be checked again without hiding the panel.
        /// 
        /// Example: automatic cryptshare activation by attachment size.
        /// </summary>
        public static void CheckSequenceAgainWithoutHidePanel(ADXOlFormsCollectionItem formsCollection, InspectorSubpaneHost currForm = null)
        {
            // The stored form is used when one is given. Otherwise the form is looked up from the
            // active inspector, and the method returns quietly if none is found.
            log.Info("Checking sequence again without hiding the side panel...");

            Inspector ins = null;

            try
            {
                log.Trace("Trying to get the active Inspector...");
                ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();

                InspectorSubpaneHost form = currForm;

                // find the instance of the master form?
                if (form == null)
                    form = GetForm(ins, formsCollection);

                // exit if masterForm is not found
                if (form == null)
                    return;

                WPFSubpaneHost wpfSubPaneHost = form.WPFSubPaneHost;

                // ??berpr??fen, ob das Cryptshare-Plugin aktiviert ist
                if (wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                    wpfSubPaneHost.ControllerMailInspector.SendWithCryptshareButtonPressed(formsCollection, form, false);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to check sequence again without hide panel!");
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }
        }

        /// <summary>
        /// Handler for the Outlook send event. It first applies the selected classification: the
        /// X-header, plus a forced-selection check that cancels the send. If IsCryptshareActive is
        /// set, it cancels the normal send and hands over to the panel controller. Otherwise it
        /// runs the classification rules, subject prefix and suffix, category and revocation-notice
        /// handling. Any exception is passed to ProcessException and cancels the send, so a failing
        /// check never lets the mail go out.
        /// </summary>
        public static void SendButtonPressed(ADXOlFormsCollectionItem formsCollection, ADXOlItemSendEventArgs e)
        {
            log.Info("Outlook send button is pressed by user in mail inspector...");

            Inspector ins = null;

            try
            {
                log.Trace("Trying to get the active Inspector...");
                ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                if (ins == null)
                {
                    log.Warn("Inspector is null. Operation will be aborted.");
                    return;
                }

                if (!(ins.CurrentItem is Microsoft.Office.Interop.Outlook.MailItem))
                {
                    log.Warn("Item is not a mail item. Operation will be aborted.");
                    return;
                }

                InspectorSubpaneHost form = GetForm(ins, formsCollection);
                if (form == null)
                {
                    log.Warn("form is null. Operation will be aborted.");
                    return;
                }

                log.Debug("Checking for classifications available...");
                if (PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive && PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList != null)
                {
                    log.Debug("Adding classification to email header...");

                    // The header is written only when both its name and its value are set. A
                    // failure here is only logged, so the rest of the send checks still run.
                    if (!string.IsNullOrEmpty(PersistentDataModelEmailClassification.Instance.SelectedClassification.HeaderName) &&
                        !string.IsNullOrEmpty(PersistentDataModelEmailClassification.Instance.SelectedClassification.HeaderValue))
                    {
                        try
                        {
                            Microsoft.Office.Interop.Outlook.MailItem olMailItem = ins.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                            RedemptionHelper.AddXHeaderToOlMailItem(olMailItem, PersistentDataModelEmailClassification.Instance.SelectedClassification.HeaderName,
                                PersistentDataModelEmailClassification.Instance.SelectedClassification.HeaderValue);
                        }
                        catch (Exception exception)
                        {
                            log.Warn(exception, "Failed to set classification header!");
                        }
                    }

                    log.Debug("Checking if classification has to be selected to proceed...");
                    // With ForceSelection on, a ColorId of 0 or below counts as no classification
                    // chosen, and the send is cancelled until the user picks one.
                    if (PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ForceSelection && PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId <= 0)
                    {
                        log.Warn("Showing MessageBox to user to select classification to proceed. Operation will be aborted.");
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("ClassificationSelectionForcedMsg", "Text"),
                            LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);

                        e.Cancel = true;
                        return;
                    }
                }

                WPFSubpaneHost wpfSubPaneHost = form.WPFSubPaneHost;

                // ??berpr??fen, ob das Cryptshare-Plugin aktiviert ist
                if (wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                {
                    log.Info("Because Cryptshare is active, the event will be intercepted and SendWithCryptshareButtonPressed will be triggered.");
                    wpfSubPaneHost.ControllerMailInspector.SendWithCryptshareButtonPressed(formsCollection, form);
                    
                    // The normal Outlook send is always cancelled in this mode; the panel
                    // controller takes over the sending.
                    e.Cancel = true;
                }
                else
                {
                    log.Info("Checking classifications, even Cryptshare is not active...");
                    // With the classification feature off, or no active list, the only check left
                    // is for a revocation notice. Such a notice is cancelled as a normal send and
                    // sent again through HandleSendRevocationNotification; any other mail goes out
                    // unchanged.
                    if (!PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive || PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList == null)
                    {
                        log.Debug("Checking if mail is revocation email...");
                        Microsoft.Office.Interop.Outlook.MailItem olMailObj = e.Item as Microsoft.Office.Interop.Outlook.MailItem;
                        if (olMailObj != null && olMailObj.IsRevocationNotification())
                        {
                            log.Warn("Mail item is revocation mail. Cancel event and aborting Operation.");
                            e.Cancel = true;
                            HandleSendRevocationNotification((Microsoft.Office.Interop.Outlook.MailItem) e.Item);
                        }

                        return;
                    }

                    Microsoft.Office.Interop.Outlook.MailItem olMailObj2 = ins.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
                    Args.AsRequired(olMailObj2, "olMailItem");

                    // The ID "none" means no classification info is written to the message; every
                    // other ID is written through its RDO mail object.
                    if (PersistentDataModelEmailClassification.Instance.SelectedClassification.ID != "none")
                        RedemptionHelper.AddSelectedClassificationInfoToEmail(olMailObj2.GetRDOmailFromOutlookMail(), PersistentDataModelEmailClassification.Instance.SelectedClassification);

                    // For example, prefix "[C] " and subject "Report" give "[C] Report". A null
                    // prefix or suffix adds nothing. The subject is changed only where the send goes
                    // on below, so a send cancelled by the list check or a dialog leaves it as it was.
                    Action addSubjectPrefixAndSuffix = () =>
                    {
                        log.Debug("Appending subject suffix and prefix if not empty...");
                        //classification prefix and suffix
                        olMailObj2.Subject = (PersistentDataModelEmailClassification.Instance.SelectedClassification.SubjectPrefix != null
                            ? PersistentDataModelEmailClassification.Instance.SelectedClassification.SubjectPrefix
                            : "") + olMailObj2.Subject +
                                             (PersistentDataModelEmailClassification.Instance.SelectedClassification.SubjectSuffix != null
                                                 ? PersistentDataModelEmailClassification.Instance.SelectedClassification.SubjectSuffix
                                                 : "");
                    };

                    log.Debug("Checking for selected classification...");
                    // Cases traced: UseCryptshare false with ColorId -1 enters this branch because
                    // ColorId != 0, and ColorId 2 enters it by the second test. UseCryptshare true
                    // with ColorId 0 falls to the error box, which cancels the send. UseCryptshare
                    // false with ColorId 0 only gets the prefix and suffix.
                    if ((PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare == false &&
                         PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId != 0) || (PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId >= 1))
                    {
                        log.Debug("Checking for for black and white listing...");
                        // A true result cancels the send. In that case the subject, category and
                        // recipients are left as they were, except when the user has already
                        // agreed to remove recipients.
                        if (CheckForBlackAndWhiteListRestriction(olMailObj2, PersistentDataModelEmailClassification.Instance.SelectedClassification))
                        {
                            log.Warn("Operation will be aborted because of black and white list check.");
                            e.Cancel = true;
                            return;
                        }

                        MessageBoxResult result = MessageBoxResult.OK;

                        log.Debug("Checking if classification hint has to be shown before mail sending...");
                        if (PersistentDataModelEmailClassification.Instance.SelectedClassification.ShowInfoText == true)
                        {
                            log.Info("Showing classification message box which have to be accepted by the user...");
                            result = MessageBox.Show(PersistentDataModelEmailClassification.Instance.SelectedClassification.DescriptionText,
                                                      PersistentDataModelEmailClassification.Instance.SelectedClassification.Label,
                                                      MessageBoxButton.OKCancel,
                                                      MessageBoxImage.Information);

                            log.Debug($"Result is: {result}");
                        }

                        if (result == MessageBoxResult.OK)
                        {
                            addSubjectPrefixAndSuffix();

                            // The category index passed is ColorId minus one, so ColorId 3 is
                            // passed as 2.
                            EmailDataHelper.SetCategory(PersistentDataModelEmailClassification.Instance.SelectedClassification.Label, PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId - 1, ins.CurrentItem);

                            Microsoft.Office.Interop.Outlook.MailItem mailItem = e.Item as Microsoft.Office.Interop.Outlook.MailItem;
                            // A revocation notice is checked only after the subject and category
                            // were applied, so the copy built by HandleSendRevocationNotification
                            // is made from the updated item.
                            if (mailItem != null && mailItem.IsRevocationNotification())
                            {
                                log.Warn("Item is revocation mail.");
                                e.Cancel = true;
                                HandleSendRevocationNotification(mailItem);
                            }

                        }
                        else
                        {
                            log.Warn("Send process was canceled by the user.");
                            e.Cancel = true;
                        }
                    }
                    else if (PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare == true)
                    {
                        log.Info("Showing warning message box to encourage the user to select a classification...");
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("ClassificationSelectionErrorMsg", "Text"),
                            LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        e.Cancel = true;
                    }
                    else
                        addSubjectPrefixAndSuffix();
                }
            }
            catch (Exception exception)
            {
                ControllerExceptionsStatic.ProcessException(exception, "The sending process was cancelled! Please have a look at the exceptions details.");
                e.Cancel = true;
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }
        }

        /// <summary>
        ///     Checks if an mail item is breaking the rules of the black and white listing, configured by a specific email classification.
        /// </summary>
        /// <param name="olMailItem"></param>
        /// <param name="emailClassificationSettingsObj"></param>
        /// <returns></returns>
        private static bool CheckForBlackAndWhiteListRestriction(Microsoft.Office.Interop.Outlook.MailItem olMailItem, EmailClassificationSettingsObj emailClassificationSettingsObj)
        {
            log.Info("Checking black and white list restrictions...");

            List<string> whiteList = emailClassificationSettingsObj.RecipientWhiteList;
            List<string> blackList = emailClassificationSettingsObj.RecipientBlackList;

            if ((whiteList == null || whiteList.Count <= 0) && (blackList == null || blackList.Count <= 0))
            {
                log.Debug("Both lists (white and black) have no entries.");
                return false;
            }

            // get recipients with index
            List<Tuple<int, string>> mailRecipientList = EmailDataHelper.GetListOfRecipient(olMailItem);
            if (mailRecipientList == null || mailRecipientList.Count <= 0)
            {
                log.Warn("There are no recipients to apply black and white list rules.");
                return false;
            }

            log.Debug("Checking recipient against black and white list...");
            List<string> failedRecipients = ControllerEmailClassificationStatic.GetFaildRecipients(mailRecipientList.Select(x => x.Item2).ToList(), whiteList, blackList);
            // Recipients are matched by their address string, so two recipients with the same
            // address pass or fail together.
            List<Tuple<int, string>> passedRecipient = mailRecipientList.Where(x => !failedRecipients.Contains(x.Item2)).ToList();

            if (failedRecipients == null || failedRecipients.Count <= 0)
            {
                log.Debug("No recipients do violate the black and white list.");
                return false;
            }

            // All recipients vailated black and white list... show message and retrun true to set send process to cancel
            if ((mailRecipientList.Count - failedRecipients.Count) <= 0)
            {
                log.Warn("All recipients failed to pass the black and white list!");
                log.Debug("Showing message box to inform user that all recipients are violating the black and white list...");

                MessageBox.Show(string.Format(LanguageDictionary.Current.Translate<string>("FailedAllRecipientDueClassification", "Text"), emailClassificationSettingsObj.Label) + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, failedRecipients),
                                 LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
                return true;
            }

            log.Warn("Some recipients have failed to pass the black and white list.");
            log.Debug("Showing message box if failed recipients should be removed...");

            // Ask user to remove violated recipients
            MessageBoxResult result = MessageBox.Show(
                string.Format(LanguageDictionary.Current.Translate<string>("FailedRecipientDueClassification", "Text"), emailClassificationSettingsObj.Label) + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, failedRecipients),
                LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning);

            log.Debug($"User result is: {result}");

            if (result == MessageBoxResult.OK)
            {
                // remove violating recipients at this place
                try
                {
                    EmailDataHelper.RemoveListOfRecipient(olMailItem, passedRecipient);
                }
                catch (Exception e)
                {
                    ControllerExceptionsStatic.ProcessException(e,
                        "Something went wrong while trying to delete the recipient. Action was aborted.");
                    return true;
                }

                return false;
            }
            else { return true; }
        }

        /// <summary>
        /// Removes one entry from the panel of the active inspector. The form is found through the
        /// add-in's own mail-inspector forms collection, so it always acts on the window in front.
        /// If no panel is found, the null access throws, and the error is logged.
        /// </summary>
        public static void RemoveSingleAttachmentFromAttachmentManager(AttachmentObj attObj)
        {
            log.Info("Removing single attachment from Attachment-Manager...");

            Inspector ins = null;

            try
            {

                log.Trace("Trying to get the active Inspector...");
                ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();

                WPFSubpaneHost wpfSubPaneHost = GetSubpaneHost(ins, AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);

                log.Trace($"Removing attachment ({attObj.FileName}) from Attachments...");
                wpfSubPaneHost.DynamicModelAttachmentManager.Attachments.Remove(attObj);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to remove single attachment from attachmentmanager!");
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }
        }

        /// <summary>
        /// handles the sending process for revocation notification mails triggered by the user
        /// </summary>
        /// <param name="mail">the notification mail to send</param>
        private static void HandleSendRevocationNotification(Microsoft.Office.Interop.Outlook.MailItem mail)
        {
            log.Info("Handling revocation notification email...");

            Args.AsRequired(mail, "mail");
            // The mail is saved first, so that its header and its RDO view, which are read next,
            // match what the user wrote.
            mail.Save();

            log.Debug("Trying to get the tracking ID via the email header...");
            string trackingId = mail.GetMimeHeader(TransferRevocationNotification.TrackingIdHeaderKey);

            log.Debug($"Trying to get TransferUploadInfoObj via the given tracking ID ({trackingId})...");
            TransferUploadInfoObj transferUpload = AddinModule.CurrentInstance.TransferManagerService.GetUploadItemByTrackingId(trackingId);

            List<string> fileNames = new List<string>();
            // File names appear in the notice only when the upload asked for it; otherwise an
            // empty list goes to the template.
            if (transferUpload.ShowFileNamesInNotificationEmail)
            {
                log.Debug("Filling list with file names to show in recipient mail...");
                fileNames = transferUpload.FileList.Select(file => file.FileName).ToList();
            }

            RDOMail rdoMail = RedemptionHelper.GetRDOmailFromOutlookMail(mail);

            TransferRevocationReplacement replacement = new TransferRevocationReplacement(
                transferUpload.ServerUrl, rdoMail.Subject, trackingId, rdoMail.HTMLBody, transferUpload.RecipientsTO, transferUpload.RecipientsCC, fileNames);

            string htmlBody = AddinModule.CurrentInstance.TemplateService.RequestTransferRevocationTemplate(replacement,
                CultureInfo.GetCultureInfo(transferUpload.RecipientLanguage), Cryptshare.API.EmailFormat.HTML);

            //create new IPM.Note item in drafts
            RDOMail rdoMailCopy = RedemptionHelper.GetRDOSession().GetDefaultFolder(rdoDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            Args.AsRequired(rdoMailCopy, "rdoMailCopy");

            log.Trace("Copying mail...");
            // CopyTo carries the subject, recipients and other content into the new draft. The
            // template HTML then replaces only the body.
            rdoMail.CopyTo(rdoMailCopy);

            log.Trace("Applying template to mail copy...");
            rdoMailCopy.HTMLBody = htmlBody;

            //resolve all recipients
            log.Trace("Resolving all recipients...");
            bool? resolveOk = rdoMailCopy.Recipients.ResolveAll(true);
            if (resolveOk != true)
            {
                throw new MailboxException("Failed to resolve all recipients! Please make sure to manually resolve the recipients and perform the action again.");
            }

            //send mail (will be in outbox and will be closed automatically)
            log.Trace("Sending mail...");
            rdoMailCopy.Send();

            Microsoft.Office.Interop.Outlook.NameSpace mapiNamespace = null;

            try
            {
                mapiNamespace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");

                log.Info("Executting Send And Receive...");
                mapiNamespace.SendAndReceive(false);
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to send and receive the outbox!");
                throw new MailboxException(LanguageDictionary.Current.Translate<string>("ExceptionDescriptionSendAndReceive", "Text"), e);
            }
            finally
            {
                if (mapiNamespace != null)
                    Marshal.ReleaseComObject(mapiNamespace);
            }

            // close the revocation email in the background, so we have time to execute the send and receive command
            log.Trace("Creating a BackgorundWorker thread to close the mail...");
            // The user's mail is closed on a background worker after the send has started. It is
            // released only in RunWorkerCompleted, so the close has finished, or its error has
            // been logged, before the COM reference is let go.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => mail.Close(OlInspectorClose.olDiscard);
            worker.RunWorkerCompleted += (sender, args) =>
            {
                if (args.Error != null)
                    log.Error(args.Error, "Failed to close the revocation email during the send process.");

                Marshal.ReleaseComObject(mail);
            };

            log.Trace("Running close thread...");
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Case-insensitive exact match against the reserved file names in
        /// ConstantsModel.CONFIDENTIAL_MESSAGE_NAMING. The name must be a bare file name with no
        /// folder, because a full path never matches.
        /// </summary>
        public static bool AttachmentNameIsEncryptedMessageName(string attachmentFileName)
        {
            log.Trace($"Checking if attachment is encrypted message ({attachmentFileName})...");
            log.Trace($"Result is: {ConstantsModel.CONFIDENTIAL_MESSAGE_NAMING.Contains(attachmentFileName, StringComparer.OrdinalIgnoreCase)}");

            return ConstantsModel.CONFIDENTIAL_MESSAGE_NAMING.Contains(attachmentFileName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Activates the mode for a forwarded mail still in edit mode. With hasSensitiveData set,
        /// the size threshold is skipped and the mode is always activated. Otherwise the
        /// forceCryptshareAttachmentSizeMin value from the injected settings is compared with the
        /// attachment size in megabytes. A negative threshold turns the size rule off. Errors are
        /// logged and never thrown.
        /// </summary>
        public void CheckAutomaticCryptshareActivationOnForward(Microsoft.Office.Interop.Outlook.MailItem olMailItem, bool hasSensitiveData)
        {
            try
            {
                log.Trace("Checking automatic Cryptshare activation on forward...");

                try
                {
                    if (olMailItem == null)
                        throw new MailboxException("Mail item is null.");

                    // check if mail is in edit mode
                    if (olMailItem.Sent)
                    {
                        log.Debug("Check canceled because mail is not in 'edit' mode.");
                        return;
                    }

                    string smtpAddress = EmailDataHelper.GetCurrentUserSmtpAddress();
                    // When the current user address is not a valid SMTP address, it is resolved
                    // through the Outlook object model before it is used as the settings key.
                    if (!StringHelper.IsValidSmtpAddress(smtpAddress))
                        smtpAddress = ResolveAddressHelper.GetSMTPAddressViaOutlookObjectModel(smtpAddress);

                    double threshold = 0;

                    //do not request threshold if identified due to sensitive data
                    if (!hasSensitiveData)
                    {
                        log.Debug("Request threshold for activating Cryptshare automatically...");
                        threshold = _serverSettings.GetDictValue<int>(smtpAddress, "forceCryptshareAttachmentSizeMin");
                        log.Trace($"Result is: {threshold}");
                    }

                    if (threshold >= 0 || hasSensitiveData)
                    {
                        double totalAttachmentSize = 0;
                        if (!hasSensitiveData)
                            totalAttachmentSize = olMailItem.GetEmailAttachmentSizeMegabyte();

                        // The comparison is strict. With a threshold of 10, attachments of 12.5 MB
                        // activate the mode, while exactly 10 MB do not. A threshold of 0
                        // activates it for any attachment size above zero.
                        if (totalAttachmentSize > threshold || hasSensitiveData)
                        {
                            log.Trace("Activated Cryptshare by threshold (forceCryptshareAttachmentSizeMin).");
                            SendWithCryptshareButtonPressed(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);
                        }
                        else
                        {
                            log.Trace("Cryptshare was not activated by threshold.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failed to check automatic Cryptshare activation on forward!");
                }

                log.Trace("Finished to check automatic Cryptshare activation on forward!");
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check automatic Cryptshare activation on forward!");
            }
        }

        /// <summary>
        /// This methods checks if the Cryptshare Sidebar has to be activated when an attachment is dropped into the mail.
        /// If the rules indicate an activation of the sidebar, the method triggers it.
        /// </summary>
        /// <param name="olAttachment"></param>
        /// <param name="form"></param>
        /// <returns></returns>
        public static bool CheckAutomaticCryptshareActivationOnAttachmentDrop(Microsoft.Office.Interop.Outlook.Attachment olAttachment, InspectorSubpaneHost form)
        {
            log.Info("Checking if Cryptshare has to be activated due to thresholds when attachment is dropped to the mail...");

            Inspector ins = null;
            bool activated = false;

            try
            {
                log.Trace("Started to check automatic Cryptshare activation on attachment drop...");

                string smtpAddress = EmailDataHelper.GetCurrentUserSmtpAddress();
                int threshold = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "forceCryptshareAttachmentSizeMin");
                if (threshold >= 0)
                {
                    ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();

                    // Summiert gr????e der Attachments bereits zusammen
                    double totalAttachmentSize = (ins.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem).GetEmailAttachmentSizeMegabyte();

                    if (totalAttachmentSize > threshold)
                    {
                        log.Trace($"Activated Cryptshare by threshold ({threshold}).");
                        SendWithCryptshareButtonPressed(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector, form);
                        activated = true;
                    }
                    else
                    {
                        log.Trace("Cryptshare was not activated by threshold.");
                    }
                }

                log.Trace("Finished to check automatic Cryptshare activation on attachment drop!");
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check automatic Cryptshare activation on attachment drop!");
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }

            return activated;
        }

        /// <summary>
        /// Method to show file dialog, which should mimic the default outlook attachment dialog. The dialog is opened by the ribbon menu or context menu.
        /// </summary>
        /// <param name="maxAttachmentSize"></param>
        public static void ShowAttachmentFileDialog(double maxAttachmentSize = -1)
        {
            log.Info("Showing attachment file dialog to mimic Outlook dialog...");

            Inspector ins = null;

            try
            {
                log.Trace("Creating OpenFileDialog object...");
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog() { Multiselect = true };

                log.Debug("Showing OpenFileDialog object...");
                if (openFileDialog.ShowDialog() != true)
                {
                    log.Debug("Dialog result was null. Operation will be aborted.");
                    return;
                }

                List<string> fileNameList = new List<string>();
                log.Trace("Trying to get active Inspector...");
                ins = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                // The size starts from the attachments already in the mail, so the threshold
                // applies to the mail's total and not only to the newly picked files.
                double totalAttachmentsSize = (ins.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem).GetEmailAttachmentSizeMegabyte();

                for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                {
                    log.Trace($"Checking if filename is too long ({openFileDialog.FileNames[i]}).");
                    string path = openFileDialog.FileNames[i];
                    if (IsFilePathTooLong(path))
                    {
                        log.Warn("Filename is too long. Operation will be aborted.");
                        ShowFilenameTooLongDialog(path);
                        return;
                    }

                    log.Trace("Adding attachment to attachments...");
                    fileNameList.Add(path);
                }

                //this part checks if the file is encrypted message
                //if any file is the encrypted message operation will be canceled
                log.Debug("Checking if file is an encrypted message...");
                for (int i = 0; i < fileNameList.Count; i++)
                {
                    FileInfo info = new FileInfo(fileNameList[i]);

                    if (!AttachmentNameIsEncryptedMessageName(info.Name)) continue;

                    log.Warn($"File is encrypted message ({info.Name}). Show dialog and abort operation.");
                    WindowInfo wndInfo = new WindowInfo(string.Format(LanguageDictionary.Current.Translate<string>("InfoWindowEncryptedMessageFileForbiddenText", "Text"), info.Name));
                    wndInfo.ShowDialog();
                    return;
                }

                // Aktuell in der mail enthaltene Attachments zaehlen
                log.Trace("Calculating size of attachments...");
                for (int i = 0; i < fileNameList.Count; i++)
                {
                    // Each file is converted from bytes to megabytes as a double. Two files of
                    // 1,048,576 bytes each add 2.0 to the total.
                    totalAttachmentsSize += new FileInfo(fileNameList[i]).Length / 1024.0 / 1024.0;
                }

                log.Trace($"Result is: {totalAttachmentsSize}");

                WPFSubpaneHost wpfSubPaneHost = GetSubpaneHost(ins, AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);

                log.Debug("Deciding by considering threshold if attachment will be added...");
                // if Cryptshare is active, do not call again the send methodf, may invalidate works
                if (maxAttachmentSize >= 0 && !wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                {
                    if (totalAttachmentsSize > maxAttachmentSize)
                    {
                        log.Trace("Attach to Attachment manager.");
                        AddAttachments(fileNameList, wpfSubPaneHost);
                        // The files are added to the panel first, then the activation runs. The
                        // panel therefore already holds them when the mail's own attachments are
                        // moved over.
                        SendWithCryptshareButtonPressed(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);
                    }
                    else
                    {
                        log.Trace("Attach to mail item, because Cryptsahre is not active.");
                        AddAttachments(fileNameList);
                    }
                }
                else if (wpfSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                {
                    AddAttachments(fileNameList, wpfSubPaneHost);
                }
                else
                {
                    AddAttachments(fileNameList);
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to show attachment file dialog!");
            }
            finally
            {
                if (ins != null)
                    Marshal.ReleaseComObject(ins);
            }
        }

        /// <summary>
        /// Adds attachments to the current WPFSubpaneHost.
        /// </summary>
        /// <param name="fileNameList"></param>
        /// <param name="subPaneHost"></param>
        internal static void AddAttachments(List<string> fileNameList, WPFSubpaneHost subPaneHost)
        {
            log.Trace("Adding attachments to DynamicModelAttachmentManager...");
            foreach (string path in fileNameList)
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                subPaneHost.DynamicModelAttachmentManager.AttachmentAdd(new AttachmentObj(path));
            }
        }

        /// <summary>
        /// Adds attachments to the current open Redemption instance.
        /// </summary>
        /// <param name="fileNameList"></param>
        internal static void AddAttachments(List<string> fileNameList)
        {
            log.Trace("Adding attachments to AddOlEmailAttachments...");
            ObservableCollection<AttachmentObj> fileNames = new ObservableCollection<AttachmentObj>();
            foreach (string path in fileNameList)
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                fileNames.Add(new AttachmentObj(path));
            }

            RedemptionHelper.AddOlEmailAttachments(fileNames);
        }

        /// <summary>
        /// True when the path is longer than 255 characters or when FileInfo throws
        /// PathTooLongException. Any other exception from FileInfo, such as a null or malformed
        /// path, is logged and returns false, so the caller carries on with that path.
        /// </summary>
        internal static bool IsFilePathTooLong(string filePath)
        {
            log.Debug("Checking if file path is too long...");

            PathTooLongException pathTooLongException = null;
            try
            {
                new FileInfo(filePath);
            }
            catch (PathTooLongException ex)
            {
                pathTooLongException = ex;
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to check file length of '{0}'!", filePath);
                return false;
            }

            if (filePath.Length > MAX_ATTACHMENT_PATH_CHARS || pathTooLongException != null)
            {
                return true;
            }

            return false;
        }

        internal static void ShowFilenameTooLongDialog(string path)
        {
            log.Debug("Showing file name too long dialog...");

            WindowInfo wndInfo = new WindowInfo(string.Format(LanguageDictionary.Current.Translate<string>("InfoWindowFilePathIsToLongMainText", "Text"), MAX_ATTACHMENT_PATH_CHARS));
            wndInfo.ShowDialog();

            log.Warn("File path '{0}' exceeds maximum number of chars.", path);
        }

        /// <summary>
        /// ApplyTo is called first so that GetCurrentForm reads the form belonging to this
        /// inspector. The result is null when that form is not an InspectorSubpaneHost.
        /// </summary>
        public static InspectorSubpaneHost GetForm(Inspector inspector,
            ADXOlFormsCollectionItem formsCollection)
        {
            log.Trace("Trying to get InspectorSubpaneHost...");
            formsCollection.ApplyTo(inspector);
            InspectorSubpaneHost form = formsCollection.GetCurrentForm() as InspectorSubpaneHost;
            return form;
        }

        /// <summary>
        /// Unlike GetForm this does no null check. If no form is found, reading WPFSubPaneHost
        /// throws a NullReferenceException, which the callers catch and log.
        /// </summary>
        public static WPFSubpaneHost GetSubpaneHost(Inspector inspector,
    ADXOlFormsCollectionItem formsCollection)
        {
            log.Trace("Trying to get WPFSubpaneHost...");
            var form = GetForm(inspector, formsCollection);

            return form.WPFSubPaneHost;
        }
    }
}
