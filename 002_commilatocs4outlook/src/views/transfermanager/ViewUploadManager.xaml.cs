/*
 * Upload list view in the transfer manager. Its code-behind forwards user actions to commands on
 * the WPFSubpaneHostExplorerViewModel found in its DataContext. Delete asks a Yes/No question and,
 * on Yes, runs DeleteUploadListCommand. A change of account runs AccountSelectionChangedCommand.
 * When DataContext is not that view model, both handlers do nothing.
 */
using System;
using Tomers.WPF.Localization;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.controllers;

namespace com.milato.cs4outlook.views.transfermanager
{
    /// <summary>
    /// Interaction logic for ViewUploadManager.xaml
    /// </summary>
    public partial class ViewUploadManager : UserControl
    {
        private Boolean removeMaxItemThreshold = false;

        public ViewUploadManager()
        {
            InitializeComponent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dResult = MessageBox.Show(
              LanguageDictionary.Current.Translate<string>("ClearUploadHistoryMsg", "Text"),
              LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"),
              MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (dResult == MessageBoxResult.Yes)
            {
                // The as-cast gives null for any other DataContext type, in which case the command
                // is skipped.
                var model = this.DataContext as WPFSubpaneHostExplorerViewModel;
                if (model != null)
                    model.DeleteUploadListCommand.Execute(null);
            }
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
