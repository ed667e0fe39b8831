/*
 * Defines the routed UI commands used by download items in the transfer manager, with handlers
 * that run each command and report whether it can run. Each command has a static property plus
 * Execute and CanExecute handlers. The handlers check the sender: either a DownloadProgressItem
 * whose DataContext is a DownloadProgressItemViewModel, or a child control (import settings,
 * password input) whose enclosing DownloadProgressItem is found by walking up the visual tree. The
 * handlers then pass the work to ControllerDownloadManagerStatic, the view model or
 * EmailDataHelper.
 */
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.viewmodels;
using System.Windows;
using System.Windows.Input;

namespace com.milato.cs4outlook.commands.transfermanager
{
    class CustomCommands
    {
        private static readonly RoutedUICommand _showEmail;

        private static readonly RoutedUICommand _provePassword;

        private static readonly RoutedUICommand _showHidePassword;

        private static readonly RoutedUICommand _startDownload;

        private static readonly RoutedUICommand _acceptImportSettings;

        private static readonly RoutedUICommand _showImport;

        private static readonly RoutedUICommand _showDownload;

        private static readonly RoutedUICommand _hideCompletedDownloads;

        /// <summary>
        /// The static constructor runs before any static member of the class is first used, so each
        /// command assigned here exists before its property is read. Each property then returns the
        /// same instance on every call.
        /// </summary>
        static CustomCommands()                           
        {
            _showEmail = new RoutedUICommand("Show Mail", "ShowEmailCommand", typeof(CustomCommands));

            _provePassword = new RoutedUICommand("Prove Password", "ProvePasswordCommand", typeof(CustomCommands));

            _showHidePassword = new RoutedUICommand("Show Hide Password", "ShowHidePasswordCommand", typeof(CustomCommands));

            _startDownload = new RoutedUICommand("Start Download", "StartDownloadCommand", typeof(CustomCommands));

            _acceptImportSettings = new RoutedUICommand("Accept Import Settings", "AcceptImportSettingsCommand", typeof(CustomCommands));

            _showImport = new RoutedUICommand("Show Import", "ShowImportCommand", typeof(CustomCommands));

            _showDownload = new RoutedUICommand("Show Dowload", "ShowDownloadCommand", typeof(CustomCommands));
        }

        public static RoutedUICommand ShowDownloadCommand
        {
            get { return _showDownload; }
        }

        /// <summary>
        /// If the sender is not a DownloadProgressItem bound to the expected view model type, the
        /// handler does nothing. Otherwise it passes the item's transfer info with
        /// ContentShowType.Files, which is the only difference from the show-import handler.
        /// </summary>
        public static void ExecuteShowDownloadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DownloadProgressItem item && item.DataContext is DownloadProgressItemViewModel vm)
                ControllerDownloadManagerStatic.ShowImportAndDownloadData(vm.TransferDownloadInfoObj, ContentShowType.Files);
        }

        /// <summary>
        /// Every CanExecute handler in this class returns true except the one for accepting import
        /// settings.
        /// </summary>
        public static void CanExecuteShowDownloadCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand ShowImportCommand
        {
            get { return _showImport; }
        }

        public static void ExecuteShowImportCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DownloadProgressItem item && item.DataContext is DownloadProgressItemViewModel vm)
                ControllerDownloadManagerStatic.ShowImportAndDownloadData(vm.TransferDownloadInfoObj, ContentShowType.Import);
        }

        public static void CanExecuteShowImportCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand AcceptImportSettingsCommand
        {
            get { return _acceptImportSettings; }
        }

        /// <summary>
        /// The sender is the settings control inside an item. The controller receives the enclosing
        /// DownloadProgressItem, not the settings control. If no such parent is found, no callback
        /// is made.
        /// </summary>
        public static void ExecuteAcceptImportSettingsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DownloadImportSettings item && UIHelper.FindVisualParent<DownloadProgressItem>(item) is DownloadProgressItem vm)
                ControllerDownloadManagerStatic.ImportSettingsCallback(vm);
        }

        /// <summary>
        /// The command is enabled only when the first visible panel has at least one of its two
        /// option checkboxes checked. The panels are tested in the order spEml, spEmlAndFiles,
        /// spFiles. Example: if spEml is collapsed and spEmlAndFiles is visible with both boxes
        /// unchecked, the result is false even when spFiles boxes are checked, because spFiles is
        /// never reached. If no panel is visible, or the sender is another type, the result is
        /// false.
        /// </summary>
        public static void CanExecuteAcceptImportSettingsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            bool state = false;

            if (sender is DownloadImportSettings item)
            {
                if (item.spEml.Visibility == System.Windows.Visibility.Visible)
                {
                    if (item.cbImportEmlAfterDownloadspEml.IsChecked.Value || item.cbSaveDataToFileSystemspEml.IsChecked.Value) state = true;
                }
                else if (item.spEmlAndFiles.Visibility == System.Windows.Visibility.Visible)
                {
                    if (item.cbImportEmlAfterDownloadspEmlAndFiles.IsChecked.Value || item.cbSaveDataToFileSystemspEmlAndFiles.IsChecked.Value) state = true;
                }
                else if (item.spFiles.Visibility == System.Windows.Visibility.Visible)
                {
                    if (item.cbAddDataToNotoficationMailspFiles.IsChecked.Value || item.cbSaveDataToFileSystemspFiles.IsChecked.Value) state = true;
                }
            }

            e.CanExecute = state;
        }

        public static RoutedUICommand StartDownloadCommand
        {
            get { return _startDownload; }
        }

        /// <summary>
        /// Starting a download goes through the view model's prerequisite check, using the client
        /// the view model itself supplies, rather than starting the transfer here.
        /// </summary>
        public static void ExecuteStartDownloadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DownloadProgressItem item && item.DataContext is DownloadProgressItemViewModel vm)
                vm.CheckDownloadPrerequisites(vm.GetClient());
        }

        public static void CanExecuteStartDownloadCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand ProvePasswordCommand
        {
            get { return _provePassword; }
        }

        public static void ExecuteProvePasswordCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender != null)
            {
                // As with import settings, the controller callback receives the
                // DownloadProgressItem that contains the password input.
                if (sender is DownloadPasswordInput dpi && UIHelper.FindVisualParent<DownloadProgressItem>(dpi) is DownloadProgressItem vm)
                    ControllerDownloadManagerStatic.InitDownloadPasswordInputCallback(vm);
            }
        }

        public static void CanExecuteProvePasswordCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand ShowEmailCommand
        {
            get { return _showEmail; }
        }

        public static void ExecuteShowEmailCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the message received for this transfer, looked up by its stored entry ID.
            if (sender is DownloadProgressItem item && item.DataContext is DownloadProgressItemViewModel vm)
                EmailDataHelper.ShowEmailByEntryID(vm.TransferDownloadInfoObj.ReceivedMessageEntryID);
        }

        public static void CanExecuteShowEmailCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
