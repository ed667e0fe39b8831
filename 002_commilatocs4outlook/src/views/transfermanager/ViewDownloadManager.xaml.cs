using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.viewmodels;
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.views.transfermanager
{
    /// <summary>
    /// Interaction logic for ViewDownloadManager.xaml
    /// </summary>
    public partial class ViewDownloadManager : UserControl
    {
        public ViewDownloadManager()
        {
            // Named elements such as ItemsControlDownload stay null until this runs.
            InitializeComponent();
        }
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // The controller is static, so it is handed this view instance to work on.
            ControllerDownloadManagerStatic.ListAvailableFolderForSearch(this);
        }

        /// <summary>
        /// A new account choice filters the list to that account.
        /// </summary>
        private void cbAvailableAccounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as WPFSubpaneHostExplorerViewModel)?.AccountSelectionChangedCommand.Execute(null);
        }
    }
}
