/*
 * Runs one compose window's transfer dialog. The constructor creates the data model and makes it
 * the binding context. It then creates the navigation, attachment and recipient controllers, each
 * given this window. CryptshareTransferRequirementsAsync builds the transfer sequence object off
 * the UI thread with that model, reads the model's recipient and size figures, and picks the page
 * chain. StartTransfer hands the user's final selections to the same sequence object and closes
 * the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.transferdialog;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.views.main;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// The transfer dialog of one compose window: shows the pages of its navigation controller
    /// (declined recipients, oversized attachments, transfer settings, SMS numbers) once the
    /// server's requirements for the transfer are known.
    /// </summary>
    public partial class WindowTransferDialog : Window
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private readonly InspectorSubpaneHost _form;

        public Outlook.Inspector ResponsibleInspector { get; }

        public DynamicDataModelTransferDialog DynamicDataModelTransferDialog { get; }

        public ControllerNavigationTransferDialog ControllerNavigationTransferDialog { get; }

        public ControllerViewAttachments ControllerViewAttachments { get; }

        public ControllerViewRecipients ControllerViewRecipients { get; }

        public CryptshareTransferSequenceObj CryptTransSeqObj { get; private set; }

        public RecipientsTypeObj RecipientsType { get; private set; }

        public WindowTransferDialog(Outlook.Inspector inspector, InspectorSubpaneHost form)
        {
            InitializeComponent();
            ResponsibleInspector = inspector;
            _form = form;
            DynamicDataModelTransferDialog = new DynamicDataModelTransferDialog();
            // The XAML bindings read from this model.
            DataContext = DynamicDataModelTransferDialog;
            ControllerNavigationTransferDialog = new ControllerNavigationTransferDialog(this);
            ControllerViewAttachments = new ControllerViewAttachments(this);
            ControllerViewRecipients = new ControllerViewRecipients(this);
        }

        /// <summary>
        /// Asks the server for the transfer's policy in the background (the progress bar shows
        /// meanwhile), then sets up the pages the answer calls for.
        /// </summary>
        public async void CryptshareTransferRequirementsAsync(AccountSettingsObj accSettingsObj, RecipientsTypeObj recipients, ObservableCollection<AttachmentObj> attachments)
        {
            RecipientsType = recipients;
            cpBar.Visibility = Visibility.Visible;
            // The classification of the last transfer settings is set for this run: the selected
            // classification when classification is active, otherwise null.
            TransferSettingsObj transferSettings = PersistentDataModelUserSettings.Instance.LastTransferSettings;
            transferSettings.TransferClassification = ControllerEmailClassificationStatic.IsClassificationActiveForThisRun()
                ? PersistentDataModelEmailClassification.Instance.SelectedClassification
                : null;
            try
            {
                // Task.Run keeps the construction off the UI thread. The await resumes on the UI
                // thread, so the lines after it may touch controls such as cpBar.
                CryptTransSeqObj = await Task.Run(() => new CryptshareTransferSequenceObj(accSettingsObj, _form,
                    DynamicDataModelTransferDialog, attachments, recipients, this, transferSettings, ResponsibleInspector));
            }
            catch (Exception exc)
            {
                log.Error(exc, "Failed to prepare the transfer!");
                // When preparation fails, the dialog just closes after logging, and no page is
                // shown.
                Close();
                return;
            }
            cpBar.Visibility = Visibility.Collapsed;
            // If the window was closed during the wait, no pages are set up.
            if (!IsVisible) return;
            // When classification applies, the policy in the model is adjusted to the chosen
            // classification before the declined and size checks below read the model.
            if (transferSettings.IsClassificationEnabled())
                ControllerEmailClassificationStatic.RecorrectDynamicModelTransferDialogByClassificationSetting(DynamicDataModelTransferDialog.PolicyRuleDto, transferSettings.TransferClassification);

            bool declined = DynamicDataModelTransferDialog.DeclinedRecipientList.Count > 0;
            // An AllowedTransferSize of zero or less switches the size check off. Example: allowed
            // 100 and current 150 give oversize true; allowed 0 and current 150 give false.
            bool oversize = DynamicDataModelTransferDialog.AllowedTransferSize > 0
                            && DynamicDataModelTransferDialog.CurrentTransferSize > DynamicDataModelTransferDialog.AllowedTransferSize;
            if (oversize)
                ControllerViewAttachments.InitializeTransferIndicator(DynamicDataModelTransferDialog.AllowedTransferSize, DynamicDataModelTransferDialog.CurrentTransferSize);
            // Declined and oversize together give RecipientsAndAttachments. Only declined gives
            // DeclinedRecipientsOnly. Only oversize gives AttachmentsOnly. Neither gives
            // TransferOnly.
            ControllerNavigationTransferDialog.InitializeViewChain(
                declined && oversize ? ViewScenarios.RecipientsAndAttachments
                : declined ? ViewScenarios.DeclinedRecipientsOnly
                : oversize ? ViewScenarios.AttachmentsOnly
                : ViewScenarios.TransferOnly);
        }

        /// <summary>
        /// Uploads the files still selected to the recipients still accepted, with the settings of
        /// the settings page; the upload then goes on in the transfer manager.
        /// </summary>
        public void StartTransfer()
        {
            // This needs CryptshareTransferRequirementsAsync to have finished successfully; until
            // then CryptTransSeqObj is null.
            CryptTransSeqObj.StartUpload(DynamicDataModelTransferDialog.Attachments,
                DynamicDataModelTransferDialog.AcceptedRecipientList,
                ControllerNavigationTransferDialog.ViewTransferSettings);
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            DynamicModelInspectorAssignement.Instance.TransferDialogList.Remove(this);
        }
    }
}
