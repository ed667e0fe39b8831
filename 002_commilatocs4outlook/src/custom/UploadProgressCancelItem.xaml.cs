/*
 * Confirmation overlay for cancelling an upload: the caller first hands over the upload through
 * PrepareUploadProgressCancelItem, then shows the overlay with OpenDialog. Either answer hides the
 * overlay again, and only Yes passes the stored upload to the upload manager.
 */
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.models;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Asks whether a running upload is to be cancelled; Yes stops it.
    /// </summary>
    public partial class UploadProgressCancelItem : UserControl
    {
        private TransferUploadInfoObj _transferUploadInfoObj;

        public UploadProgressCancelItem()
        {
            InitializeComponent();
        }

        public void PrepareUploadProgressCancelItem(TransferUploadInfoObj transferUploadInfoObj)
        {
            _transferUploadInfoObj = transferUploadInfoObj;
        }

        public void OpenDialog()
        {
            Visibility = Visibility.Visible;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            // Nothing is stopped when no upload was handed over or when the upload is no longer in
            // progress.
            if (_transferUploadInfoObj != null && _transferUploadInfoObj.InProgress)
                ControllerUploadManagerStatic.StopUpload(_transferUploadInfoObj);
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
