using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.attachmentmanager;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.models.attachmentmanager;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.views.main
{
    /// <summary>
    /// The compose pane: pane 0 asks for the sender verification code, pane 1 lists the files
    /// that go with the transfer. Its controller runs the mail's transfer sequence.
    /// </summary>
    public partial class WPFSubpaneHost : UserControl
    {
        public ControllerMailInspector ControllerMailInspector { get; }

        public DynamicDataModelAttachmentManager DynamicModelAttachmentManager { get; }

        public InspectorSubpaneHost ResponsibleInspector { get; private set; }

        public bool IsClientVerified { get; set; }

        public int ActivePane { get; private set; }

        public WPFSubpaneHost()
        {
            InitializeComponent();
            DynamicModelAttachmentManager = new DynamicDataModelAttachmentManager();
            DataContext = DynamicModelAttachmentManager;
            DynamicModelAttachmentManager.PropertyChanged += DynamicModelAttachmentManager_PropertyChanged;
            ControllerMailInspector = new ControllerMailInspector(this, DynamicDataModelSettings.Instance,
                PersistentDataModelUserSettings.Instance, new CryptshareService(PersistentDataModelUserSettings.Instance));

            CommandBindings.Add(new CommandBinding(CustomCommands.OpenFileDialogCommand, CustomCommands.ExecuteOpenFileDialogCommand, CustomCommands.CanExecuteOpenFileDialogCommand));
            lvAttachments.CommandBindings.Add(new CommandBinding(CustomCommands.RemoveSelectedAttachmentsCommand, CustomCommands.ExecuteRemoveSelectedAttachmentsCommand, CustomCommands.CanExecuteRemoveSelectedAttachmentsCommand));
            ChangePane(0);
        }

        public void SetResponsibleInspector(InspectorSubpaneHost form)
        {
            ResponsibleInspector = form;
        }

        /// <summary>
        /// 0 shows the verification pane, 1 the attachment list.
        /// </summary>
        public void ChangePane(int pane)
        {
            ActivePane = pane;
            ViewVerification.Visibility = pane == 0 ? Visibility.Visible : Visibility.Collapsed;
            AttachmentPane.Visibility = pane == 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Called once the listed files went back to the Outlook mail as normal attachments: the
        /// pane's list no longer holds them.
        /// </summary>
        public void AttacheFilesToOutlookMail()
        {
            DynamicModelAttachmentManager.Attachments.Clear();
        }

        /// <summary>
        /// The texts also change from background work (zipping), so the labels are set on the
        /// pane's own thread.
        /// </summary>
        private void DynamicModelAttachmentManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                cpBar.lbState.Content = DynamicModelAttachmentManager.CircularProgressBarContent;
                cpBar.lbState2.Content = DynamicModelAttachmentManager.CircularProgressBarContent2;
            }));
        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] paths && paths.Any())
                ControllerMailInspector.DropFilesToAttachmentManager(new List<string>(paths));
        }
    }
}
