/*
 * Folder-selection overlay inside the download manager. Search reads the checked FolderListItem
 * entries from spFolderList, hides the overlay, clears the list and refreshes the parent
 * ViewDownloadManager with the chosen folder names. The parent is found by walking up the visual
 * tree and is cached in a field. Clear asks for confirmation, then empties the download resource
 * list through the view model and saves the transfer history.
 */
using Tomers.WPF.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using com.milato.cs4outlook.controllers;

using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.views.transfermanager;

namespace com.milato.cs4outlook.views
{
    /// <summary>
    /// Interaction logic for ViewSelectFolder.xaml
    /// </summary>
    public partial class ViewSelectFolder : UserControl
    {
        /// <summary>
        /// Reused between searches and cleared at the start of each one.
        /// </summary>
        private List<string> listOfSelectedFolder;
        private ViewDownloadManager viewDownloadManager;
        public ViewSelectFolder()
        {
            InitializeComponent();
            listOfSelectedFolder = new List<string>();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            listOfSelectedFolder.Clear();
            // Every child must be a FolderListItem, because the foreach cast throws
            // InvalidCastException otherwise. A null IsChecked counts as unchecked.
            foreach (FolderListItem i in spFolderList.Children)
            {
                if (i.cbFolderActive.IsChecked == true)
                    listOfSelectedFolder.Add((string)i.cbFolderActive.Content);
            }

            this.Visibility = Visibility.Collapsed;
            // The selection is already copied out of the children, so emptying the panel here does
            // not affect the refresh.
            spFolderList.Children.Clear();
            // Looked up once and then cached for later clicks.
            if (viewDownloadManager == null)
                viewDownloadManager = UIHelper.FindVisualParent<ViewDownloadManager>(this);
            ControllerDownloadManagerStatic.RefreshDownloadManager(viewDownloadManager, listOfSelectedFolder, viewDownloadManager.btnRefresh, viewDownloadManager.btnStop);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void ClearDownloadButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dResult = MessageBox.Show(
                            LanguageDictionary.Current.Translate<string>("ClearUploadHistoryMsg", "Text"),
                            LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (dResult == MessageBoxResult.Yes)
            {
                var model = this.DataContext as WPFSubpaneHostExplorerViewModel;
                if (model != null)
                    model.ClearResourceListDownload();

                // Runs only after a Yes answer, after the model's download list has been cleared.
                ControllerSystemIOStatic.SaveTransferHistory();

                if (viewDownloadManager == null)
                    viewDownloadManager = UIHelper.FindVisualParent<ViewDownloadManager>(this);
            }
            // The overlay is hidden for both answers.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
