using System;
using System.Collections.Generic;
using System.Windows;
using com.milato.cs4outlook.models;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Lists the files the server's pre-processing removed from a transfer. Confirm sends the
    /// transfer without them, Cancel revokes it; closing without a choice leaves it on hold. With
    /// all files removed only Cancel is offered; a transfer already resumed is only shown.
    /// </summary>
    public partial class WindowPreProcessingResult : Window
    {
        private readonly Action _cancelAction;
        private readonly Action _closeAction;
        private readonly Action _confirmAction;
        private bool _decided;

        public TransferUploadInfoObj TransferUploadInfoObj { get; }

        public WindowPreProcessingResult(TransferUploadInfoObj transferUploadInfoObj, List<TransferUploadRemovedFile> erroredFiles,
            bool allFilesRemoved, bool resumed, Action cancelAction, Action closeAction, Action confirmAction)
        {
            InitializeComponent();
            TransferUploadInfoObj = transferUploadInfoObj;
            _cancelAction = cancelAction;
            _closeAction = closeAction;
            _confirmAction = confirmAction;
            lvErroredFiles.ItemsSource = erroredFiles;
            btnConfirm.IsEnabled = !allFilesRemoved && !resumed;
            btnCancel.IsEnabled = !resumed;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            _decided = true;
            Close();
            _confirmAction?.Invoke();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _decided = true;
            Close();
            _cancelAction?.Invoke();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (!_decided) _closeAction?.Invoke();
        }
    }
}
