using System.Collections.ObjectModel;
using System.Linq;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.transferdialog.dataobjects;

namespace com.milato.cs4outlook.models.attachmentmanager
{
    /// <summary>
    /// State of one compose pane: the files that go with the transfer, whether the pane is active
    /// or the mail already sent, the progress texts and the QUICK state of the verified sender.
    /// </summary>
    public class DynamicDataModelAttachmentManager : ModelBase
    {
        private bool _isCryptshareActive;
        private bool _circularProgressBarIsVisible;
        private string _circularProgressBarContent;
        private string _circularProgressBarContent2;

        public ObservableCollection<AttachmentObj> Attachments { get; } = new ObservableCollection<AttachmentObj>();

        /// <summary>
        /// Adds the file unless one of the same name is already listed (the transfer keeps files
        /// by name); the same file listed again stays listed once; false when another file of
        /// that name is listed.
        /// </summary>
        public bool AttachmentAdd(AttachmentObj attachment)
        {
            var listed = Attachments.FirstOrDefault(x => string.Equals(x.FileName, attachment.FileName, System.StringComparison.OrdinalIgnoreCase));
            if (listed != null)
                return string.Equals(listed.FilePath, attachment.FilePath, System.StringComparison.OrdinalIgnoreCase);
            Attachments.Add(attachment);
            return true;
        }

        public bool IsCryptshareActive
        {
            get => _isCryptshareActive;
            set { _isCryptshareActive = value; OnPropertyChanged(); }
        }

        public bool IsSent { get; set; }

        public bool LastActiveStateBeforeDropFile { get; set; }

        public bool CircularProgressBarIsVisible
        {
            get => _circularProgressBarIsVisible;
            set { _circularProgressBarIsVisible = value; OnPropertyChanged(); }
        }

        public string CircularProgressBarContent
        {
            get => _circularProgressBarContent;
            set { _circularProgressBarContent = value; OnPropertyChanged(); }
        }

        public string CircularProgressBarContent2
        {
            get => _circularProgressBarContent2;
            set { _circularProgressBarContent2 = value; OnPropertyChanged(); }
        }

        public bool IsVerificationQuickEnabled { get; set; }

        public bool RecoveryRequired { get; set; }

        public QuickRecoveryInformation RecoveryInformation { get; set; }
    }
}
