using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;
using NLog;
using ViewAttachments = com.milato.cs4outlook.views.transferdialog.ViewAttachments;
using ViewNumberSelection = com.milato.cs4outlook.views.transferdialog.ViewNumberSelection;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    /// <summary>
    /// Drives the transfer dialog's page sequence: builds an ordered chain of views for a scenario
    /// and moves the shown page through it by index.
    /// </summary>
    public class ControllerNavigationTransferDialog
    {
        private readonly ViewRecipients _viewRecipients;

        /// <summary>
        /// Ordered pages for the current scenario; CurrentPage indexes into this list, so every
        /// index change must stay within its bounds.
        /// </summary>
        private readonly List<UserControl> _viewChain;

        // The TransferDialog window the views are showing and
        // navigating within.
        private readonly WindowTransferDialog _winTransDia;

        private static Logger _logger = NLog.LogManager.GetCurrentClassLogger();


        public com.milato.cs4outlook.views.transferdialog.ViewAttachments ViewAttachments { get; private set; }
        
        public com.milato.cs4outlook.views.transferdialog.ViewNumberSelection ViewNumberSelection { get; private set; }
 
        public ViewTransferSettings ViewTransferSettings { get; private set; }


        /// <summary>
        /// Index into the view chain of the page being shown; settable from outside, so callers are
        /// expected to keep it within range.
        /// </summary>
        public int CurrentPage { get; set; }

        public ControllerNavigationTransferDialog(WindowTransferDialog winTransDia)
        {
            _logger.Debug("Initializing ControllerNavigationTransferDialog...");
            _winTransDia = winTransDia;

            _viewChain = new List<UserControl>();

            _viewRecipients = new ViewRecipients(_winTransDia);
            ViewAttachments = new ViewAttachments(_winTransDia);
            ViewTransferSettings = new ViewTransferSettings(_winTransDia);
            ViewNumberSelection = new ViewNumberSelection(_winTransDia);
        }

        /// <summary>
        /// Rebuilds the chain from scratch, so calling it again replaces the previous sequence.
        /// Transfer settings always follow the scenario pages, and number selection is appended
        /// last only when the SMS gateway feature is on.
        /// </summary>
        public void InitializeViewChain(ViewScenarios scenarios)
        {
            _logger.Debug("Setting up view chain...");
            _viewChain.Clear();

            switch (scenarios)
            {
                case ViewScenarios.RecipientsAndAttachments:
                    _viewChain.Add(_viewRecipients);
                    _viewChain.Add(ViewAttachments);
                    break;

                case ViewScenarios.DeclinedRecipientsOnly:
                    _viewChain.Add(_viewRecipients);
                    break;

                case ViewScenarios.AttachmentsOnly:
                    _viewChain.Add(ViewAttachments);
                    break;
            }

            // Added for every scenario, so an unlisted scenario value still yields a chain that
            // starts with this page.
            _viewChain.Add(ViewTransferSettings);
            
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature)
                _viewChain.Add(ViewNumberSelection);

            // Must run after the chain is complete, because button visibility depends on each
            // view's position in it.
            SetVisibilityState();
            // Always starts at the first page of the new chain.
            NavigateToPage(0);
        }

        /// <summary>
        /// Sets the visibility state.
        /// </summary>
        private void SetVisibilityState()
        {
            _logger.Debug("Setting visibility state...");

            // A view that is not first in the chain gets a Back button instead of Cancel; IndexOf
            // returns -1 when the view is absent, which also counts as first. For example, with
            // recipients then attachments, the settings view sits at index 2 and shows Back.
            if (_viewChain.IndexOf(ViewTransferSettings) > 0)
            {
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnBack = true;
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnCancel = false;
            }
            else
            {
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnBack = false;
                _winTransDia.DynamicDataModelTransferDialog.TransferDialogVisiBtnCancel = true;
            }

            // Same rule for the attachments view: it shows Back only when recipients come before
            // it.
            if (_viewChain.IndexOf(ViewAttachments) > 0)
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

        /// <summary>
        /// Changes the current user control to the next one.
        /// </summary>
        public void NextPage()
        {
            _logger.Trace("Showing next page...");

            // Continue only if there are further user controls available.
            if (CurrentPage < _viewChain.Count - 1)
            {
                // Navigate to the next control and change the index representing which one is the current one.
                ++CurrentPage;

                _winTransDia.PageTransitionControl.ShowPage(_viewChain[CurrentPage]);
            }
        }

        /// <summary>
        /// Changes the current user control to the previous one.
        /// </summary>
        public void PreviousPage()
        {
            _logger.Trace("Showing previous page...");

            // Only the upper bound is checked here; the index is decremented without a lower-bound
            // check.
            if (CurrentPage <= _viewChain.Count - 1)
            {
                // Navigate to the last page and change the index representing which one is the current one.
                --CurrentPage;

                _winTransDia.PageTransitionControl.ShowPage(_viewChain[CurrentPage]);
            }
        }

        /// <summary>
        /// Navigates to the specified page by its index
        /// </summary>
        /// <param name="pageNumber"> 
        /// The index of the page to navigate to 
        /// </param>
        public void NavigateToPage(int pageNumber)
        {
            _logger.Debug($"Navigation to page {pageNumber}...");

            // Make sure the specified page is within bounds.
            if (pageNumber <= _viewChain.Count - 1 && pageNumber >= 0)
            {
                CurrentPage = pageNumber;
                _winTransDia.PageTransitionControl.ShowPage(_viewChain[pageNumber]);
            }
        }

        public void CloseDialog()
        {
            _winTransDia?.Close();
        }
    }
}
