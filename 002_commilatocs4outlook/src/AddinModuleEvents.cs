/*
 * Connects Outlook application events raised through Add-in Express to the add-in's controllers
 * and models. HookUpADXModules attaches the handlers. The Startup handler then loads user
 * settings, registers the item and folder listeners, and picks the attach-file ribbon command by
 * Outlook major version. It also starts a background worker for account setup, proxy, remote
 * logging and server data. Inspector, send and reply handlers share the OutlookItemEvents
 * connection and the AddinModule's item context, and Quit detaches the per-store folder listeners
 * and waits for running transfers before shutting down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.windows;
using com_milato_cs4outlook;
using CryptshareForOutlook.Logging;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Exception = System.Exception;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Store = Microsoft.Office.Interop.Outlook.Store;
using System.Threading;
using System.Windows.Threading;

namespace com.milato.cs4outlook {
    /// <summary>
    ///     Haupt-Fileklasse für Eventmanagment (Inspector/Explorer/EmailEvents etc.)
    /// </summary>
    internal partial class AddinModuleEvents {
        #region Nlog

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region ADX

        /// <summary>
        /// Set by the constructor to the most recently created object, so static callers reach
        /// these handlers; creating a second object replaces it.
        /// </summary>
        internal static AddinModuleEvents Instance { get; private set; }
        /// <summary>
        /// Single shared listener for the item in the current inspector; InspectorActivate
        /// re-points it, and sending, closing an inspector or quitting detaches it.
        /// </summary>
        public OutlookItemEventsClass OutlookItemEvents { get; private set; }
        /// <summary>
        /// One listener per store's default folder, appended by ConnectADXEvents; it stays null
        /// until the first folder is hooked.
        /// </summary>
        internal List<OutlookItemsEventsClass> OutlookItemsEventList { get; set; }
        internal ADXOutlookAppEvents adxOutlookEvents { get; private set; }

        private AddinModule addinModuleInstance { get; set; }
        private Explorer _olExplorer { get; set; } = null;
        private Selection _olSelection { get; set; } = null;
        private MailItem _olMailItem { get; set; } = null;
        /// <summary>
        /// When true, AddinModule_Reply marks each reply or forward as sensitive information.
        /// </summary>
        private bool _isSensitive { get; set; }

        /// <summary>
        /// Only stores references; no Outlook event reaches this class until HookUpADXModules runs.
        /// </summary>
        public AddinModuleEvents(AddinModule addinModule, ADXOutlookAppEvents adxOutlookEvents) {
            // Create Instance variable
            Instance = this;

            // Create ADX Objects
            addinModuleInstance = addinModule;
            this.adxOutlookEvents = adxOutlookEvents;
        }

        /// <summary>
        ///     Hooks up all ADX Events
        /// </summary>
        internal void HookUpADXModules() {
            // Handlers are added with +=, so calling this method more than once would run every
            // handler that many times per event.
            adxOutlookEvents.ItemSend += adxOutlookEvents_ItemSend;
            adxOutlookEvents.Startup += adxOutlookEvents_Startup;
            adxOutlookEvents.Quit += adxOutlookEvents_Quit;
            adxOutlookEvents.NewInspector += adxOutlookEvents_NewInspector;
            adxOutlookEvents.InspectorActivate += adxOutlookEvents_InspectorActivate;
            adxOutlookEvents.InspectorClose += adxOutlookEvents_InspectorClose;
            adxOutlookEvents.ExplorerSelectionChange += adxOutlookEvents_ExplorerSelectionChange;
            adxOutlookEvents.NewMailEx += adxOutlookEvents_NewMailEx;
        }

        #endregion

        #region MailEvent

        /// <summary>
        /// Registers event handlers on various Outlook object events.
        /// Exception: Outlook 2007does not support events on the Items class, the event handling via AddinExpress has to be used. see: https://docs.microsoft.com/de-de/dotnet/framework/interop/regsitering-for-event-reliably
        /// </summary>
        private void RegisterOutlookEvents() {
            // Created before any folder hooking, so the inspector handlers find a connection
            // object even when per-store hooking is skipped.
            OutlookItemEvents = new OutlookItemEventsClass(addinModuleInstance);

            // Check if the menubar should be visible on startup
            addinModuleInstance.ToggleRibbonMenuVisibility(
                models.main.PersistentDataModelUserSettings.Instance.UseSimplifiedRibbonButtons);

            // Event handling is skipped completely when the default email account is used
            if (models.main.PersistentDataModelUserSettings.Instance.UseDefaultEmailAccountOnly) {
                // Only a warning is logged here; with the setting off, the else branch hooks the
                // default inbox of every store.
                log.Warn(
                    "Because only the default mailbox is used (UseDefaultEmailAccountOnly), OutlookItemsEventsClass has not to be hooked to each available store.");
            }
            else
                ConnectADXEvents(OlDefaultFolders.olFolderInbox);
        }

        #region ADX_Events

        /// <summary>
        /// Initializes all the dependents
        /// </summary>
        internal void InitializeDependencies() {
            // ControllerDownloadManagerStatic - UserSettings - A reference to the static class that holds the user settings
            controllers.ControllerDownloadManagerStatic.UserSettings =
                models.main.PersistentDataModelUserSettings.Instance;
        }

        /// <summary>
        /// Passes the send to the mail inspector controller together with the inspector form
        /// collection, then detaches the shared item listener.
        /// </summary>
        internal void adxOutlookEvents_ItemSend(object sender, ADXOlItemSendEventArgs e) {
            controllers.attachmentmanager.ControllerMailInspectorStatic.SendButtonPressed(
                addinModuleInstance.adxOlFormsCollection_mailInspector, e);
            OutlookItemEvents?.RemoveConnection();
        }

        /// <summary>
        /// The same entryIDCollection string goes unchanged to the download check and to each
        /// registered verification service. The registrator list is copied with ToArray first, so a
        /// service that changes that list during its search does not break the loop.
        /// </summary>
        public void adxOutlookEvents_NewMailEx(object sender, string entryIDCollection) {
            controllers.ControllerDownloadManagerStatic.CheckIncomingMailForCryptshareDownload(entryIDCollection);
            foreach (custom.main.VerificationService vs in addinModuleInstance
                .MailIncomingEventRegistratorListVerificationService.ToArray())
                vs.SearchVerificationCodeByEntryId(entryIDCollection);
        }

        internal void adxOutlookEvents_Startup(object s, EventArgs eve) {
            // Two timers start together; the "without Worker Threads" one is unregistered just
            // before RunWorkerAsync, so it covers only the synchronous part of startup.
            MethodTimeLogger.TimeLogger
                .RegisterMethod(
                    "Add-In Startup without Worker Threads"); // Measuring the time of processes safely outside the background worker
            MethodTimeLogger.TimeLogger.RegisterMethod("Add-In Startup with Worker Threads");

            // A failure to load or preset the settings is only logged; startup continues with
            // whatever the settings singleton already holds.
            try {
                ControllerSystemIOStatic.LoadUserSettings(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(),
                    "CS4OutlookUserConfig.xml"));
                ControllerSystemIOStatic.ProcessPresetConfigStart();
            }
            catch (Exception e) {
                log.Error(e, "Failed to load the user settings!");
            }

            // As stated in the online help, it is recommended to register handlers in this event
            RegisterOutlookEvents();

            // Reading the path of the "Redemption.dll" & "Redemption64.dll" file.
            string path32Bit = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "Redemption.dll");
            log.Trace("Load Redemption.dll 32 Bit from: {0}", path32Bit);
            string path64Bit = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "Redemption64.dll");
            log.Trace("Load Redemption.dll 64 Bit from: {0}", path64Bit);
            // Both paths sit in the folder of the executing add-in assembly; for an assembly in
            // C:\AddIn they are C:\AddIn\Redemption.dll and C:\AddIn\Redemption64.dll.
            AddinModule.UpdateRedemptionLoaderDllLocaltions(path32Bit, path64Bit);

            //Enable TLS for web requests to CS servers
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The first flag tests the version string prefix "12"; the second uses the parsed
            // major number, so "16.0.11126.20032" gives 16 and sets it.
            addinModuleInstance._isOutlook2007 = addinModuleInstance.OutlookApp.Version.StartsWith("12");

            addinModuleInstance._isOutlook2016orHigher =
                custom.StringHelper.ExtractMajorOutlookVersion(addinModuleInstance.OutlookApp.Version) >= 16;

            // Check if outlook is 2016 or 2019 (2019 = 16.0.11126.20032)
            //Outlook 2016 has multiple ribbon IDs
            if (addinModuleInstance._isOutlook2016orHigher) {
                // Both branches bind the same OnAction handler to the mail compose ribbon; they
                // differ only in the command Id and the built-in control it replaces
                // (BrowseToAttach or AttachFile).
                addinModuleInstance.adxRibbonCommand_AttachFile.Id = "adxRibbonCommand_0375fc6813f24874ae1d6c9b47e1ab24";
                addinModuleInstance.adxRibbonCommand_AttachFile.IdMso = "BrowseToAttach";
                addinModuleInstance.adxRibbonCommand_AttachFile.Ribbons = ADXRibbons.msrOutlookMailCompose;
                addinModuleInstance.adxRibbonCommand_AttachFile.OnAction +=
                    addinModuleInstance.adxRibbonCommand_AttachFile_OnAction;
            }
            else {
                addinModuleInstance.adxRibbonCommand_AttachFile.Id = "adxRibbonCommand_0375fc6813f24874ae1d6c9b47e1ab34";
                addinModuleInstance.adxRibbonCommand_AttachFile.IdMso = "AttachFile";
                addinModuleInstance.adxRibbonCommand_AttachFile.Ribbons = ADXRibbons.msrOutlookMailCompose;
                addinModuleInstance.adxRibbonCommand_AttachFile.OnAction +=
                    addinModuleInstance.adxRibbonCommand_AttachFile_OnAction;
            }

            ObservableCollection<AccountListObj> availableAccountList;

            // Collected on the Outlook thread before the worker starts, then captured by the
            // worker lambda and passed to AddInStartup.
            availableAccountList = custom.main.EmailDataHelper.GetAllAvailableUserAccount();

            //Activate email classification in visible inspectors (in time)
            controllers.ControllerEmailClassificationStatic.ActivateEmailClassification();

            // Hook up the has to be finished (execute ATR after the rest is finished)
            var worker = new BackgroundWorker();
            // Runs on a thread-pool thread in a fixed order: account startup, then the proxy read
            // from the settings that startup may have changed, then dependencies, remote logging
            // and, only if an explorer exists, server settings and language packs.
            worker.DoWork += (c, d) => {
                controllers.main.ControllerSystemIOStatic.AddInStartup(availableAccountList);
                // The proxy that the wizard or the earlier-version import stored applies from here on.
                var proxy = models.main.PersistentDataModelUserSettings.Instance.GlobalUserSettings;
                ControllerServerIOStatic.SetProxyServerReachability(proxy.ProxyType, proxy.ProxyUrl, proxy.ProxyPort, proxy.ProxyUser, proxy.ProxyPassword);

                InitializeDependencies();

                try {
                    addinModuleInstance.RemoteLogging = new RemoteLogging();
                    // Configure is asynchronous; GetAwaiter().GetResult() blocks the worker until
                    // it completes and rethrows its exception directly, which the catch logs as a
                    // warning so startup continues.
                    addinModuleInstance.RemoteLogging.Configure().GetAwaiter().GetResult();
                }
                catch (Exception ex) {
                    log.Warn(ex, "Remote logging could not be initialized and configured.");
                }

                // If there is no active explorer the AddIn will not initialize
                Explorer olExplorer = null;
                try {
                    // If this COM call throws InvalidCastException, olExplorer stays null and the
                    // server settings and language packs below are skipped.
                    olExplorer = addinModuleInstance.OutlookApp.ActiveExplorer();
                }
                catch (InvalidCastException ex) {
                    log.Warn(ex,
                        "The add-in has detected that remnants of another Office installation may be present on this computer. Please consider following the instructions in the linked KB article to get rid of this warning: http://kb.example/casting-warning");
                }

                if (olExplorer != null) {
                    // Load the Server settings (Allowed for unknown users)
                    controllers.main.ControllerSettingsStatic.LoadServerSettingsOnStartupAsync();

                    // Load the Server language packs (required for email-part template)
                    ControllerServerIOStatic.GetLanguagePacksFromServerSync();

                    // The explorer served only as a presence check, so its COM reference is
                    // released at once.
                    Marshal.ReleaseComObject(olExplorer);
                }
            };
            // BackgroundWorker raises this on the synchronization context captured by
            // RunWorkerAsync, where the AddinModule completes startup.
            worker.RunWorkerCompleted +=
                (sender, e) => { addinModuleInstance.adxOutlookEvents_StartupOnRunWorkerCompleted(sender, e); };
            MethodTimeLogger.TimeLogger.UnRegisterMethod("Add-In Startup without Worker Threads");
            // Returns immediately; the Startup handler ends while the worker still runs.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Clears classification state, detaches all item and folder listeners, then holds the quit
        /// while uploads or downloads remain, and finally calls AddInShutDown.
        /// </summary>
        internal void adxOutlookEvents_Quit(object sender, EventArgs e) {
            if (models.emailclassification.PersistentDataModelEmailClassification.Instance
                .IsClassificationFeatureActive)
                models.transferdialog.DynamicModelInspectorAssignement.Instance.SelectedClassificationList.Clear();

            // Remove the event connection classes
            try {
                OutlookItemEvents?.RemoveConnection();
                // Null entries are skipped; each listener is detached before it is disposed. Any
                // exception in this block is logged as a warning and shutdown goes on.
                foreach (var outlookItemsEventClass in OutlookItemsEventList) {
                    if (outlookItemsEventClass != null) {
                        outlookItemsEventClass.RemoveConnection();
                        outlookItemsEventClass.Dispose();
                    }
                }
            }
            catch (Exception ex) {
                log.Warn(ex, "Failed to remove event class from outlook items event list!");
            }


            // Check if transfers are running
            try {
                if (models.DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Count > 0 ||
                    models.DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.Count > 0) {
                    WindowCloseDialog winCloDia = null;
                    // The close dialog gets its own STA thread and WPF dispatcher loop because the
                    // quit thread is busy polling below; IsBackground lets the process end without
                    // joining it.
                    var t = new Thread(() => {
                        try {
                            winCloDia = new WindowCloseDialog();
                            winCloDia.Show();
                            Dispatcher.Run();
                        }
                        catch (Exception ex) {
                            log.Error(ex);
                        }
                    });
                    t.TrySetApartmentState(ApartmentState.STA);
                    t.IsBackground = true;
                    t.Start();
                    // wait for Threads

                    while (models.DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Count > 0 ||
                           models.DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.Count > 0 ||
                           !winCloDia.CloseDialogCanBeClosed) {
                        // Polls every 5 seconds until both transfer lists are empty and the dialog
                        // reports it may close; DoEvents keeps this thread pumping Windows
                        // messages in between.
                        Thread.Sleep(5000);
                        System.Windows.Forms.Application.DoEvents();
                    }

                    System.Windows.Forms.Application.DoEvents();
                    // After the loop, one more message pump and a fixed 10-second pause run before
                    // shutdown proceeds.
                    Thread.Sleep(10000);
                }
            }
            catch (Exception ex) {
                log.Error(ex, "Failed to shutdown outlook while transfer active!");
            }

            // Reached on every quit, also after the transfer wait failed and was logged.
            ControllerSystemIOStatic.AddInShutDown();
        }

        /// <summary>
        /// Acts only on mail items; for a sent mail the item context records it as the single
        /// selection. The object from CurrentItem is released at the end whatever its type.
        /// </summary>
        internal void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName) {
            // ---- Inspector For E-Mails and multiple selected Items ----
            var insp = (Microsoft.Office.Interop.Outlook._Inspector) inspector;
            var item = insp.CurrentItem;
            if (item is MailItem currentMailItem) {
                //If the tracker window was not closed and a a new mail was opened.
                if (currentMailItem.Sent && addinModuleInstance.ItemContextService != null) {
                    addinModuleInstance.ItemContextService.SetLastSelectedMailItem(currentMailItem);
                    addinModuleInstance.ItemContextService.SetIsSingleSelection(true);
                }

                if (models.emailclassification.PersistentDataModelEmailClassification.Instance
                    .IsClassificationFeatureActive) {
                    // Reset before the classification UI is shown, so the new inspector starts
                    // without the previous selection.
                    models.emailclassification.PersistentDataModelEmailClassification.Instance
                        .SelectedClassification = null;
                    controllers.ControllerEmailClassificationStatic.ShowOrDeactivateEmailClassification(inspector);
                }

                //...this event doesn't fire when the user clicks the "new mail" button
                controllers.attachmentmanager.ControllerMailInspectorStatic
                    .CheckIfMailIsOpenedFromDraftAndWaitForStartup(inspector as Inspector,
                        addinModuleInstance.adxOlFormsCollection_mailInspector);
            }

            // Only the item reference is released here; the inspector object is not.
            if (item != null) Marshal.ReleaseComObject(item);
        }

        /// <summary>
        /// Removes the classification entry keyed by this inspector, if present, and detaches the
        /// shared item listener; any error is logged only as a warning.
        /// </summary>
        internal void adxOutlookEvents_InspectorClose(object sender, object inspector, string folderName) {
            try {
                if (inspector != null && models.emailclassification.PersistentDataModelEmailClassification.Instance
                    .IsClassificationFeatureActive &&
                    models.transferdialog.DynamicModelInspectorAssignement.Instance.SelectedClassificationList
                        .ContainsKey(inspector as Inspector))
                    models.transferdialog.DynamicModelInspectorAssignement.Instance.SelectedClassificationList.Remove(
                        inspector as Inspector);

                OutlookItemEvents?.RemoveConnection();
            }
            catch (Exception ex) {
                log.Warn(ex, "Failed to process 'adxOutlookEvents_InspectorClose'!");
            }
        }

        /// <summary>
        /// For mail items, updates the item context for sent mails, re-points the shared listener
        /// to the activated item and re-centres the add-in dialogs over the inspector. Any
        /// exception is logged as an error and swallowed.
        /// </summary>
        internal void adxOutlookEvents_InspectorActivate(object sender, object inspector, string folderName) {
            try {
                // ---- Inspector For E-Mails and multiple selected Items ----
                var insp = (Microsoft.Office.Interop.Outlook._Inspector) inspector;
                var item = insp.CurrentItem;
                if (item is MailItem currentMailItem) {
                    //If the tracker window was not closed and a a new mail was opened.
                    if (currentMailItem.Sent && addinModuleInstance.ItemContextService != null) {
                        addinModuleInstance.ItemContextService.SetLastSelectedMailItem(currentMailItem);
                        addinModuleInstance.ItemContextService.SetIsSingleSelection(true);
                    }

                    //...this event doesn't fire when the user clicks the "new mail" button
                    OutlookItemEvents.ConnectTo(item, true);

                    //Adapt position of dialogs and bring dialog to front because it gets not activated automatically when it does not has an owner.
                    //Reason for that: insp.ActiveWindow is not available in Outlook (no compatibility)
                    addinModuleInstance.CenterTermsOfUseAndMoveToFront(inspector);
                    // Each dialog helper receives the same inspector and runs in turn; the
                    // classification mapping is applied after all three.
                    addinModuleInstance.CenterTransferdialogAndMoveToFront(inspector);
                    addinModuleInstance.CenterConditionDialogAndMoveToFront(inspector);
                    //And activate / set the classification
                    addinModuleInstance.SetClassificationViaMappingList(inspector);
                }
            }
            catch (Exception ex) {
                log.Error(ex, "Failed to process 'adxOutlookEvents_InspectorActivate'!");
            }
        }

        #endregion

        /// <summary>
        /// A forward takes exactly the same path as a reply.
        /// </summary>
        private void AddinModule_Forward(object Response, ref bool Cancel) {
            AddinModule_Reply(Response, ref Cancel);
        }

        /// <summary>
        /// Responses that are not mail items are ignored. With ForcePopOutOnReply set, Cancel
        /// becomes true and Display opens the response in its own window.
        /// </summary>
        private void AddinModule_Reply(object Response, ref bool Cancel) {
            var currentItem = Response as MailItem;
            if (currentItem == null)
                return;
            if (_isSensitive)
                currentItem.MarkAsSensitiveInformation();

            //If it is a reply of a Everett Mail, close the inspector otherwise the unified design will collaps
            if (models.main.PersistentDataModelUserSettings.Instance.ForcePopOutOnReply) {
                Cancel = true;

                //Display in a new window
                currentItem.Display();
            }
        }

        /// <summary>
        /// Creates one OutlookItemsEventsClass per store for the given default folder and appends
        /// it to OutlookItemsEventList. Only COM and mailbox exceptions are caught and logged, and
        /// the finally block releases the Stores and NameSpace references in every case.
        /// </summary>
        internal void ConnectADXEvents(OlDefaultFolders defaultFolderEnum) {
            // Info about this topic: https://blogs.technet.microsoft.com/dvespa/2010/12/27/outlook-2010-event-handling-part-3-connecting-to-folders-and-event-handling/
            NameSpace outlookNamespace = null;
            Stores stores = null;
            try {
                // Version strings starting with "12" leave the method at once, with no store
                // hooked.
                if (AddinModule.CurrentInstance.OutlookApp.Version.StartsWith("12"))
                    return;

                log.Trace("Started to hook outlook items event to stores...");

                outlookNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                stores = outlookNamespace.Stores;

                if (stores == null) {
                    log.Error(
                        "Failed to find stores. The store list of the outlook session is null. This will cause problems with the event system!");
                    throw new custom.main.MailboxException("Stores is null."); // Go to the catch block
                }

                // Outlook collections are 1-based, so the loop runs from 1 to Count inclusive; a
                // store with three entries is read as stores[1] to stores[3].
                for (var i = 1; i <= stores.Count; i++) {
                    var curStore = stores[i];

                    if (curStore == null) {
                        log.Info("Store is null and will be skipped.");
                        continue;
                    }

                    // When this returns null, the store is only logged and gets no listener.
                    var rootFolder = curStore.GetDefaultFolder(defaultFolderEnum);
                    if (rootFolder != null) {
                        var newEvent = new OutlookItemsEventsClass(addinModuleInstance);
                        newEvent.ConnectTo(rootFolder, true, false);

                        if (OutlookItemsEventList == null)
                            OutlookItemsEventList = new List<OutlookItemsEventsClass>();

                        OutlookItemsEventList.Add(newEvent);

                        // Released after ConnectTo, so this method holds no folder reference past
                        // this point.
                        Marshal.ReleaseComObject(rootFolder);
                    }

                    log.Info("Hook store to outlook items event: {0}", curStore.DisplayName);

                    // Each store reference is released inside the loop, before the next index is
                    // read.
                    Marshal.ReleaseComObject(curStore);
                }

                log.Trace("Finished to hook outlook items event to stores.");
            }
            catch (Exception ex) when (ex is COMException || ex is custom.main.MailboxException) {
                log.Warn(ex, "Failed to hook outlook event item class!");
            }
            finally {
                if (stores != null) Marshal.ReleaseComObject(stores);
                if (outlookNamespace != null) Marshal.ReleaseComObject(outlookNamespace);
            }
        }

        #endregion
    }
}
