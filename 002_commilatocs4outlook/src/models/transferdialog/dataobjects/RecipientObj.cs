/*
 * Holds one recipient address for the transfer dialog with a deletion mark that raises a change
 * notification when set; the constructor clears the mark through the setter, so it notifies once
 * on creation.
 */
namespace com.milato.cs4outlook.models.transferdialog.dataobjects
{
    public class RecipientObj : ModelBase
    {
        private bool _isMarkedForDeletion = false;
        public string EmailAddress { get; set; }
        public RecipientObj(string address)
        {
            EmailAddress = address;
            IsMarkedForDeletion = false;
        }

        public bool IsMarkedForDeletion
        {
            get => _isMarkedForDeletion;
            set
            {
                _isMarkedForDeletion = value;
                OnPropertyChanged("IsMarkedForDeletion");
            }
        }
    }
}
