/*
 * Drives the page sequence of the transfer dialog window as a wizard. The four views are created
 * once in the constructor, and InitializeViewChain places some of them into an ordered chain for
 * the chosen scenario. It then sets the back and cancel button flags on the dialog's data model
 * and shows page 0. NextPage, PreviousPage and NavigateToPage move CurrentPage through the chain
 * and pass the chosen view to PageTransitionControl. Navigation needs InitializeViewChain first,
 * because the chain starts empty.
 */
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    public class ControllerNavigationTranferDialog
    {
        public WindowTransferDialog _winTransDia;
        private ViewRecipients ViewRecipients;
        public ViewAttachments ViewAttachments;
        public ViewTransferSettings ViewTransferSettings;
        public ViewNumberSelection ViewNumberSelection;

        public int CurrentPage { get; set; }
        /// <summary>
        /// The ordered pages of the current wizard; CurrentPage is an index into this list.
        /// </summary>
        public List<UserControl> viewChain;

        public ControllerNavigationTranferDialog(WindowTransferDialog winTransDia)
        {
            _winTransDia = winTransDia;
            viewChain = new List<UserControl>();
            // The same view instances are placed into every chain built later.
            ViewRecipients = new ViewRecipients(_winTransDia);
            ViewAttachments = new ViewAttachments(_winTransDia);
            ViewTransferSettings = new ViewTransferSettings(_winTransDia);
            ViewNumberSelection = new ViewNumberSelection(_winTransDia);
        }

        public void InitializeViewChain(ViewScenarios scenarios)
        {
            // Clearing first keeps repeated initialisation from stacking pages.
            viewChain.Clear();
            // Any other scenario value adds no leading pages, so the chain starts at transfer
            // settings.
            switch (scenarios)
            {
                case ViewScenarios.RecipientsAndAttachments:
                    viewChain.Add(ViewRecipients);
                    viewChain.Add(ViewAttachments);
                    break;
                case ViewScenarios.DeclinedRecipientsOnly:
                    viewChain.Add(ViewRecipients);
                    break;
                case ViewScenarios.AttachmentsOnly:
                    viewChain.Add(ViewAttachments);
                    break;
            }
            // Transfer settings always follow the scenario pages.
            viewChain.Add(ViewTransferSettings);
            //Add the "Confirm Number Selection" Page in the Wizard only, if SMS-Authentication is activated.
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature)
            {
                viewChain.Add(ViewNumberSelection);
            }
            SetVisibilityState();
            NavigateToPage(0);
        }

        private void SetVisibilityState()
        {
            // A page that is not first gets Back instead of Cancel. For RecipientsAndAttachments
            // the chain is Recipients, Attachments, TransferSettings, so both checks give indexes
            // above 0 and both pages show Back.
            if (viewChain.IndexOf(ViewTransferSettings) > 0)
            {
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnBack = true;
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnCancel = false;
            }
            else
            {
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnBack = false;
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnCancel = true;
            }
            // IndexOf returns -1 when attachments are not in the chain, which also takes the
            // Cancel branch.
            if (viewChain.IndexOf(ViewAttachments) > 0)
            {
                _winTransDia.DynamicDataModelTransferDialog.AttachmentsDialogVisiBtnBack = true;
                _winTransDia.DynamicDataModelTransferDialog.AttachmentsDialogVisiBtnCancel = false;
            }
            else
            {
                _winTransDia.DynamicDataModelTransferDialog.AttachmentsDialogVisiBtnBack = false;
                _winTransDia.DynamicDataModelTransferDialog.AttachmentsDialogVisiBtnCancel = true;
            }
        }

        public void NextPage()
        {
            // On the last page this does nothing.
            if (CurrentPage < viewChain.Count - 1)
            {
                CurrentPage++;
                _winTransDia.PageTransitionControl.ShowPage(viewChain[CurrentPage]);
            }
        }
        public void PreviousPage()
        {
            if ((CurrentPage <= viewChain.Count - 1))
            {
                CurrentPage--;
                _winTransDia.PageTransitionControl.ShowPage(viewChain[CurrentPage]);
            }

        }

        public void NavigateToPage(int pageNumber)
        {
            // Out-of-range page numbers are ignored and CurrentPage stays unchanged.
            if (pageNumber <= viewChain.Count - 1 && pageNumber >= 0)
            {
                CurrentPage = pageNumber;
                _winTransDia.PageTransitionControl.ShowPage(viewChain[pageNumber]);
            }

        }

        public void CloseDialog()
        {
            if (_winTransDia != null)
            {
                _winTransDia.Close();
            }
        }
    }
}
