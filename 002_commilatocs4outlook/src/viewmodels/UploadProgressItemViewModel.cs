using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models;
using NLog;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// One upload of the transfer manager. Its close button asks first; confirmed, it cancels the
    /// upload while it runs, or takes a finished one off the list.
    /// </summary>
    internal class UploadProgressItemViewModel : INotifyPropertyChanged, IProgressItemViewModel
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private Visibility _closeDialogVisibility = Visibility.Collapsed;

        public UploadProgressItemViewModel(TransferUploadInfoObj transferUploadInfoObj)
        {
            TransferUploadInfoObj = transferUploadInfoObj;
            CloseCommand = new ActionCommand(x => CloseButton());
            RemoveItemCommand = new ActionCommand(x => RemoveItem(x is bool result ? result : bool.TryParse(x as string, out result) && result));
        }

        public TransferUploadInfoObj TransferUploadInfoObj { get; }

        public ICommand CloseCommand { get; }

        public ICommand RemoveItemCommand { get; }

        public Visibility CloseDialogVisibility
        {
            get { return _closeDialogVisibility; }
            set
            {
                _closeDialogVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CloseDialogVisibility)));
            }
        }

        public void CloseButton()
        {
            CloseDialogVisibility = Visibility.Visible;
        }

        public void RemoveItem(bool result)
        {
            CloseDialogVisibility = Visibility.Collapsed;
            if (!result)
                return;

            if (TransferUploadInfoObj.InProgress)
            {
                log.Info("Cancelling the running upload {0}.", TransferUploadInfoObj.UploadID);
                ControllerUploadManagerStatic.StopUpload(TransferUploadInfoObj);
            }
            else
            {
                DynamicDataModelTransferManagerList.Instance.ListOfUploads.Remove(TransferUploadInfoObj);
            }
            ControllerSystemIOStatic.SaveTransferHistory();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
