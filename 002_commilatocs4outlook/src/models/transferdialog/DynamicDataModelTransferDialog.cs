/*
 * Holds the state the transfer dialog's pages bind to. Every property setter stores the value and
 * raises PropertyChanged through Set. Set does not compare the old and new values, so every
 * assignment notifies, even when the value is unchanged. The two recipient lists are fixed
 * instances, so they must be changed in place. The other collections and the dictionary can be
 * replaced whole, and replacing one raises a change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using Cryptshare.API;

namespace com.milato.cs4outlook.models.transferdialog
{
    /// <summary>
    /// What the pages of the transfer dialog show: the recipients the policy accepts or declines,
    /// the attachments against the allowed size, the policy and the QUICK states, and the states
    /// of the dialog's buttons.
    /// </summary>
    public class DynamicDataModelTransferDialog : ModelBase
    {
        /// <summary>
        /// Starts as an empty collection, so bindings never see null.
        /// </summary>
        private ObservableCollection<AttachmentObj> _attachments = new ObservableCollection<AttachmentObj>();
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        private ObservableCollection<RecipientAddressBookEntryWrapperObj> _recipientListAddressBookEntryReference;
        private WrapperPolicyObj _policyRuleDto;
        /// <summary>
        /// Starts empty. Replacing the whole dictionary notifies, but adding or removing entries
        /// raises no notification, because a Dictionary does not report its own changes.
        /// </summary>
        private IDictionary<string, QuickConnectionState> _quickConnectionUserStates = new Dictionary<string, QuickConnectionState>();
        private double _percentAllowed;
        private double _percentDeclined;
        private double _currentTransferSize;
        private int _allowedTransferSize;
        private bool _transSizeIndicatorVisiRedArrow;
        private string _attachmentMngDivLabel;
        private bool _encyptedMsgForced;
        private bool _circularProgressBarIsVisible;
        /// <summary>
        /// Starts at 1; the recipients page uses it as the row span of the accepted list.
        /// </summary>
        private int _recipientsDialogAcceptedRecipientsRowSpan = 1;
        /// <summary>
        /// The declined list is visible from the start. The Cancel buttons also start visible,
        /// while the Back buttons start hidden because a bool defaults to false.
        /// </summary>
        private bool _recipientsDialogVisiDeclinedRecipients = true;
        private bool _transferDialogVisiBtnBack;
        private bool _transferDialogVisiBtnCancel = true;
        private bool _attachmentsDialogVisiBtnBack;
        private bool _attachmentsDialogVisiBtnCancel = true;

        /// <summary>
        /// Get-only, so views bind to one instance for the model's lifetime. Callers must Clear and
        /// Add rather than assign a new list; ObservableCollection then reports each change.
        /// </summary>
        public ObservableCollection<RecipientObj> AcceptedRecipientList { get; } = new ObservableCollection<RecipientObj>();
        public ObservableCollection<RecipientObj> DeclinedRecipientList { get; } = new ObservableCollection<RecipientObj>();

        public ObservableCollection<AttachmentObj> Attachments { get { return _attachments; } set { Set(ref _attachments, value); } }
        public ObservableCollection<RecipientAddressBookEntryWrapperObj> RecipientListAddressBookEntryReference { get { return _recipientListAddressBookEntryReference; } set { Set(ref _recipientListAddressBookEntryReference, value); } }
        public WrapperPolicyObj PolicyRuleDto { get { return _policyRuleDto; } set { Set(ref _policyRuleDto, value); } }
        public IDictionary<string, QuickConnectionState> QuickConnectionUserStates { get { return _quickConnectionUserStates; } set { Set(ref _quickConnectionUserStates, value); } }

        /// <summary>Share of the attachments' size within, and beyond, the allowed size (percent).</summary>
        public double PercentAllowed { get { return _percentAllowed; } set { Set(ref _percentAllowed, value); } }
        /// <summary>
        /// The setters take any value, and nothing here makes PercentAllowed and PercentDeclined
        /// add up to 100, so whoever sets them must keep them consistent.
        /// </summary>
        public double PercentDeclined { get { return _percentDeclined; } set { Set(ref _percentDeclined, value); } }
        /// <summary>Size of the attachments and the policy's limit, in megabytes.</summary>
        public double CurrentTransferSize { get { return _currentTransferSize; } set { Set(ref _currentTransferSize, value); } }
        /// <summary>
        /// This is an int, unlike CurrentTransferSize, so any comparison between the two mixes
        /// whole and fractional megabytes.
        /// </summary>
        public int AllowedTransferSize { get { return _allowedTransferSize; } set { Set(ref _allowedTransferSize, value); } }
        public bool TransSizeIndicatorVisiRedArrow { get { return _transSizeIndicatorVisiRedArrow; } set { Set(ref _transSizeIndicatorVisiRedArrow, value); } }
        public string AttachmentMngDivLabel { get { return _attachmentMngDivLabel; } set { Set(ref _attachmentMngDivLabel, value); } }
        public bool EncyptedMsgForced { get { return _encyptedMsgForced; } set { Set(ref _encyptedMsgForced, value); } }
        public bool CircularProgressBarIsVisible { get { return _circularProgressBarIsVisible; } set { Set(ref _circularProgressBarIsVisible, value); } }

        public int RecipientsDialogAcceptedRecipientsRowSpan { get { return _recipientsDialogAcceptedRecipientsRowSpan; } set { Set(ref _recipientsDialogAcceptedRecipientsRowSpan, value); } }
        public bool RecipientsDialogVisiDeclinedRecipients { get { return _recipientsDialogVisiDeclinedRecipients; } set { Set(ref _recipientsDialogVisiDeclinedRecipients, value); } }
        public bool TransferDialogVisiBtnBack { get { return _transferDialogVisiBtnBack; } set { Set(ref _transferDialogVisiBtnBack, value); } }
        public bool TransferDialogVisiBtnCancel { get { return _transferDialogVisiBtnCancel; } set { Set(ref _transferDialogVisiBtnCancel, value); } }
        public bool AttachmentsDialogVisiBtnBack { get { return _attachmentsDialogVisiBtnBack; } set { Set(ref _attachmentsDialogVisiBtnBack, value); } }
        public bool AttachmentsDialogVisiBtnCancel { get { return _attachmentsDialogVisiBtnCancel; } set { Set(ref _attachmentsDialogVisiBtnCancel, value); } }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name. For example, the
        /// PercentAllowed setter notifies "PercentAllowed" without passing a string.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            // The notification is raised after the field is stored, so handlers that read the
            // property already see the new value.
            OnPropertyChanged(propertyName);
        }
    }
}
