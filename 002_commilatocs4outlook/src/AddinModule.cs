/*
 * Hosts the Outlook add-in on Add-in Express and owns its ribbon, its task-pane forms and its
 * startup sequence. The constructor runs InitializeComponent, which builds every ribbon control
 * disabled or hidden. When the startup worker finishes,
 * adxOutlookEvents_StartupOnRunWorkerCompleted loads languages, creates the services, enables the
 * controls and only then sets StartProcedureFinished. The email classification menu is built from
 * the persisted classification list each time it opens. A click on one of its entries runs through
 * StartSendWithCryptshare, which rewrites the start and close conditions of the active inspector's
 * controller and can reject the switch. The methods share state through the singletons
 * PersistentDataModelUserSettings, PersistentDataModelEmailClassification and
 * DynamicModelInspectorAssignement.
 */
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.models.main;
using CryptshareForOutlook.Logging;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinExpress.MSO;
using AddinExpress.OL;
using com.milato.cs4outlook.Services;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.custom.redemption;
using com.milato.cs4outlook.commands;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.windows;
using com.milato.cs4outlook.views.main;
using com.milato.cs4outlook.languages;
using Exception = System.Exception;


namespace com.milato.cs4outlook
{
    /// <summary>
    /// This class represents an Outlook add-in.
    /// </summary>
    [Guid("8F4904E8-B320-4280-BA03-2EB5A9641AAA"),
    ProgId("com.milato.cs4outlook.AddinModule")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Address opened by both make-a-wish buttons through Process.Start in
        /// adxRibbonButton_MakeAWish_OnClick.
        /// </summary>
        private const string makeAWishURL = "https://feedback.example/cso-makeawish";

        /// <summary>
        /// Class-wide NLog logger used by every method here for trace, warning and error output.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Container that owns every control and image list created in InitializeComponent and
        /// LoadEmailClassificationButton; GetContainer creates it if it is still null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Indicates whether the startup procedure has already finished.
        /// </summary>
        /// <remarks>
        /// Will be required to obtain the sent mailitems during startup.
        /// </remarks>
        internal bool StartProcedureFinished { get; private set; }

        /// <summary>
        /// Stays null until InitiateServices runs at the end of startup, which is why the
        /// request-response click handler checks it before use.
        /// </summary>
        internal ItemContextService ItemContextService { get; private set; }

        /// <summary>
        /// Created together with TemplateService and CompatibilityService in InitiateServices; all
        /// three are null before the startup worker completes.
        /// </summary>
        internal TransferManagerService TransferManagerService;
        internal TemplateService TemplateService;
        internal CompatibilityService CompatibilityService;

        /// <summary>
        /// The controls ending in Min belong to the compact ribbon group's drop-down menu. They
        /// mirror the buttons of the full group and are wired to the same click handlers.
        /// </summary>
        internal ADXRibbonButton adxRibbonButton_MakeAWishMin;
        public ADXRibbonButton adxRibbonButton_MakeAWish;
        private ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        internal ADXRibbonButton adxRibbonButton_RequestResponse;
        private ADXRibbonMenuSeparator adxRibbonMenuSeparator2;
        /// <summary>
        /// Hosts both form collection items, the one for mail inspectors and the one for the
        /// explorer; InitializeComponent adds both and calls SetOwner(this).
        /// </summary>
        internal AddinExpress.OL.ADXOlFormsManager adxOlFormsManager_Inspector;
        /// <summary>
        /// Represent the form within the inspector.
        /// </summary>
        public ADXOlFormsCollectionItem adxOlFormsCollection_mailInspector;
        /// <summary>
        /// Represent the form within the explorer.
        /// </summary>
        public ADXOlFormsCollectionItem adxOlFormsCollection_mailExplorer;

        /// <summary>
        /// Bound to the built-in command with IdMso BrowseToAttach;
        /// adxRibbonCommand_AttachFile_OnAction has the matching signature for this command's
        /// action event and can cancel the built-in dialog.
        /// </summary>
        public ADXRibbonCommand adxRibbonCommand_AttachFile;

        /// <summary>
        /// Null until LoadEmailClassificationButton creates it. EnableUiElements null-checks it,
        /// AdxElementsReloadLanguage touches it only when the classification feature is active, and
        /// SetClassificationViaMappingList uses it when that feature is active.
        /// </summary>
        public ADXRibbonMenu adxRibbonMenu_EmailClassification { get; set; }
        /// <summary>
        /// Adds the compose-window group to the built-in TabNewMailMessage tab of the mail compose
        /// ribbon, placed before GroupClipboard.
        /// </summary>
        internal ADXRibbonTab adxRibbonTab_MailInspector;
        #region Explorer & Inspector Ribbon Group
        /// <summary>
        /// Explorer-side tab merged into TabMail. It carries both the full group and the compact
        /// group, and ToggleRibbonMenuVisibility decides which of the two is visible.
        /// </summary>
        public ADXRibbonTab adxRibbonTab1;
        #endregion
        #region Explorer Ribbon Group
        /// <summary>
        /// Compose-window group holding the send button and, once it is loaded, the classification
        /// menu.
        /// </summary>
        public ADXRibbonGroup adxRibbonGroup_CryptshareButton;
        private ADXRibbonGroup adxRibbonGroup_CryptshareMin;
        private ADXRibbonGroup adxRibbonGroup_Cryptshare;
        private ADXRibbonMenu adxRibbonMenu_CryptshareMin;
        #endregion

        /// <summary>
        /// Ribbon image list; the Image property of each control is an index into the list assigned
        /// to it, so reordering the keys set in InitializeComponent changes the icons.
        /// </summary>
        public System.Windows.Forms.ImageList imageListCryptshareRibbon;
        private System.Windows.Forms.ImageList imageListCryptshareCommandBar;
        /// <summary>
        /// Both classification image lists start empty. LoadEmailClassificationButton fills them
        /// with 26 images each, indexes 0 through 25, and each classification's ColorId is used as
        /// an index into the color list.
        /// </summary>
        private System.Windows.Forms.ImageList imageList_EmailClassification_Icon;
        private System.Windows.Forms.ImageList imageList_EmailClassification_Color;
        public System.Windows.Forms.ImageList imageList_TransferManager_Icon;

        /// <summary>
        /// The large explorer image list is swapped onto the full-group buttons by SetButtonSize
        /// when few of them are shown.
        /// </summary>
        public System.Windows.Forms.ImageList imageListExplorerButton_Large;

        public System.Windows.Forms.ImageList imageListExplorerButton_Small;

        /// <summary>
        /// All explorer and compose buttons start disabled and are enabled by EnableUiElements once
        /// startup has finished.
        /// </summary>
        public ADXRibbonButton adxRibbonButton_SendWithCryptshare;
        public ADXRibbonButton adxRibbonButton_CryptshareSettings;
        public ADXRibbonButton adxRibbonButton_CryptshareTransferManager;
        public ADXRibbonButton adxRibbonButton_QuickActivation;
        public ADXRibbonButton adxRibbonButton_ContactSupport;
        private ADXRibbonButton adxRibbonButton_TransferManagerMin;
        private ADXRibbonButton adxRibbonButton_QuickActivationMin;
        private ADXRibbonButton adxRibbonButton_SettingsMin;
        private ADXRibbonButton adxRibbonButton_SupportMin;

        /// <summary>
        /// Wraps the Outlook application events; HookUpADXModules runs in InitializeComponent, and
        /// ConnectADXEvents is called later for the sent-mail folder.
        /// </summary>
        private AddinModuleEvents AddinModuleEvents { get; set; }

        public string ActualSenderAddressOutlook2007 { get; set; }

        /// <summary>
        /// Indicates whether Outlook 2007 is in the computers environment.
        /// </summary>
        public bool _isOutlook2007 { get; set; } = false;
        /// <summary>
        /// Indicates whether Outlook 2016 or higher is in the computers environment.
        /// </summary>
        public bool _isOutlook2016orHigher { get; set; } = false;

        /// <summary>
        /// Starts as an empty list in the constructor; nothing in this class adds to it.
        /// </summary>
        public List<VerificationService> MailIncomingEventRegistratorListVerificationService { get; set; }

        /// <summary>
        /// Records the thread that constructed the module, so other code can compare against the
        /// thread that owns the Office UI.
        /// </summary>
        public Thread MainThread { get; set; }
        public RemoteLogging RemoteLogging { get; set; }

        public AddinModule()
        {
            // Visual styles are enabled before InitializeComponent creates any WinForms image
            // lists or controls.
            System.Windows.Forms.Application.EnableVisualStyles();

            this.InitializeComponent();
            
            this.MailIncomingEventRegistratorListVerificationService = new List<VerificationService>();
            // Captured after InitializeComponent, on the same thread that Add-in Express uses to
            // create the module.
            this.MainThread = Thread.CurrentThread;
        }
        /// <summary>
        /// Initiates Cryptshare services.
        /// </summary>
        public void InitiateServices()
        {
            // Called from the startup completion handler after InitiateLanguage. TemplateService
            // and ItemContextService both read the same PersistentDataModelUserSettings singleton.
            this.TransferManagerService = new TransferManagerService();
            this.TemplateService = new TemplateService(new CryptshareService(PersistentDataModelUserSettings.Instance));
            this.CompatibilityService = new CompatibilityService();
            ItemContextService = new ItemContextService(PersistentDataModelUserSettings.Instance);
        }
        /// <summary>
        /// Gets the instance of the Outlook Add-in itself.
        /// </summary>
        /// <returns>
        /// Instance class of the added Outlook Add-in.
        /// </returns>
        public static AddinModule CurrentInstance
        {
            // The 'as' cast yields null if the current Add-in Express module is not an
            // AddinModule.
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        /// <summary>
        /// Gets the hosting Outlook application.
        /// </summary>
        public _Application OutlookApp
        {
            // HostApplication cast to the Outlook application interface; it is null if the host is
            // not Outlook.
            get { return HostApplication as _Application; }
        }

        /// <summary>
        /// Intialize add-in elements.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
                    typeof(AddinModule));

            this.AddinModuleEvents = new AddinModuleEvents(this, new ADXOutlookAppEvents(this.components));

            this.adxRibbonTab_MailInspector = new ADXRibbonTab(this.components);
            this.adxRibbonGroup_CryptshareButton = new ADXRibbonGroup(this.components);
            this.adxRibbonButton_SendWithCryptshare = new ADXRibbonButton(this.components);
            this.imageListCryptshareRibbon = new System.Windows.Forms.ImageList(this.components);
            this.adxOlFormsManager_Inspector = new ADXOlFormsManager(this.components);
            this.adxOlFormsCollection_mailInspector = new ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollection_mailExplorer = new ADXOlFormsCollectionItem(this.components);
            #region Explorer & Inspector Ribbon Group
            this.adxRibbonTab1 = new ADXRibbonTab(this.components);
            #endregion
            #region Explorer Ribbon Group
            this.adxRibbonGroup_Cryptshare = new ADXRibbonGroup(this.components);
            this.adxRibbonButton_CryptshareTransferManager = new ADXRibbonButton(this.components);
            this.imageList_TransferManager_Icon = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonButton_QuickActivation = new ADXRibbonButton(this.components);
            this.imageListExplorerButton_Small = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonButton_CryptshareSettings = new ADXRibbonButton(this.components);
            this.adxRibbonButton_ContactSupport = new ADXRibbonButton(this.components);
            this.adxRibbonButton_MakeAWish = new ADXRibbonButton(this.components);
            this.adxRibbonGroup_CryptshareMin = new ADXRibbonGroup(this.components);
            this.adxRibbonMenu_CryptshareMin = new ADXRibbonMenu(this.components);
            this.adxRibbonButton_TransferManagerMin = new ADXRibbonButton(this.components);
            this.adxRibbonMenuSeparator1 = new ADXRibbonMenuSeparator(this.components);
            this.adxRibbonButton_RequestResponse = new ADXRibbonButton(this.components);
            this.imageListExplorerButton_Large = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonButton_QuickActivationMin = new ADXRibbonButton(this.components);
            this.adxRibbonButton_SettingsMin = new ADXRibbonButton(this.components);
            this.adxRibbonMenuSeparator2 = new ADXRibbonMenuSeparator(this.components);
            this.adxRibbonButton_SupportMin = new ADXRibbonButton(this.components);
            this.adxRibbonButton_MakeAWishMin = new ADXRibbonButton(this.components);
            #endregion
            this.imageListCryptshareCommandBar = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonCommand_AttachFile = new ADXRibbonCommand(this.components);

            #region Email Classification
            this.imageList_EmailClassification_Icon = new System.Windows.Forms.ImageList(this.components);
            this.imageList_EmailClassification_Color = new System.Windows.Forms.ImageList(this.components);
            #endregion

            // AddinModuleEvents
            this.AddinModuleEvents.HookUpADXModules();
            #region Cryptshare Ribbon
            #region adxRibbonTab_MailInspector
            this.adxRibbonTab_MailInspector.Caption = "Cryptshare 2.0";
            this.adxRibbonTab_MailInspector.Controls.Add(this.adxRibbonGroup_CryptshareButton);
            this.adxRibbonTab_MailInspector.Id = "adxRibbonTab_f8e865b4f5cb4b8e8faf185ffe94c457";
            this.adxRibbonTab_MailInspector.IdMso = "TabNewMailMessage";
            this.adxRibbonTab_MailInspector.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            #endregion
            #region adxRibbonGroup_CryptshareButton
            this.adxRibbonGroup_CryptshareButton.Caption = "Cryptshare";
            this.adxRibbonGroup_CryptshareButton.CenterVertically = true;
            this.adxRibbonGroup_CryptshareButton.Controls.Add(this.adxRibbonButton_SendWithCryptshare);
            this.adxRibbonGroup_CryptshareButton.Id = "adxRibbonGroup_a2e7023e069e4afcb36b6c681d1c05aa";
            this.adxRibbonGroup_CryptshareButton.Image = 0;
            this.adxRibbonGroup_CryptshareButton.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonGroup_CryptshareButton.ImageTransparentColor = System.Drawing.Color.Empty;
            this.adxRibbonGroup_CryptshareButton.InsertBeforeIdMso = "GroupClipboard";
            this.adxRibbonGroup_CryptshareButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            #endregion
            #region adxRibbonButton_SendWithCryptshare
            this.adxRibbonButton_SendWithCryptshare.Caption = "Senden mit Cryptshare";
            this.adxRibbonButton_SendWithCryptshare.Enabled = false;
            this.adxRibbonButton_SendWithCryptshare.Id = "adxRibbonButton_1a4bda8e37ab437a80e683bf3c750784";
            this.adxRibbonButton_SendWithCryptshare.Image = 0;
            this.adxRibbonButton_SendWithCryptshare.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_SendWithCryptshare.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_SendWithCryptshare.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonButton_SendWithCryptshare.ShowCaption = false;
            this.adxRibbonButton_SendWithCryptshare.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.adxRibbonButton_SendWithCryptshare.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_SendWithCryptshare_OnClick);
            // imageListCryptshareRibbon
            this.imageListCryptshareRibbon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCryptshareRibbon.ImageStream")));
            this.imageListCryptshareRibbon.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListCryptshareRibbon.Images.SetKeyName(0, "logo_cryptshare_64x64_blank.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(1, "icon_settings_64x64 copy.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(2, "icon_transmng_64x64_1.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(3, "logo_cryptshare_64x64_highlight.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(4, "icon_protective_64x64.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(5, "icon_settings_32x32.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(6, "icon_quick_64x64.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(7, "icon_support_32x32.png");
            this.imageListCryptshareRibbon.Images.SetKeyName(8, "lightbulb_64x64.png");

            #endregion
            #endregion
            #region CryptshareMailInspector
            #region adxOlFormsManager_Inspector
            this.adxOlFormsManager_Inspector.Items.Add(this.adxOlFormsCollection_mailInspector);
            this.adxOlFormsManager_Inspector.Items.Add(this.adxOlFormsCollection_mailExplorer);
            this.adxOlFormsManager_Inspector.SetOwner(this);
            #endregion
            #region adxOlFormsCollection_mailInspector
            this.adxOlFormsCollection_mailInspector.AlwaysShowHeader = true;
            this.adxOlFormsCollection_mailInspector.CloseButton = true;
            this.adxOlFormsCollection_mailInspector.ExplorerAllowedDropRegions = (AddinExpress.OL.ADXOlExplorerAllowedDropRegions)8191;
            this.adxOlFormsCollection_mailInspector.FormClassName = "com.milato.cs4outlook.views.main.InspectorSubpaneHost";
            this.adxOlFormsCollection_mailInspector.InspectorAllowedDropRegions = (AddinExpress.OL.ADXOlInspectorAllowedDropRegions)12;
            this.adxOlFormsCollection_mailInspector.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMail;
            this.adxOlFormsCollection_mailInspector.InspectorLayout = (AddinExpress.OL.ADXOlInspectorLayout)4;
            this.adxOlFormsCollection_mailInspector.InspectorMode = (AddinExpress.OL.ADXOlInspectorMode)2;
            this.adxOlFormsCollection_mailInspector.IsDragDropAllowed = true;
            #endregion
            #region adxOlFormsCollection_mailExplorer
            this.adxOlFormsCollection_mailExplorer.AlwaysShowHeader = true;
            this.adxOlFormsCollection_mailExplorer.Cached = (AddinExpress.OL.ADXOlCachingStrategy)2;
            this.adxOlFormsCollection_mailExplorer.CloseButton = true;
            this.adxOlFormsCollection_mailExplorer.Enabled = false;
            this.adxOlFormsCollection_mailExplorer.ExplorerAllowedDropRegions = (AddinExpress.OL.ADXOlExplorerAllowedDropRegions)131071;
            this.adxOlFormsCollection_mailExplorer.ExplorerItemTypes = (AddinExpress.OL.ADXOlExplorerItemTypes)1;
            this.adxOlFormsCollection_mailExplorer.ExplorerLayout = (AddinExpress.OL.ADXOlExplorerLayout)203;
            this.adxOlFormsCollection_mailExplorer.FormClassName = "com.milato.cs4outlook.views.ExplorerSubpaneHost";
            this.adxOlFormsCollection_mailExplorer.IsDragDropAllowed = true;
            #endregion
            #endregion
            #region Cryptshare Explorer Ribbon
            #region adxRibbonTab1
            this.adxRibbonTab1.Caption = "adxRibbonTab1";
            this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup_Cryptshare);
            this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup_CryptshareMin);
            this.adxRibbonTab1.Id = "adxRibbonTab_87badf6dc8c5493bae2e6adf705233de";
            this.adxRibbonTab1.IdMso = "TabMail";
            this.adxRibbonTab1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            #endregion
            #region adxRibbonGroup_Cryptshare            
            this.adxRibbonGroup_Cryptshare.Caption = "Cryptshare";
            this.adxRibbonGroup_Cryptshare.Controls.Add(this.adxRibbonButton_CryptshareTransferManager);
            this.adxRibbonGroup_Cryptshare.Controls.Add(this.adxRibbonButton_QuickActivation);
            this.adxRibbonGroup_Cryptshare.Controls.Add(this.adxRibbonButton_CryptshareSettings);
            this.adxRibbonGroup_Cryptshare.Controls.Add(this.adxRibbonButton_ContactSupport);
            this.adxRibbonGroup_Cryptshare.Controls.Add(this.adxRibbonButton_MakeAWish);
            this.adxRibbonGroup_Cryptshare.Id = "adxRibbonGroup_0d1bb2eb96b1435490ee24280edc51a5";
            this.adxRibbonGroup_Cryptshare.Image = 0;
            this.adxRibbonGroup_Cryptshare.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonGroup_Cryptshare.ImageTransparentColor = System.Drawing.Color.Turquoise;
            this.adxRibbonGroup_Cryptshare.InsertAfterIdMso = "GroupMailRespond";
            this.adxRibbonGroup_Cryptshare.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonGroup_Cryptshare.Visible = false;
            #endregion
            #region adxRibbonButton_CryptshareTransferManager

            this.adxRibbonButton_CryptshareTransferManager.Caption = "...";
            this.adxRibbonButton_CryptshareTransferManager.Enabled = false;
            this.adxRibbonButton_CryptshareTransferManager.Id = "adxRibbonButton_9f9fea02a5c545a6bbbe578f0ffc226a";
            this.adxRibbonButton_CryptshareTransferManager.Image = 0;
            this.adxRibbonButton_CryptshareTransferManager.ImageList = this.imageList_TransferManager_Icon;
            this.adxRibbonButton_CryptshareTransferManager.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_CryptshareTransferManager.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_CryptshareTransferManager.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.adxRibbonButton_CryptshareTransferManager.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_CryptshareTransferManager_OnClick);
            // imageList_TransferManager_Icon
            this.imageList_TransferManager_Icon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList_TransferManager_Icon.ImageStream")));
            this.imageList_TransferManager_Icon.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList_TransferManager_Icon.Images.SetKeyName(0, "icon_transmng_64x64_1.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(1, "icon_transmng_64x64_2.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(2, "icon_transmng_64x64_3.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(3, "icon_transmng_64x64_4.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(4, "icon_transmng_64x64_5.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(5, "icon_transmng_64x64_6.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(6, "icon_transmng_64x64_7.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(7, "icon_transmng_64x64_8.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(8, "icon_transmng_64x64_9.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(9, "icon_transmng_64x64_10.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(10, "icon_transmng_64x64_11.png");
            this.imageList_TransferManager_Icon.Images.SetKeyName(11, "icon_transmng_64x64_12.png");
            #endregion
            #region adxRibbonButton_QuickActivation

            this.adxRibbonButton_QuickActivation.Caption = "...";
            this.adxRibbonButton_QuickActivation.Enabled = false;
            this.adxRibbonButton_QuickActivation.Id = "adxRibbonButton_559227a075484e0d867543ce74619aaf";
            this.adxRibbonButton_QuickActivation.Image = 1;
            this.adxRibbonButton_QuickActivation.ImageList = this.imageListExplorerButton_Small;
            this.adxRibbonButton_QuickActivation.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_QuickActivation.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_QuickActivation.Visible = false;
            this.adxRibbonButton_QuickActivation.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_QuickActivation_OnClick);
            // imageListExplorerButton_Small
            this.imageListExplorerButton_Small.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListExplorerButton_Small.ImageStream")));
            this.imageListExplorerButton_Small.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListExplorerButton_Small.Images.SetKeyName(0, "Fragezeichen_32x32.png");
            this.imageListExplorerButton_Small.Images.SetKeyName(1, "QUICK Logo_32x32.png");
            this.imageListExplorerButton_Small.Images.SetKeyName(2, "Zahnrad_32x32.png");
            this.imageListExplorerButton_Small.Images.SetKeyName(3, "lightbulb_32x32.png");
            this.imageListExplorerButton_Small.Images.SetKeyName(4, "add_friend_40x40_gray.png");
            #endregion
            #region adxRibbonButton_CryptshareSettings

            this.adxRibbonButton_CryptshareSettings.Caption = "...";
            this.adxRibbonButton_CryptshareSettings.Enabled = false;
            this.adxRibbonButton_CryptshareSettings.Id = "adxRibbonButton_f347d5c7d887461d8abee03e56aea929";
            this.adxRibbonButton_CryptshareSettings.Image = 2;
            this.adxRibbonButton_CryptshareSettings.ImageList = this.imageListExplorerButton_Small;
            this.adxRibbonButton_CryptshareSettings.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_CryptshareSettings.Ribbons = ((AddinExpress.MSO.ADXRibbons)25791823872L);
            this.adxRibbonButton_CryptshareSettings.Visible = false;
            this.adxRibbonButton_CryptshareSettings.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_CryptshareSettings_OnClick);

            #endregion
            #region adxRibbonButton_ContactSupport
            this.adxRibbonButton_ContactSupport.Caption = "...";
            this.adxRibbonButton_ContactSupport.Enabled = false;
            this.adxRibbonButton_ContactSupport.Id = "adxRibbonButton_a58ebfe97541408eae99845e7ecf3830";
            this.adxRibbonButton_ContactSupport.Image = 0;
            this.adxRibbonButton_ContactSupport.ImageList = this.imageListExplorerButton_Small;
            this.adxRibbonButton_ContactSupport.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_ContactSupport.InsertAfterIdMso = "GroupMailRespond";
            this.adxRibbonButton_ContactSupport.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_ContactSupport.Visible = false;
            this.adxRibbonButton_ContactSupport.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_ContactSupport_OnClick);
            #endregion
            #region adxRibbonButton_MakeAWish
            this.adxRibbonButton_MakeAWish.Caption = "...";
            this.adxRibbonButton_MakeAWish.Enabled = false;
            this.adxRibbonButton_MakeAWish.Id = "adxRibbonButton_bc130dbb89eb40d595957aa61acc3ebe";
            this.adxRibbonButton_MakeAWish.Image = 3;
            this.adxRibbonButton_MakeAWish.ImageList = this.imageListExplorerButton_Small;
            this.adxRibbonButton_MakeAWish.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_MakeAWish.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_MakeAWish.Visible = false;
            this.adxRibbonButton_MakeAWish.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_MakeAWish_OnClick);
            #endregion
            #region adxRibbonGroup_CryptshareMin
            this.adxRibbonGroup_CryptshareMin.Caption = "Cryptshare ";
            this.adxRibbonGroup_CryptshareMin.Controls.Add(this.adxRibbonMenu_CryptshareMin);
            this.adxRibbonGroup_CryptshareMin.Id = "adxRibbonGroup_0b2da0961e304edabe7c3c2a93fea9ba";
            this.adxRibbonGroup_CryptshareMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup_CryptshareMin.InsertAfterIdMso = "GroupMailRespond";
            this.adxRibbonGroup_CryptshareMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonGroup_CryptshareMin.Visible = false;
            #endregion
            #region adxRibbonMenu_CryptshareMin
            this.adxRibbonMenu_CryptshareMin.Caption = "Cryptshare";
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_TransferManagerMin);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonMenuSeparator1);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_RequestResponse);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_QuickActivationMin);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_SettingsMin);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonMenuSeparator2);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_SupportMin);
            this.adxRibbonMenu_CryptshareMin.Controls.Add(this.adxRibbonButton_MakeAWishMin);
            this.adxRibbonMenu_CryptshareMin.Enabled = false;
            this.adxRibbonMenu_CryptshareMin.Id = "adxRibbonMenu_2a5045514a5044648718ba9aa41d2f40";
            this.adxRibbonMenu_CryptshareMin.Image = 0;
            this.adxRibbonMenu_CryptshareMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonMenu_CryptshareMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu_CryptshareMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonMenu_CryptshareMin.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            #endregion
            #region adxRibbonButton_TransferManagerMin
            this.adxRibbonButton_TransferManagerMin.Caption = "TransferManager";
            this.adxRibbonButton_TransferManagerMin.Enabled = false;
            this.adxRibbonButton_TransferManagerMin.Id = "adxRibbonButton_4753f27e5ebc456da9fc1ddd3f1a47b7";
            this.adxRibbonButton_TransferManagerMin.Image = 2;
            this.adxRibbonButton_TransferManagerMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_TransferManagerMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_TransferManagerMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_TransferManagerMin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_CryptshareTransferManager_OnClick);
            #endregion
            #region adxRibbonMenuSeparator1
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_43d6b18cae1d467fb568fb1c5055baba";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            #endregion
            #region adxRibbonButton_RequestResponse
            this.adxRibbonButton_RequestResponse.Caption = "Request Response";
            this.adxRibbonButton_RequestResponse.Id = "adxRibbonButton_6c71f34ef710457cb1fc8bb462147d96";
            this.adxRibbonButton_RequestResponse.Image = 3;
            this.adxRibbonButton_RequestResponse.ImageList = this.imageListExplorerButton_Large;
            this.adxRibbonButton_RequestResponse.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_RequestResponse.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_RequestResponse.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_RequestResponse_OnClick);
            // imageListExplorerButton_Large
            this.imageListExplorerButton_Large.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListExplorerButton_Large.ImageStream")));
            this.imageListExplorerButton_Large.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListExplorerButton_Large.Images.SetKeyName(0, "QUICK Logo.png");
            this.imageListExplorerButton_Large.Images.SetKeyName(1, "Zahnrad.png");
            this.imageListExplorerButton_Large.Images.SetKeyName(2, "lightbulb_64x64.png");
            this.imageListExplorerButton_Large.Images.SetKeyName(3, "add_friend_40x40_gray.png");
            #endregion
            #region adxRibbonButton_QuickActivationMin
            this.adxRibbonButton_QuickActivationMin.Caption = "QUICK Activation";
            this.adxRibbonButton_QuickActivationMin.Enabled = false;
            this.adxRibbonButton_QuickActivationMin.Id = "adxRibbonButton_3858a2d351ed456ba1d3bd7637471d01";
            this.adxRibbonButton_QuickActivationMin.Image = 6;
            this.adxRibbonButton_QuickActivationMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_QuickActivationMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_QuickActivationMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_QuickActivationMin.Visible = false;
            this.adxRibbonButton_QuickActivationMin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_QuickActivation_OnClick);
            #endregion
            #region adxRibbonButton_SettingsMin

            this.adxRibbonButton_SettingsMin.Caption = "Settings";
            this.adxRibbonButton_SettingsMin.Enabled = false;
            this.adxRibbonButton_SettingsMin.Id = "adxRibbonButton_ad9e1f5a06f14001b5a020ceef8c2ac9";
            this.adxRibbonButton_SettingsMin.Image = 5;
            this.adxRibbonButton_SettingsMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_SettingsMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_SettingsMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_SettingsMin.Visible = false;
            this.adxRibbonButton_SettingsMin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_CryptshareSettings_OnClick);
            #endregion
            #region adxRibbonMenuSeparator2
            this.adxRibbonMenuSeparator2.Id = "adxRibbonMenuSeparator_f88c899b6aae4d7eb7e7085519750ce1";
            this.adxRibbonMenuSeparator2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            #endregion
            #region adxRibbonButton_SupportMin
            this.adxRibbonButton_SupportMin.Caption = "Support";
            this.adxRibbonButton_SupportMin.Enabled = false;
            this.adxRibbonButton_SupportMin.Id = "adxRibbonButton_47ef1b6a8b81475b86f7889bb689d832";
            this.adxRibbonButton_SupportMin.Image = 7;
            this.adxRibbonButton_SupportMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_SupportMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_SupportMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_SupportMin.Visible = false;
            this.adxRibbonButton_SupportMin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_ContactSupport_OnClick);
            #endregion
            #region adxRibbonButton_MakeAWishMin
            this.adxRibbonButton_MakeAWishMin.Caption = "Make A Wish";
            this.adxRibbonButton_MakeAWishMin.Enabled = false;
            this.adxRibbonButton_MakeAWishMin.Id = "adxRibbonButton_9d0ee6c054c14fc6845e9b60eb0f7f49";
            this.adxRibbonButton_MakeAWishMin.Image = 8;
            this.adxRibbonButton_MakeAWishMin.ImageList = this.imageListCryptshareRibbon;
            this.adxRibbonButton_MakeAWishMin.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton_MakeAWishMin.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton_MakeAWishMin.Visible = false;
            this.adxRibbonButton_MakeAWishMin.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton_MakeAWish_OnClick);
            #endregion

            #endregion
            #region Cryptshare Command Bar SendWithCryptshare
            // imageListCryptshareCommandBar
            this.imageListCryptshareCommandBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListCryptshareCommandBar.ImageStream")));
            this.imageListCryptshareCommandBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListCryptshareCommandBar.Images.SetKeyName(0, "icon_settings_16x16.png");
            this.imageListCryptshareCommandBar.Images.SetKeyName(1, "icon_transmng_16x16.png");
            // adxRibbonCommand_AttachFile
            this.adxRibbonCommand_AttachFile.Id = "adxRibbonCommand_f97bf7b0186543fc97857512a0f7d6b8";
            this.adxRibbonCommand_AttachFile.IdMso = "BrowseToAttach";
            this.adxRibbonCommand_AttachFile.Ribbons = ((AddinExpress.MSO.ADXRibbons)63895502851L);
            #endregion
            #region Email Classification
            this.imageList_EmailClassification_Icon.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList_EmailClassification_Icon.ImageSize = new System.Drawing.Size(64, 64);
            this.imageList_EmailClassification_Icon.TransparentColor = System.Drawing.Color.Transparent;

            this.imageList_EmailClassification_Color.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageList_EmailClassification_Color.ImageSize = new System.Drawing.Size(64, 64);
            this.imageList_EmailClassification_Color.TransparentColor = System.Drawing.Color.Transparent;

            #endregion
            // 
            // AddinModule
            // 
            this.AddinName = "Cryptshare for Outlook V2";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.OnRibbonBeforeLoad += new AddinExpress.MSO.ADXRibbonBeforeLoad_EventHandler(this.AddinModule_OnRibbonBeforeLoad);
        }

        /// <summary>
        /// Add-in Express asks for the container through this method; it is recreated lazily if it
        /// was never set.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// COM registration hook that delegates to ADXRegister, so that registering the assembly
        /// also registers the add-in with Office.
        /// </summary>
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// COM unregistration counterpart that delegates to ADXUnregister.
        /// </summary>
        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Adds nothing to the base behaviour of removing the add-in's controls.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        /// Procedure to execute after Outlooks startup has finished.
        /// </summary>
        internal void adxOutlookEvents_StartupOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failure in the startup worker is reported through ProcessException, but the rest
            // of the startup still runs.
            if (e.Error != null)
            {
                ControllerExceptionsStatic.ProcessException(e.Error, null);
            }

            // Languages are loaded first, so the ribbon captions and the transfer manager's
            // account list exist before the transfer manager can be shown below.
            InitiateLanguage();
            // A negative delay setting turns off the scan for notification emails that arrived
            // while Outlook was closed.
            if (PersistentDataModelUserSettings.Instance.SearchDelayTimerSecondsNewNotifications >= 0)
                ControllerDownloadManagerStatic.CheckForNotificationEmailsWhileOutlookWasShutdown();

            // show opened transfer manager if enabled
            if (PersistentDataModelUserSettings.Instance.LastTransferManagerView >= 0)
                ControllerTransferManagerStatic.ShowTransManager(PersistentDataModelUserSettings.Instance.LastTransferManagerView, true);
            // when transfer manager should not be opended automatically, but uri scheme is enabled show it despite for the trusted user settings link
            else if (PersistentDataModelUserSettings.Instance.UseCustomUriScheme &&
                string.IsNullOrEmpty(PersistentDataModelUserSettings.Instance.UriSchemeCustomUrl) &&
                PersistentDataModelUserSettings.Instance.LastTransferManagerView < 0)
            {
                // Reached when no transfer manager view was remembered, the custom URI scheme is
                // on and no custom URL is configured; the transfer manager then opens with view 1.
                ControllerTransferManagerStatic.ShowTransManager(1, true);
            }

            // Sent-folder events are hooked only when sent items are to be marked for deletion.
            if (PersistentDataModelUserSettings.Instance.MarkSentItemForDeletion)
            {
                this.AddinModuleEvents.ConnectADXEvents(OlDefaultFolders.olFolderSentMail);
            }

            // The request-response button in the compact menu follows its feature flag, which is
            // read once at startup.
            AddinModule.CurrentInstance.adxRibbonButton_RequestResponse.Visible =
                PersistentDataModelUserSettings.Instance.ActivateRequestResponseFeature;

            // Services are created after the language step; until this line, ItemContextService
            // and the other services are null.
            this.InitiateServices();

            //Enable ui elements after localization, versionchange and registration is finished.
            EnableUiElements();
            // Set only after the UI is enabled, so code that checks this flag sees a fully
            // initialised add-in.
            StartProcedureFinished = true;

            // Closes the timing entry opened for the startup sequence; the trace line below prints
            // the collected timings.
            MethodTimeLogger.TimeLogger.UnRegisterMethod("Add-In Startup with Worker Threads");

            log.Trace(MethodTimeLogger.TimeLogger.PrintResult());
        }
        /// <summary>
        /// Stores the 32-bit and 64-bit DLL paths as static values on RedemptionLoader, so they
        /// apply process-wide to later loads.
        /// </summary>
        internal static void UpdateRedemptionLoaderDllLocaltions(string path32, string path64)
        {
            RedemptionLoader.DllLocation32Bit = path32;
            RedemptionLoader.DllLocation64Bit = path64;
        }

        /// <summary>
        /// Enables ui elements of the Cryptshare Outlook Add-In at startup.
        /// </summary>
        private void EnableUiElements()
        {
            // Every control is first enabled unconditionally, with null checks. ActivateRibbonMenu
            // and LoadExplorerButtons, called at the end, then re-derive Enabled from group
            // visibility and the hide flags.
            if (adxRibbonButton_CryptshareSettings != null)
                adxRibbonButton_CryptshareSettings.Enabled = true;
            if (adxRibbonButton_CryptshareTransferManager != null)
                adxRibbonButton_CryptshareTransferManager.Enabled = true;
            if (adxRibbonButton_SendWithCryptshare != null)
                adxRibbonButton_SendWithCryptshare.Enabled = true;
            if (adxRibbonMenu_EmailClassification!= null)
                adxRibbonMenu_EmailClassification.Enabled = true;
            if (adxRibbonButton_ContactSupport!= null)
                adxRibbonButton_ContactSupport.Enabled = true;
            if (adxRibbonButton_QuickActivation != null)
                adxRibbonButton_QuickActivation.Enabled = true;
            if (adxRibbonButton_TransferManagerMin != null)
                adxRibbonButton_TransferManagerMin.Enabled = true;
            if (adxRibbonButton_QuickActivationMin != null)
                adxRibbonButton_QuickActivationMin.Enabled = true;
            if (adxRibbonButton_SettingsMin != null)
                adxRibbonButton_SettingsMin.Enabled = true;
            if (adxRibbonButton_SupportMin != null)
                adxRibbonButton_SupportMin.Enabled = true;
            if (adxRibbonButton_MakeAWish != null)
                adxRibbonButton_MakeAWish.Enabled = true;
            if (adxRibbonButton_MakeAWishMin != null)
                adxRibbonButton_MakeAWishMin.Enabled = true;


            // Recomputes Enabled from which ribbon group is visible, overriding the blanket
            // enabling above.
            ActivateRibbonMenu();
            // Runs last, so a button that the settings hide also ends up disabled, and a button
            // they show ends up enabled even if ActivateRibbonMenu disabled it.
            LoadExplorerButtons();
        }

        #region EmailClassification
        
        /// <summary>
        /// Loads the classification icons from the graphics folder next to the assembly, then
        /// creates the dynamic classification menu in the compose group. If any image file fails to
        /// load, the loop stops at that point and the error is logged, but the menu is still
        /// created with whatever images were already added. The menu starts disabled;
        /// EnableUiElements enables it only if this method ran first.
        /// </summary>
        public void LoadEmailClassificationButton()
        {
            try
            {
                string imageIconPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\graphics\\classification\\listicons\\";
                string imageColorPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\graphics\\classification\\baricons\\";
                // Runs for i = 0 through 25 inclusive, so each list gets 26 images, for example
                // list_icon_0.png through list_icon_25.png.
                for (int i = 0; i <= 25; i++)
                {
                    imageList_EmailClassification_Color.Images.Add(System.Drawing.Image.FromFile(imageIconPath + "list_icon_" + i + ".png"));
                    imageList_EmailClassification_Icon.Images.Add(System.Drawing.Image.FromFile(imageColorPath + "bar_icon_" + i + ".png"));
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to load email classification button prepare image lists!");

            }

            this.adxRibbonMenu_EmailClassification = new ADXRibbonMenu(this.components);
            // Because the menu is dynamic, Add-in Express raises OnCreate each time it opens, so
            // its entries follow the current classification list.
            this.adxRibbonMenu_EmailClassification.Dynamic = true;
            this.adxRibbonMenu_EmailClassification.Id = "adxRibbonMenu_8ab96419b0494b1294fc43016cb6ce06";
            this.adxRibbonMenu_EmailClassification.Image = 0;
            this.adxRibbonMenu_EmailClassification.ImageList = this.imageList_EmailClassification_Icon;
            this.adxRibbonMenu_EmailClassification.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu_EmailClassification.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            this.adxRibbonMenu_EmailClassification.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            this.adxRibbonMenu_EmailClassification.ItemSize = AddinExpress.MSO.ADXRibbonXItemSize.RibbonItemSizeLarge;
            this.adxRibbonMenu_EmailClassification.Visible = true;
            this.adxRibbonMenu_EmailClassification.OnCreate += new ADXRibbonCreateMenu_EventHandler(this.adxRibbonMenu_EmailClassification_OnCreate);
            // The menu is appended after the send button in the compose-window group.
            this.adxRibbonGroup_CryptshareButton.Controls.Add(this.adxRibbonMenu_EmailClassification);
            this.adxRibbonMenu_EmailClassification.Enabled = false;
        }

        /// <summary>
        /// Rebuilds the menu from scratch on each open. For every classification in the active list
        /// it adds a button and a separator after it, so a list of 3 classifications yields 6
        /// controls.
        /// </summary>
        private void adxRibbonMenu_EmailClassification_OnCreate(object sender, ADXRibbonCreateMenuEventArgs e)
        {
            e.Clear();
            foreach (EmailClassificationSettingsObj el in PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList)
            {
                e.AddControl(GetNewRibbonButton(el.Label, el.ID, el.ToolTip, el.ColorId));
                e.AddControl(GetNewSeparator(el.ID));
            }
        }
        /// <summary>
        /// The button's Id is the classification ID, which Btn_OnClick uses to find the
        /// classification again. Image is the ColorId used as an index into the classification
        /// color list.
        /// </summary>
        private ADXRibbonButton GetNewRibbonButton(string caption, string id, string screenTip, int colorId)
        {
            ADXRibbonButton adxRibbonButton = new ADXRibbonButton();
            adxRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.RibbonControlSizeLarge;
            adxRibbonButton.Image = colorId;
            adxRibbonButton.Description = screenTip;
            adxRibbonButton.ImageList = this.imageList_EmailClassification_Color;
            adxRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            adxRibbonButton.Id = id;
            adxRibbonButton.Caption = caption;
            adxRibbonButton.ScreenTip = screenTip;
            adxRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(Btn_OnClick);
            return adxRibbonButton;
        }

        /// <summary>
        /// Derives the separator's Id from the classification ID so that it differs from the
        /// button's Id; an ID of "C1" gives "separator_id_C1".
        /// </summary>
        private ADXRibbonMenuSeparator GetNewSeparator(string id)
        {
            ADXRibbonMenuSeparator adxRibbonButton = new ADXRibbonMenuSeparator();
            adxRibbonButton.Id = "separator_id_" + id.ToString();
            adxRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
            return adxRibbonButton;
        }
        /// <summary>
        /// Handles a click on a classification entry. Nothing happens if the clicked entry is
        /// already selected. Otherwise the old selection is cloned, the new one is selected, and
        /// StartSendWithCryptshare may reject the change, in which case the old selection is
        /// restored. On success the menu icon and tooltip are updated and the choice is stored for
        /// the active inspector. Any exception, including a null current selection, ends in the
        /// warning log.
        /// </summary>
        private void Btn_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                if ((sender as ADXRibbonButton).Id != PersistentDataModelEmailClassification.Instance.SelectedClassification.ID)
                {
                    EmailClassificationSettingsObj classificationOld = (EmailClassificationSettingsObj)PersistentDataModelEmailClassification.Instance.SelectedClassification.Clone();
                    if (PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare.HasValue)
                        classificationOld = (EmailClassificationSettingsObj)PersistentDataModelEmailClassification.Instance.SelectedClassification.Clone();

                    // The chained assignment stores the new selection in the singleton before the
                    // check runs, because AddOrCloseConditionForControllerMailInspector reads the
                    // selection from there. Find returns null if no classification has the clicked
                    // ID.
                    EmailClassificationSettingsObj classificationNew =
                        PersistentDataModelEmailClassification.Instance.SelectedClassification =
                        PersistentDataModelEmailClassification.Instance.ActiveClassificationObjectList.ClassificationSettingsList.Find(
                            x => x.ID.Equals((sender as ADXRibbonButton).Id));

                    if (!StartSendWithCryptshare(classificationOld, classificationNew))
                    {
                        // Reverting restores the previous classification object, so the singleton
                        // matches what the inspector's conditions were rolled back to.
                        PersistentDataModelEmailClassification.Instance.SelectedClassification = classificationOld;
                        return;
                    }

                    // The closed menu shows the icon of the chosen entry, and its caption as the
                    // screen tip.
                    adxRibbonMenu_EmailClassification.Image = (sender as ADXRibbonButton).Image;
                    adxRibbonMenu_EmailClassification.ScreenTip = (sender as ADXRibbonButton).Caption;

                    // The choice is recorded per inspector window so that
                    // SetClassificationViaMappingList can restore it when the user switches back
                    // to that window.
                    if (!DynamicModelInspectorAssignement.Instance.SelectedClassificationList.ContainsKey(AddinModule.CurrentInstance.OutlookApp.ActiveInspector()))
                    {
                        DynamicModelInspectorAssignement.Instance.SelectedClassificationList.Add(AddinModule.CurrentInstance.OutlookApp.ActiveInspector(), PersistentDataModelEmailClassification.Instance.SelectedClassification);
                    }
                    else
                    {
                        DynamicModelInspectorAssignement.Instance.SelectedClassificationList[AddinModule.CurrentInstance.OutlookApp.ActiveInspector()] = PersistentDataModelEmailClassification.Instance.SelectedClassification;
                    }
                }
            }
            catch (Exception exc)
            {
                log.Warn(exc, "Failed to select new classification button click!");
            }
        }

        /// <summary>
        /// Applies the selected classification's conditions to the active inspector and returns
        /// whether the change may go ahead. It returns true at once when the inspector has no
        /// add-in form, and false when that form has no controller. Both condition lists are copied
        /// as backups, and the classification conditions are removed and re-added for the new
        /// selection. A refused switch restores the backups and returns false. An exception is
        /// logged and the method returns true.
        /// </summary>
        public bool StartSendWithCryptshare(
            EmailClassificationSettingsObj classificationOld = null,
            EmailClassificationSettingsObj classificationNew = null)
        {
            bool startProcess = true;
            ControllerMailInspector controllerMailInspector = null;
            List<ICondition> backupCloseConditionList = null;
            List<ICondition> backupStartConditionList = null;
            try
            {
                // The form is looked up for the active inspector in the mail-inspector forms
                // collection; with no form, there are no conditions to adjust.
                InspectorSubpaneHost form = ControllerMailInspectorStatic.GetForm(AddinModule.CurrentInstance.OutlookApp.ActiveInspector(), AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);
                if (form == null) { return startProcess; }
                controllerMailInspector = form.WPFSubPaneHost.ControllerMailInspector;
                if(controllerMailInspector == null)
                {
                    log.Warn("controllerMailInspector is null; aborting sending process...");
                    return false;
                }

                // The lists are copied into new lists before RemoveClassificationCondition changes
                // the controller's lists, so a restore brings back the previous classification
                // conditions as well.
                if (form.WPFSubPaneHost.ControllerMailInspector.CloseConditionList != null) backupCloseConditionList = new List<ICondition>(form.WPFSubPaneHost.ControllerMailInspector.CloseConditionList);
                if (form.WPFSubPaneHost.ControllerMailInspector.StartConditionList != null) backupStartConditionList = new List<ICondition>(form.WPFSubPaneHost.ControllerMailInspector.StartConditionList);

                // Conditions from the previous classification are removed before the new one's
                // conditions are added, so the old ones do not remain in force.
                RemoveClassificationCondition(controllerMailInspector);

                // The check applies only when the new classification explicitly turns the feature
                // off while the controller's must-stay-activated condition holds; the user sees
                // that condition's dialog and the switch is refused.
                if (classificationNew != null)
                    if (classificationNew.UseCryptshare != null)
                        if (!classificationNew.UseCryptshare.Value &&
                            controllerMailInspector?.CryptshareHasToStayActivated?.Condition == true)
                        {
                            WindowConditionDialog windowCondition = new WindowConditionDialog(controllerMailInspector.CryptshareHasToStayActivated);
                            windowCondition.ShowDialog();
                            controllerMailInspector.StartConditionList = backupStartConditionList;
                            controllerMailInspector.CloseConditionList = backupCloseConditionList;
                            return false;
                        }

                // Adds the condition for the new selection; this can also switch sending on or
                // close the pane.
                AddOrCloseConditionForControllerMailInspector(controllerMailInspector, form);

                // Runs only when both the old and the new classification are known, which is true
                // for menu clicks from Btn_OnClick.
                if (classificationOld != null && classificationNew != null)
                    if (CheckClassificationConditionAllowedSwitch(controllerMailInspector, classificationOld, classificationNew))
                    {
                        controllerMailInspector.StartConditionList = backupStartConditionList;
                        controllerMailInspector.CloseConditionList = backupCloseConditionList;
                        return false;
                    }
            }
            catch (Exception e)
            {
                log.Warn(e, "Failed to start send with cryptshare! (Classification)");
            }
            return startProcess;
        }

        /// <summary>
        /// Returns true when the switch must be refused. That is the case when the old
        /// classification had the feature off, the new one has it on and the controller must stay
        /// deactivated, or the old one had it on, the new one has it off and the controller must
        /// stay activated. For example, off to on with CryptshareHasToStayDeactivated true returns
        /// true. If either UseCryptshare has no value, or a condition object is null, the exception
        /// yields false, so the switch is allowed.
        /// </summary>
        private bool CheckClassificationConditionAllowedSwitch(ControllerMailInspector controllerMailInspector, EmailClassificationSettingsObj classificationOld, EmailClassificationSettingsObj classificationNew)
        {
            try
            {
                return ((!classificationOld.UseCryptshare.Value && classificationNew.UseCryptshare.Value) &&
                    controllerMailInspector.CryptshareHasToStayDeactivated.Condition ||
                    (classificationOld.UseCryptshare.Value && !classificationNew.UseCryptshare.Value) &&
                    controllerMailInspector.CryptshareHasToStayActivated.Condition);
            }
            catch (Exception)
            {
                return false;
            }   
        }

        private void AddOrCloseConditionForControllerMailInspector(ControllerMailInspector controllerMailInspector, InspectorSubpaneHost form)
        {
            // Nothing is added when the selected classification leaves UseCryptshare unset or has
            // ColorId 0.
            if (PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare != null &&
                PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId != 0)
            {
                if (PersistentDataModelEmailClassification.Instance.SelectedClassification.UseCryptshare.Value)
                {
                    // A mandatory classification adds a close condition carrying a translated
                    // message and the classification label, and switches sending on if it is not
                    // already active.
                    controllerMailInspector.AddCloseCondition(
                        new CloseConditionClassificationCsMandatory(
                            Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("ClassificationForcedMsg", "Text"),
                            PersistentDataModelEmailClassification.Instance.SelectedClassification.Label));
                    if (!form.WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                        ControllerMailInspectorStatic.SendWithCryptshareButtonPressed(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector);
                }
                else
                {
                    // A classification that forbids the feature adds a start condition and closes
                    // the add-in pane through its close-button wrapper if sending is currently
                    // active.
                    controllerMailInspector.AddStartCondition(
                        new StartConditionClassificationCsForbidden(
                            Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("ClassificationCrySuppresedMsg", "Text"),
                            PersistentDataModelEmailClassification.Instance.SelectedClassification.Label));
                    if (form.WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive)
                        form.InspectorSubpaneHost_ADXCloseButtonClickWrapper(form, null);
                }
            }
        }

        /// <summary>
        /// Removes conditions by type. Args.AsRequired rejects a missing controller before anything
        /// is removed.
        /// </summary>
        public void RemoveClassificationCondition(ControllerMailInspector controller)
        {
            Args.AsRequired<ControllerMailInspector>(controller, "controller");
            controller.RemoveStartCondition(typeof(StartConditionClassificationCsForbidden));
            controller.RemoveCloseCondition(typeof(CloseConditionClassificationCsMandatory));
        }
        #endregion


        /// <summary>
        /// Sets the current users language to use for the user interface.
        /// This method is also initiating the LanguageConverter class.
        /// </summary>
        public void InitiateLanguage()
        {
            // Syncs the language XML files from the application folder into the user's AppData
            // folder. A file new to AppData is copied and registered in AvailableGuiLanguages. An
            // existing file is replaced when the packaged file's UNIXBuildTimeStamp is newer.
            // After that, the language dictionaries are registered, the ribbon captions are
            // translated, and the transfer manager's account filter is filled. Any exception stops
            // the remaining steps and is logged, and the finally block always closes the timing
            // entry.
            try
            {
                MethodTimeLogger.TimeLogger.RegisterMethod();

                DirectoryInfo di = new DirectoryInfo(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), @"languages\"));
                FileInfo[] fileInfos = di.GetFiles("*.xml");

                //import language resources to local application data folder
                //language designer tool requires localized appdata too so should always be done
                foreach (FileInfo fileInfo in fileInfos)
                {
                    // The existence check is made against the AppData copy, so each language file
                    // is copied the first time it appears in the application folder.
                    if (!File.Exists(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), @"languages\") + fileInfo.Name))
                    {
                        //new language pack is being used for the first time => copy it and update Dictionary
                        string tmpLangVer = String.Format("{0}.{1}", 20, 0);
                        // The dictionary key is the file name without its extension; "de-DE.xml"
                        // becomes "de-DE".
                        String tmpLablel = fileInfo.Name.Replace(".xml", "");
                        // An existing entry is removed first, because Dictionary.Add throws on a
                        // duplicate key.
                        if (PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.ContainsKey(tmpLablel))
                            PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.Remove(tmpLablel);
                        // The formatted string "20.0" is parsed with the invariant culture, so it
                        // reads as 20.0f even under cultures that use a decimal comma.
                        PersistentDataModelUserSettings.Instance.AvailableGuiLanguages.Add(tmpLablel, new LangValuePair(float.Parse(tmpLangVer, CultureInfo.InvariantCulture.NumberFormat), 0));

                        // This copy does not overwrite, which is safe here because the target was
                        // just found to be absent.
                        File.Copy(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), @"languages\") + fileInfo.Name, Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), @"languages\") + fileInfo.Name);
                    }
                    else //language pack was already in use => check for latest language pack (appdata pack could be outtaded after installing an update of the add-in)
                    {
                        log.Trace("Started to check if appdate language resources outtaded {0} ...", fileInfo);
                        XDocument appdataXDoc = XDocument.Load(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), @"languages\") + fileInfo.Name);
                        // Stays 0 when the AppData file lacks a readable timestamp, so any
                        // packaged file with a positive timestamp overwrites it below.
                        double appXmlTimestamp = 0;
                        try
                        {
                            appXmlTimestamp = Convert.ToDouble(appdataXDoc.Root.Attribute("UNIXBuildTimeStamp").Value);
                        }
                        catch (Exception exc)
                        {
                            log.Warn(exc, "Language pack {0} seems to be corrupt and will be overwritten", fileInfo);
                        }
                        XDocument assemblyXDoc = XDocument.Load(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), @"languages\") + fileInfo.Name);
                        // The packaged timestamp is not guarded; if it is missing, the exception
                        // leaves the loop and skips the remaining files and steps.
                        double asmXmlTimestamp = Convert.ToDouble(assemblyXDoc.Root.Attribute("UNIXBuildTimeStamp").Value);
                        // For example, an AppData timestamp of 1600000000 against a packaged
                        // timestamp of 1700000000 triggers the overwrite; equal timestamps keep
                        // the AppData copy.
                        if (appXmlTimestamp < asmXmlTimestamp)
                        {
                            log.Trace("Appdata language resources are outdated!");
                            log.Trace("Start to overwrite appdata language resources ...");
                            // Here the copy overwrites, replacing the outdated AppData file.
                            File.Copy(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), @"languages\") + fileInfo.Name, Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), @"languages\") + fileInfo.Name, true);
                            log.Trace("Finished to overwrite appdata language resources!");
                        }
                        else
                            log.Trace("Appdata language resources are up to date.");

                        log.Trace("Finished to check if appdate language resources outtaded {0}", fileInfo);
                    }
                }

                // Registers the dictionaries and selects the culture before
                // AdxElementsReloadLanguage calls Translate, so the captions come out in the
                // configured language.
                GetUILanguageFilesAndUpdateCulture();

                AdxElementsReloadLanguage();
                // Init Translation
                DynamicDataModelTransferManagerList.Instance.AvailableAccounts.Insert(0,
                    Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("ShowAllTransfersLabel", "Text"));
                // the user's accounts follow the "show all" entry, for the transfer manager's account filter
                foreach (var account in PersistentDataModelUserSettings.Instance.UserAccounts)
                    DynamicDataModelTransferManagerList.Instance.AvailableAccounts.Add(account.EMailAddress);
            }
            catch (Exception exc)
            {
                // A failure leaves the ribbon captions as they were set in InitializeComponent, or
                // from an earlier load.
                log.Error(exc, "Failed to load language!");
            }
            finally
            {
                // Runs even on failure, so the RegisterMethod call at the start always has a
                // matching UnRegisterMethod.
                MethodTimeLogger.TimeLogger.UnRegisterMethod();
            }
        }

        /// <summary>
        /// Gets available UI language-files
        /// </summary>
        private void GetUILanguageFilesAndUpdateCulture()
        {
            // Registers every language dictionary that LanguageController returns. It then makes
            // the first culture whose name equals the UILanguage setting current; if none matches,
            // the current culture is left unchanged.
            Dictionary<CultureInfo, string> LanguageFilesDictionary = LanguageController.GetUILanguageFiles();
            foreach (KeyValuePair<CultureInfo, string> language in LanguageFilesDictionary)
            {
                log.Trace("Start to register language dictionary {0} ...", language.Key);
                Tomers.WPF.Localization.LanguageDictionary.RegisterDictionary(language.Key, new XmlLanguageDictionary(language.Value));
                log.Trace("Finished to register language dictionary.");
            }

            //look which language file is configured and activate it
            foreach (CultureInfo language in LanguageFilesDictionary.Keys)
            {
                // CultureInfo.ToString returns the culture name, so a setting of "de-DE" matches
                // the de-DE culture.
                if (language.ToString() == PersistentDataModelUserSettings.Instance.UILanguage)
                {
                    log.Trace("Found language resource {0}", language);
                    log.Trace("Start to load language context ...");
                    Tomers.WPF.Localization.LanguageContext.Instance.Culture = language;
                    log.Trace("Finished to load language context.");
                    break;
                }
            }
        }
        /// <summary>
        /// Translates all elements (buttons, labels, ...), of Cryptshare Outlook Add-In in the ribbon interface.
        /// </summary>
        public void AdxElementsReloadLanguage()
        {
            // Sets every ribbon caption from the current language dictionary. Each full-group
            // button and its compact counterpart use the same key, so both show the same text.
            log.Trace("Start to process 'ADXElementsReloadLanguage' ...");
            adxRibbonButton_SendWithCryptshare.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("SendWithCryptshareBtn", "Text");
            adxRibbonGroup_CryptshareButton.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("CryptshareTwoPoint", "Text");
            adxRibbonButton_CryptshareSettings.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("CryptshareSettingsBtn", "Text");
            adxRibbonButton_SettingsMin.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("CryptshareSettingsBtn", "Text");
            adxRibbonButton_CryptshareTransferManager.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("CryptshareTransMngBtn", "Text");
            adxRibbonButton_TransferManagerMin.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("CryptshareTransMngBtn", "Text");
            adxRibbonButton_QuickActivation.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("QuickBtn", "Text");
            adxRibbonButton_QuickActivationMin.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("QuickBtn", "Text");
            adxRibbonButton_ContactSupport.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("SupportBtn", "Text");
            adxRibbonButton_SupportMin.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("SupportBtn", "Text");
            adxRibbonButton_MakeAWish.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("MakeAWishBtn", "Text");
            adxRibbonButton_MakeAWishMin.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("MakeAWishBtn", "Text");
            adxRibbonButton_RequestResponse.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("RequestResponseBtn", "Text");

            // Guarded by the feature flag, since the classification menu exists only after
            // LoadEmailClassificationButton.
            if(PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive)
                adxRibbonMenu_EmailClassification.Caption = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("EmailClassificationDropDwn", "Text");
            log.Trace("Finished to process 'ADXElementsReloadLanguage'.");
        }

        /// <summary>
        /// Shows either the simplified or the full ribbon group.
        /// </summary>
        public void ToggleRibbonMenuVisibility(bool toSimplifiedRibbon)
        {
            // Passing true shows only the compact group, and false shows only the full group.
            if (adxRibbonGroup_CryptshareMin != null)
                adxRibbonGroup_CryptshareMin.Visible = toSimplifiedRibbon;
            if (adxRibbonGroup_Cryptshare != null)
                adxRibbonGroup_Cryptshare.Visible = !toSimplifiedRibbon;
        }

        /// <summary>
        /// Activate/disable ribbon menu and hides ribbon elements if needed.
        /// </summary>
        public void ActivateRibbonMenu()
        {
            // Needs both groups. The compact menu is enabled only while the compact group is
            // visible, and the full group's buttons only while the full group is visible.
            if (adxRibbonGroup_CryptshareMin != null && adxRibbonGroup_Cryptshare != null)
            {
                if (adxRibbonMenu_CryptshareMin != null)
                    adxRibbonMenu_CryptshareMin.Enabled = adxRibbonGroup_CryptshareMin.Visible;
                if (adxRibbonButton_CryptshareTransferManager != null)
                    adxRibbonButton_CryptshareTransferManager.Enabled = adxRibbonGroup_Cryptshare.Visible;
                if (adxRibbonButton_QuickActivation != null)
                    adxRibbonButton_QuickActivation.Enabled = adxRibbonGroup_Cryptshare.Visible;
                if (adxRibbonButton_CryptshareSettings != null)
                    adxRibbonButton_CryptshareSettings.Enabled = adxRibbonGroup_Cryptshare.Visible;
                if (adxRibbonButton_ContactSupport != null)
                    adxRibbonButton_ContactSupport.Enabled = adxRibbonGroup_Cryptshare.Visible;
            }
        }

        #region AddinMoreImplementation
        /// <summary>
        /// Applies the classification assigned to the given inspector, or resets the selected classification if none is assigned.
        /// </summary>
        /// <param name="inspector">
        /// Inspector to look up the assigned classification for.
        /// </param>
        internal void SetClassificationViaMappingList(object inspector)
        {
            // Does nothing unless the classification feature is active, which is also when
            // adxRibbonMenu_EmailClassification is used below.
            if (!PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive) { return; }
            // FirstOrDefault on a dictionary returns a default pair with a null Key when no entry
            // matches; the key comparison is by reference between the Inspector and the passed
            // object.
            KeyValuePair<Inspector, EmailClassificationSettingsObj> tmpInspectorClassification = DynamicModelInspectorAssignement.Instance.SelectedClassificationList.FirstOrDefault(x => x.Key == inspector);
            if (tmpInspectorClassification.Key != null)
            {
                // Reference comparison, so the menu is updated only when a different
                // classification object is stored for this inspector.
                if (!(PersistentDataModelEmailClassification.Instance.SelectedClassification == tmpInspectorClassification.Value))
                {
                    PersistentDataModelEmailClassification.Instance.SelectedClassification = tmpInspectorClassification.Value;
                    adxRibbonMenu_EmailClassification.Image = PersistentDataModelEmailClassification.Instance.SelectedClassification.ColorId;
                    adxRibbonMenu_EmailClassification.ScreenTip = PersistentDataModelEmailClassification.Instance.SelectedClassification.ToolTip;
                }
            }
            else
            {
                // An inspector without a stored classification clears the global selection and
                // leaves it to ShowOrDeactivateEmailClassification to show or deactivate the
                // classification UI.
                PersistentDataModelEmailClassification.Instance.SelectedClassification = null;
                ControllerEmailClassificationStatic.ShowOrDeactivateEmailClassification(inspector);
            }
        }

        /// <summary>
        /// Centers the condition dialog to the inspector window and sets it to the front.
        /// </summary>
        /// <param name="inspector">
        /// The inspector/form, Cryptshare is processing the e-mail in.
        /// </param>
        internal void CenterConditionDialogAndMoveToFront(object inspector)
        {
            // Moves each condition dialog that belongs to the given inspector over its centre and
            // activates it. For example, an inspector at Left 100, Width 800 with a dialog of
            // Width 400 gives 100 + (400 − 200) = 300, which is then multiplied by the DPI scale
            // factor, giving 375 at a factor of 1.25. For non-Inspector objects the dialog is only
            // activated.
            if (DynamicModelInspectorAssignement.Instance.ConditionDialogList.Count == 0) { return; }

            foreach (WindowConditionDialog conditionDialog in DynamicModelInspectorAssignement.Instance.ConditionDialogList)
            {
                if (conditionDialog.ResponsibleInspector == inspector)
                {
                    if (inspector is Inspector inspector1)
                    {
                        conditionDialog.Left = (inspector1.Left + ((inspector1.Width / 2) - (conditionDialog.Width / 2))) * UIHelper.CalculateDpiScaleFactor();
                        conditionDialog.Top = (inspector1.Top + ((inspector1.Height / 2) - (conditionDialog.Height / 2))) * UIHelper.CalculateDpiScaleFactor();
                    }
                    conditionDialog.Activate();
                }
            }
        }

        /// <summary>
        /// Centers the transfer dialog to the inspector window and sets it to the front.
        /// </summary>
        /// <param name="inspector">
        /// The inspector/form, Cryptshare is processing the e-mail in.
        /// </param>
        internal void CenterTransferdialogAndMoveToFront(object inspector)
        {
            // Same centring and activation as for condition dialogs, applied to the transfer
            // dialogs registered for this inspector.
            if (DynamicModelInspectorAssignement.Instance.TransferDialogList.Count == 0) { return; }

            foreach (WindowTransferDialog transferDialog in DynamicModelInspectorAssignement.Instance.TransferDialogList)
            {
                if (transferDialog.ResponsibleInspector == inspector)
                {
                    if (inspector is Inspector inspector1)
                    {
                        transferDialog.Left = (inspector1.Left + ((inspector1.Width / 2) - (transferDialog.Width / 2))) * UIHelper.CalculateDpiScaleFactor();
                        transferDialog.Top = (inspector1.Top + ((inspector1.Height / 2) - (transferDialog.Height / 2))) * UIHelper.CalculateDpiScaleFactor();
                    }
                    transferDialog.Activate();
                }
            }
        }

        /// <summary>
        /// Centers the terms of use dialog to the inspector window and sets it to the front.
        /// </summary>
        /// <param name="inspector">
        /// The inspector/form, Cryptshare is processing the e-mail in.
        /// </param>
        internal void CenterTermsOfUseAndMoveToFront(object inspector)
        {
            // Same centring and activation, applied to the terms-of-use overlays registered for
            // this inspector.
            if (DynamicModelInspectorAssignement.Instance.TermsOfUseWindowList.Count == 0) { return; }

            foreach (WindowTermsOfUseOverlay termsOfUse in DynamicModelInspectorAssignement.Instance.TermsOfUseWindowList)
            {
                if (termsOfUse.ResponsibleInspector == inspector)
                {
                    if (inspector is Inspector inspector1)
                    {
                        termsOfUse.Left = (inspector1.Left + ((inspector1.Width / 2) - (termsOfUse.Width / 2))) * UIHelper.CalculateDpiScaleFactor();
                        termsOfUse.Top = (inspector1.Top + ((inspector1.Height / 2) - (termsOfUse.Height / 2))) * UIHelper.CalculateDpiScaleFactor();
                    }
                    termsOfUse.Activate();
                }
            }
        }

        private void adxRibbonButton_SendWithCryptshare_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Passes the mail-inspector forms collection, so that the form of the current
            // inspector can be found.
            ControllerMailInspectorStatic.SendWithCryptshareButtonPressed(this.adxOlFormsCollection_mailInspector);
        }
        private void adxRibbonButton_CryptshareSettings_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Opens the settings window modally; the ribbon click does not return until the window
            // is closed.
            WindowSettings ws = new WindowSettings();
            ws.ShowDialog();
        }

        private void adxRibbonButton_QuickActivation_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Opens the quick-activation window modally.
            WindowQuickRecoveryGenerate quickRecovery = new WindowQuickRecoveryGenerate();
            quickRecovery.ShowDialog();
        }

        public void adxRibbonButton_CryptshareTransferManager_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Opens the transfer manager with the same arguments as the startup fallback; both the
            // full and the compact transfer manager buttons land here.
            ControllerTransferManagerStatic.ShowTransManager(1, true);
        }

        private void adxRibbonButton_ContactSupport_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Both support buttons create the support-data mail here.
            ControllerSupportData.CreateSupportDataMail();
        }

        private void adxRibbonButton_MakeAWish_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Process.Start with an address hands it to the shell, which opens the default
            // handler, usually the browser.
            System.Diagnostics.Process.Start(makeAWishURL);
        }

        private void adxRibbonButton_RequestResponse_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Clicks before startup has finished do nothing, because ItemContextService is created
            // only in InitiateServices.
            if (ItemContextService != null)
            {
                CreateNotificationMailService createNotificationMailService = new CreateNotificationMailService();
                createNotificationMailService.ShowRequestResponseMail(ItemContextService);
            }
        }

        /// <summary>
        /// customize ribbon xml through code 
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddinModule_OnRibbonBeforeLoad(object sender, ADXRibbonBeforeLoadEventArgs e)
        {
            // Runs before Office loads the ribbon XML. Without an active explorer, or without
            // settings, the XML is left unchanged. With the visibility workaround on, the XML is
            // edited so the controls are fixed as visible. Otherwise the visibility and size of
            // the control objects are set from the settings. The explorer COM reference is
            // released in finally on every path.
            Explorer explorer = null;
            try
            {
                explorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (explorer == null)
                    return;

                if (PersistentDataModelUserSettings.Instance == null)
                {
                    log.Warn("The PersistentDataModel instance is null. Visibility workaround will be skipped. This may cause inconsistent behavior regarding hiding Ribbon elements.");
                    return;
                }
                if (PersistentDataModelUserSettings.Instance.ActivateVisibilityWorkaround)
                {
                    log.Info("Visibility workaround was applied.");
                    // Each getVisible="getVisible_Callback" attribute becomes visible="true", so
                    // those controls no longer ask the add-in for visibility, and the hide
                    // settings stop applying to them.
                    e.Xml = e.Xml.Replace("getVisible=\"getVisible_Callback\"", "visible=\"true\"");
                }
                else
                {
                    log.Info("Ribbon visibility workaround was disabled. If you are running in to visibility problem when loading two or more add-ins, enable the ActivateVisibilityWorkaround flag in the user settings.");
                    SetButtonVisibilities(PersistentDataModelUserSettings.Instance, this);
                    SetButtonSize(PersistentDataModelUserSettings.Instance, this);
                }
            }
            catch (Exception exc)
            {
                log.Error(exc, "Failed to process 'AddinModule_OnRibbonBeforeLoad'!");
            }
            finally
            {
                // The explorer is a COM object obtained above and is released explicitly rather
                // than left to the garbage collector.
                if (explorer != null) Marshal.ReleaseComObject(explorer);
            }
        }

        internal void SetButtonVisibilities(PersistentDataModelUserSettings persistentDataModel, AddinModule addinModule)
        {
            // Each button's visibility is the inverse of its hide flag; the full and the compact
            // variant of a button share a flag.
            addinModule.adxRibbonButton_ContactSupport.Visible = !persistentDataModel.HideContactSupportButton;
            addinModule.adxRibbonButton_SendWithCryptshare.Visible = !persistentDataModel.HideSendWithCryptshareButton;
            addinModule.adxRibbonButton_CryptshareSettings.Visible = !persistentDataModel.HideSettingsButton;
            addinModule.adxRibbonButton_QuickActivation.Visible = !persistentDataModel.HideActivateQuickButton;
            addinModule.adxRibbonButton_MakeAWish.Visible = !persistentDataModel.HideMakeAWishButton;
            addinModule.adxRibbonButton_SupportMin.Visible = !persistentDataModel.HideContactSupportButton;
            addinModule.adxRibbonButton_SettingsMin.Visible = !persistentDataModel.HideSettingsButton;
            addinModule.adxRibbonButton_QuickActivationMin.Visible = !persistentDataModel.HideActivateQuickButton;
            addinModule.adxRibbonButton_MakeAWishMin.Visible = !persistentDataModel.HideMakeAWishButton;
        }
        internal void SetButtonSize(PersistentDataModelUserSettings persistentDataModel, AddinModule addinModule)
        {
            // Collects the hide flags of the four optional explorer buttons. If three or four of
            // them are shown, the buttons keep their small images and default size.
            var buttonIncludedVisibility = new List<bool>() { persistentDataModel.HideMakeAWishButton, persistentDataModel.HideContactSupportButton, persistentDataModel.HideActivateQuickButton, persistentDataModel.HideSettingsButton };
            if (buttonIncludedVisibility.Count(x => !x) >= 3)
                return;

            // With at most two of the buttons shown, they switch to the large image list. Shown
            // buttons become large and hidden ones regular; for example, hiding everything except
            // Settings makes Settings the only large button.
            addinModule.adxRibbonButton_MakeAWish.ImageList = imageListExplorerButton_Large;
            addinModule.adxRibbonButton_ContactSupport.ImageList = imageListExplorerButton_Large;
            addinModule.adxRibbonButton_QuickActivation.ImageList = imageListExplorerButton_Large;
            addinModule.adxRibbonButton_CryptshareSettings.ImageList = imageListExplorerButton_Large;
            addinModule.adxRibbonButton_ContactSupport.Size = persistentDataModel.HideContactSupportButton ? ADXRibbonXControlSize.RibbonControlSizeRegular : ADXRibbonXControlSize.RibbonControlSizeLarge;
            addinModule.adxRibbonButton_QuickActivation.Size = persistentDataModel.HideActivateQuickButton ? ADXRibbonXControlSize.RibbonControlSizeRegular : ADXRibbonXControlSize.RibbonControlSizeLarge;
            addinModule.adxRibbonButton_CryptshareSettings.Size = persistentDataModel.HideSettingsButton ? ADXRibbonXControlSize.RibbonControlSizeRegular : ADXRibbonXControlSize.RibbonControlSizeLarge;
            addinModule.adxRibbonButton_MakeAWish.Size = persistentDataModel.HideMakeAWishButton ? ADXRibbonXControlSize.RibbonControlSizeRegular : ADXRibbonXControlSize.RibbonControlSizeLarge;
        }
        /// <summary>
        /// Intercepts the built-in attach-file command in a mail inspector. A hint window appears
        /// first when the per-user setting asks for it. For non-RTF mail with a minimum size of 0
        /// or more, the built-in dialog is cancelled and the add-in's own attachment dialog opens
        /// with that minimum. Errors, including the case of no active inspector, are logged, and
        /// both COM objects are released in finally.
        /// </summary>
        internal void adxRibbonCommand_AttachFile_OnAction(object sender, IRibbonControl control, bool pressed, ADXCancelEventArgs e)
        {
            _Inspector inspector = null;
            MailItem mail = null;
            try
            {
                inspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
                object currentItem = inspector.CurrentItem;
                if (currentItem is MailItem)
                {
                    mail = currentItem as MailItem;
                    string smtpAddress = EmailDataHelper.GetCurrentUserSmtpAddress();

                    // Settings are looked up per SMTP address of the current user, so different
                    // accounts can have different hints and limits.
                    if (DynamicDataModelSettings.Instance.GetDictValue<bool>(smtpAddress, "showPaperclipHint"))
                    {
                        WindowCryptshareHintOverlay hintOverlay = new WindowCryptshareHintOverlay();
                        hintOverlay.ShowDialog();
                    }

                    // Rich-text mails keep the built-in attach dialog regardless of the size
                    // setting.
                    if (mail.BodyFormat != OlBodyFormat.olFormatRichText)
                    {
                        int attachmentFileSizeMin = DynamicDataModelSettings.Instance.GetDictValue<int>(smtpAddress, "forceCryptshareAttachmentSizeMin");
                        log.Trace("User {0} force attachment size min {1}", smtpAddress, attachmentFileSizeMin);
                        // A negative minimum turns the redirect off; 0 or more cancels the Outlook
                        // dialog and opens the add-in's own.
                        if (attachmentFileSizeMin >= 0)
                        {
                            e.Cancel = true;
                            ControllerMailInspectorStatic.ShowAttachmentFileDialog(attachmentFileSizeMin);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc, "Failed to process 'adxRibbonCommand_AttachFile_OnAction'!");
            }
            finally
            {
                // The mail item is released before the inspector it was obtained from.
                if (mail != null) Marshal.ReleaseComObject(mail);
                if (inspector != null) Marshal.ReleaseComObject(inspector);
            }
        }

        /// <summary>
        /// Sets both Enabled and Visible of each optional explorer button, full and compact, from
        /// the hide settings. It runs last in EnableUiElements, so its values replace the Enabled
        /// state set by ActivateRibbonMenu for these buttons.
        /// </summary>
        private void LoadExplorerButtons()
        {
            log.Trace("Started to load explorer buttons ...");
            if (adxRibbonButton_ContactSupport != null)
            {
                adxRibbonButton_ContactSupport.Enabled = !PersistentDataModelUserSettings.Instance.HideContactSupportButton;
                adxRibbonButton_ContactSupport.Visible = !PersistentDataModelUserSettings.Instance.HideContactSupportButton;
            }
            if (adxRibbonButton_SupportMin != null)
            {
                adxRibbonButton_SupportMin.Enabled = !PersistentDataModelUserSettings.Instance.HideContactSupportButton;
                adxRibbonButton_SupportMin.Visible = !PersistentDataModelUserSettings.Instance.HideContactSupportButton;
            }
            if (adxRibbonButton_CryptshareSettings != null)
            {
                adxRibbonButton_CryptshareSettings.Enabled = !PersistentDataModelUserSettings.Instance.HideSettingsButton;
                adxRibbonButton_CryptshareSettings.Visible = !PersistentDataModelUserSettings.Instance.HideSettingsButton;
            }
            if (adxRibbonButton_SettingsMin != null)
            {
                adxRibbonButton_SettingsMin.Enabled = !PersistentDataModelUserSettings.Instance.HideSettingsButton;
                adxRibbonButton_SettingsMin.Visible = !PersistentDataModelUserSettings.Instance.HideSettingsButton;
            }
            if (adxRibbonButton_QuickActivation != null)
            {
                adxRibbonButton_QuickActivation.Enabled = !PersistentDataModelUserSettings.Instance.HideActivateQuickButton;
                adxRibbonButton_QuickActivation.Visible = !PersistentDataModelUserSettings.Instance.HideActivateQuickButton;
            }
            if (adxRibbonButton_QuickActivationMin != null)
            {
                adxRibbonButton_QuickActivationMin.Enabled = !PersistentDataModelUserSettings.Instance.HideActivateQuickButton;
                adxRibbonButton_QuickActivationMin.Visible = !PersistentDataModelUserSettings.Instance.HideActivateQuickButton;
            }
            if (adxRibbonButton_MakeAWish != null)
            {
                adxRibbonButton_MakeAWish.Enabled = !PersistentDataModelUserSettings.Instance.HideMakeAWishButton;
                adxRibbonButton_MakeAWish.Visible = !PersistentDataModelUserSettings.Instance.HideMakeAWishButton;
            }
            if (adxRibbonButton_MakeAWishMin != null)
            {
                adxRibbonButton_MakeAWishMin.Enabled = !PersistentDataModelUserSettings.Instance.HideMakeAWishButton;
                adxRibbonButton_MakeAWishMin.Visible = !PersistentDataModelUserSettings.Instance.HideMakeAWishButton;
            }
            log.Trace("Finished to load Explorer buttons.");
        }
        #endregion
    }
}
