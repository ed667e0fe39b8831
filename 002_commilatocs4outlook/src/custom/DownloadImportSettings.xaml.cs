/*
 * Code-behind for the import settings panel shown for a download. The whole control binds to the
 * user settings singleton, and each of three sub-panels binds to its own download settings object.
 * Callers show only the panel that fits the transfer's kind. Accepting goes through the routed
 * accept command. Choosing a folder writes into the last transfer settings, and aborting only
 * hides the panel.
 */
using com.milato.cs4outlook.commands.transfermanager;
using com.milato.cs4outlook.custom.circularprogressbar;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using NLog;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands;
using com.milato.cs4outlook.Utils;
using Exception = System.Exception;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Cryptshare.API;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using Timer = System.Timers.Timer;
using Microsoft.Office.Interop.Outlook;
using com.milato.cs4outlook.viewmodels;
using Newtonsoft.Json;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Option = Microsoft.Office.Interop.Outlook.OlUseWordMail;
using System.Web;

namespace com.milato.cs4outlook.custom
{
    public partial class DownloadImportSettings
    {
        public DownloadImportSettings()
        {
            InitializeComponent();

            // general data context
            DataContext = PersistentDataModelUserSettings.Instance;

            // bind data for internal settings
            spEml.DataContext = PersistentDataModelUserSettings.Instance?.DownloadSettings?.EmlDownloadSettings;
            // The null-conditional chain gives a null DataContext when Instance or
            // DownloadSettings is missing. The panel then shows no bound values instead of
            // throwing.
            spFiles.DataContext = PersistentDataModelUserSettings.Instance?.DownloadSettings?.FileDownloadSettings;
            spEmlAndFiles.DataContext = PersistentDataModelUserSettings.Instance?.DownloadSettings?.EmlAndFileDownloadSettings;

            // BindCommands ignores its argument and always adds the binding to this control's own
            // CommandBindings.
            BindCommands(this);
        }

        public void BindCommands(UserControl userControl)
        {
            // CanExecuteAcceptImportSettingsCommand decides whether the accept button is enabled.
            // CheckBoxChecked_Checked forces that check to run again.
            CommandBindings.Add(new CommandBinding(CustomCommands.AcceptImportSettingsCommand,
                CustomCommands.ExecuteAcceptImportSettingsCommand, CustomCommands.CanExecuteAcceptImportSettingsCommand));
        }

        /// <summary>Shows the settings panel of the transfer's kind alone: message only, files only, or both.</summary>
        public void ShowSettingsOfKind(bool message, bool files)
        {
            // Truth table: message only shows spEml, message with files shows spEmlAndFiles, and
            // files only shows spFiles. Neither also shows spFiles, because spFiles depends only
            // on message being false.
            spEml.Visibility = message && !files ? Visibility.Visible : Visibility.Collapsed;
            spEmlAndFiles.Visibility = message && files ? Visibility.Visible : Visibility.Collapsed;
            spFiles.Visibility = message ? Visibility.Collapsed : Visibility.Visible;
            // The control itself must be made visible as well. AbortButton_Click collapses it
            // again.
            Visibility = Visibility.Visible;
        }

        private void FolderButton_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // A trailing backslash is appended to the chosen path. The text box is set by hand
                // from the stored value. A cancelled dialog leaves the setting unchanged.
                PersistentDataModelUserSettings.Instance.LastTransferSettings.DownloadTargertDirectory = dlg.SelectedPath + "\\";
                tbFolderName.Text = PersistentDataModelUserSettings.Instance.LastTransferSettings.DownloadTargertDirectory;
            }
        }

        private void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void CheckBoxChecked_Checked(object sender, RoutedEventArgs e)
        {
            // This makes WPF re-run every CanExecute handler, so the accept command's enabled
            // state follows the checkbox right away.
            CommandManager.InvalidateRequerySuggested();
        }

        public void SkipDownloadImport()
        {
            // Calls the accept handler directly with this control as sender and null args. This
            // bypasses the CanExecute check, so the import proceeds without user confirmation.
            CustomCommands.ExecuteAcceptImportSettingsCommand(this, null);
        }
    }
}
