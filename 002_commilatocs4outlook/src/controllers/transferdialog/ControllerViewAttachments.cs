/*
 * Keeps the transfer size indicator of the transfer dialog in step with which attachments are
 * active. InitializeTransferIndicator stores the allowed size and has to run before
 * CalculateFileDeletion, which reads that stored value. Toggling goes through ChangeActiveStatus,
 * which flips the clicked item and every selected one. DetermineTransferSize then sums the active
 * files in megabytes and passes the sum to CalculateFileDeletion. That method rewrites the
 * percentages, label text and label colours on the dialog's data model and attachments view.
 */
using System.Windows;
using System.Windows.Media;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.windows;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    public class ControllerViewAttachments
    {
        #region Attributes

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Allowed size set by InitializeTransferIndicator; it stays 0 until then, so any
        /// percentage computed earlier comes out as 0 allowed.
        /// </summary>
        double _allowedTransferSize;
        double _overSize;
        WindowTransferDialog _winTransDia;
        /// <summary>
        /// Data model of the window passed in, read once in the constructor.
        /// </summary>
        DynamicDataModelTransferDialog _dynDaModel;

        #endregion

        #region Construction

        public ControllerViewAttachments(WindowTransferDialog winTransDia)
        {
            _winTransDia = winTransDia;
            _dynDaModel = winTransDia.DynamicDataModelTransferDialog;
        }

        #endregion

        #region Public Methods

        public void InitializeTransferIndicator(double allowedTransferSize, double transferSize)
        {
            _logger.Debug("Initializing transfer indicator...");
            _allowedTransferSize = allowedTransferSize;
            _overSize = transferSize - allowedTransferSize;
            // Share of the bar within the limit, e.g. allowed 10 with transfer size 25 gives 100 /
            // 25 * 10 = 40 percent allowed and 60 declined; the values are not clamped here, so a
            // transfer size below the allowed size gives more than 100.
            _dynDaModel.PercentAllowed =
            (100 / transferSize) *
            _allowedTransferSize; //Calculate the percentages for each indicator //((percent/Value)*allowedTransferSize)

            _dynDaModel.PercentDeclined =
            100 -
            _dynDaModel.PercentAllowed; //Calculate the percentages for Rest Indicator //(percent-PercentAllowed)

            _dynDaModel.TransSizeIndicatorVisiRedArrow = true; //Enbale visibility of red indicator arrow
            _dynDaModel.AttachmentMngDivLabel = LanguageDictionary.Current.Translate<string>("AttachmentMngDivUnderLabel",
                "Text");
        }

        #region Delete existing attachments

        /// <summary>
        /// Recomputes the indicator for a new transfer size in the same unit as the allowed size;
        /// when the size is under the limit the unclamped percentages are replaced by 100 and 0, so
        /// with an allowed size above 0 a size of 0, whose division gives Infinity, also ends at
        /// 100.
        /// </summary>
        public void CalculateFileDeletion(double transferSize)
        {
            _logger.Debug($"Calculating file deletion for transfer size ({transferSize})...");
            _dynDaModel.PercentAllowed = (100 / transferSize) * _allowedTransferSize;
            _dynDaModel.PercentDeclined = 100 - _dynDaModel.PercentAllowed;
            _dynDaModel.CurrentTransferSize = transferSize;

            // A size exactly equal to the allowed size takes the else branch, with the second
            // label text and colour.
            if (transferSize < _allowedTransferSize)
            {
                _dynDaModel.PercentAllowed = 100; //Calculate the percentages for each indicator
                _dynDaModel.PercentDeclined = 0; //Calculate the percentages for Rest Indicator Dynamic
                _dynDaModel.AttachmentMngDivLabel = LanguageDictionary.Current.Translate<string>("AttachmentMngDivOverLabel", "Text");
                // Both size labels on the attachments view get the same colour, one colour for
                // this branch and another in the else branch.
                _winTransDia.ControllerNavigationTransferDialog.ViewAttachments.lbOversize.Foreground =
                    (SolidColorBrush) new BrushConverter().ConvertFrom("#397d2a");
                _winTransDia.ControllerNavigationTransferDialog.ViewAttachments.lbCurrentSize.Foreground =
                    (SolidColorBrush) new BrushConverter().ConvertFrom("#397d2a");
            }
            else
            {
                _dynDaModel.AttachmentMngDivLabel = LanguageDictionary.Current.Translate<string>("AttachmentMngDivUnderLabel", "Text");
                _winTransDia.ControllerNavigationTransferDialog.ViewAttachments.lbOversize.Foreground =
                    (SolidColorBrush) new BrushConverter().ConvertFrom("#a71d23");
                _winTransDia.ControllerNavigationTransferDialog.ViewAttachments.lbCurrentSize.Foreground =
                    (SolidColorBrush) new BrushConverter().ConvertFrom("#a71d23");
            }
        }

        public void AcceptAttachments()
        {
            _logger.Trace("Accept attachment.");
            _winTransDia.ControllerNavigationTransferDialog.NextPage();
        }

        /// <summary>
        /// The clicked attachment is flipped here only when it is not selected; a selected one is
        /// flipped by the loop below along with the rest of the selection, so it is never flipped
        /// twice. A null attachment skips straight to flipping the selection and recomputing the
        /// size.
        /// </summary>
        public void ChangeActiveStatus(AttachmentObj attachment)
        {
            if (attachment != null)
            {
                if (attachment.IsSelected == false)
                {
                    attachment.IsActive = !attachment.IsActive;
                    _logger.Trace($"Change active status from not selected attachment {attachment.FileName} from {!attachment.IsActive} to {attachment.IsActive}.");
                }
            }

            DeactivateSelectedListboxItemsAlso();
            DetermineTransferSize();
        }

        public void ChangeItemSelectedStatus(AttachmentObj attachment)
        {
            if (attachment != null)
            {
                attachment.IsSelected = !attachment.IsSelected;
                _logger.Trace($"Change item selected status from attachment {attachment.FileName} from {!attachment.IsSelected} to {attachment.IsSelected}.");
            }
        }

        /// <summary>
        /// Flips IsActive of each selected attachment individually, so an active and an inactive
        /// selected item swap states rather than both taking one state.
        /// </summary>
        private void DeactivateSelectedListboxItemsAlso()
        {
            foreach (var aAttachment in _winTransDia.DynamicDataModelTransferDialog.Attachments)
            {
                if (aAttachment.IsSelected)
                {
                    aAttachment.IsActive = !aAttachment.IsActive;
                    _logger.Trace($"Change active status from selected attachment {aAttachment.FileName} from {!aAttachment.IsActive} to {aAttachment.IsActive}.");
                }
            }
        }

        #endregion

        public void DetermineTransferSize()
        {
            var encrChkBoxMainStatus = false;
            double newSize = 0;

            if (_winTransDia.DynamicDataModelTransferDialog.Attachments.Count > 0)
            {
                foreach (var aAttachment in _winTransDia.DynamicDataModelTransferDialog.Attachments)
                {
                    if (aAttachment.IsActive == true)
                    {
                        // FileSize divided twice by 1024 gives megabytes, e.g. 3145728 gives 3.0.
                        newSize += aAttachment.FileSize / 1024d / 1024d;
                        encrChkBoxMainStatus = true;
                    }
                }

                // With attachments present but none active, an encrypted message is forced; with
                // an empty list the flag keeps its previous value and the size passed on is 0.
                if (encrChkBoxMainStatus == false) _dynDaModel.EncyptedMsgForced = true;
                else _dynDaModel.EncyptedMsgForced = false;
            }

            _logger.Debug($"Determine transfer size from attachments. Result: {newSize}");
            // Goes through the window's ControllerViewAttachments property rather than calling
            // this instance directly.
            _winTransDia.ControllerViewAttachments.CalculateFileDeletion(newSize);
        }

        #endregion
    }
}
