/*
 * Code-behind for one entry in the download list. On load it wraps the plain
 * TransferDownloadInfoObj DataContext in a DownloadProgressItemViewModel that receives this
 * control. It registers four routed commands: show email, start download, show download and show
 * import. It highlights a border on hover. It also exposes entry points for starting the download
 * from outside and for restarting a quick invitation.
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
using System.Timers;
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
using Option = Microsoft.Office.Interop.Outlook.OlUseWordMail;
using System.Web;

namespace com.milato.cs4outlook.custom
{
    public partial class DownloadProgressItem
    {
        public DownloadProgressItem()
        {
            InitializeComponent();

            BindCommands(this);
        }

        /// <summary>
        /// overwrite binding with real type on load
        /// </summary>
        private void DownloadProgressItem_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The wrap happens only while the context is still the raw model. If Loaded fires
            // again, the context is already the view model and is not wrapped a second time.
            if(DataContext is TransferDownloadInfoObj model)
                DataContext = new DownloadProgressItemViewModel(model, this);
        }

        public void BindCommands(UserControl userControl)
        {
            // Each binding pairs an execute handler with a can-execute handler from
            // CustomCommands, and both run for this control only.
            CommandBindings.Add(new CommandBinding(CustomCommands.ShowEmailCommand,
                CustomCommands.ExecuteShowEmailCommand, CustomCommands.CanExecuteShowEmailCommand));

            CommandBindings.Add(new CommandBinding(CustomCommands.StartDownloadCommand,
                CustomCommands.ExecuteStartDownloadCommand, CustomCommands.CanExecuteStartDownloadCommand));

            CommandBindings.Add(new CommandBinding(CustomCommands.ShowDownloadCommand,
                CustomCommands.ExecuteShowDownloadCommand, CustomCommands.CanExecuteShowDownloadCommand));

            CommandBindings.Add(new CommandBinding(CustomCommands.ShowImportCommand,
                CustomCommands.ExecuteShowImportCommand, CustomCommands.CanExecuteShowImportCommand));
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            borderHighlight.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the border's layout space, so the entry does not
            // change size when the mouse enters or leaves.
            borderHighlight.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The signature matches RoutedEventHandler, so this can be attached to an event elsewhere.
        /// It calls the execute handler directly with null args, skipping
        /// CanExecuteStartDownloadCommand.
        /// </summary>
        public void TriggerDownloadFromExternal(object sender, RoutedEventArgs e)
        {
            CustomCommands.ExecuteStartDownloadCommand(this, null);
        }
        
        /// <summary>
        /// Click event to restart the quick invitation through the view model.
        /// </summary>
        private void ButtonBase_RestartQuickInvitation(object sender, RoutedEventArgs e)
        {
            // Before Loaded has replaced the context, or if the context is some other type, the
            // click does nothing.
            if (this.DataContext is DownloadProgressItemViewModel viewModel)
            {
                viewModel.RestartQuickInvitation();
            }
        }
    }
}
