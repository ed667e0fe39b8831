/*
 * Two routed UI commands serve the password input view inside the transfer dialog. The copy
 * command puts the server-generated password on the clipboard. It reads the clipboard back and
 * colours the password box green on an exact match, black otherwise. The generate command asks
 * ControllerPasswordInputStatic for a new server password, passing the enclosing
 * ViewTransferSettings and window, then resets the colour to black. So green means a confirmed
 * copy of the current password.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.milato.cs4outlook.controllers.passwordinput;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.views.passwordinput;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;
using NLog;

namespace com.milato.cs4outlook.commands.passwordinput
{
    internal static class CustomCommands
    {
        /// <summary>
        /// NLog logger named after this class, used only to record clipboard failures.
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        public static RoutedUICommand CopyPasswordToClipboardCommand { get; } = new RoutedUICommand("Copy Password To Clipboard", "CopyPasswordToClipboardCommand", typeof(CustomCommands));

        public static void ExecuteCopyPasswordToClipboardCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // sender must be a Control hosted in a WindowTransferDialog; a null argument makes
            // GetWindow throw, and any other window type fails the cast.
            WindowTransferDialog window = (WindowTransferDialog)Window.GetWindow((sender as Control));
            if (window != null)
            {
                // Clipboard access can fail while another process holds it. Any exception in this
                // block is logged as a warning and not rethrown, including one from a null
                // password or from a sender that is not a ViewPasswordInput.
                try
                {
                    Clipboard.SetText(window.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput.ServerGeneratedPassword);
                    ViewPasswordInput colthis = sender as ViewPasswordInput;
                    if (window.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput.ServerGeneratedPassword
                        .Equals(Clipboard.GetText()))
                        colthis.tbServerGeneratedPassword.Foreground = Brushes.Green;
                    else
                        colthis.tbServerGeneratedPassword.Foreground = Brushes.Black;
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Failed to copy password to clipboard.");
                }
            }
        }
        
        public static void CanExecuteCopyPasswordToClipboardCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand GenerateNewPasswordCommand
        {
            get;
        } = new RoutedUICommand("Generate New Password", "GenerateNewPasswordCommand", typeof(CustomCommands));

        public static void ExecuteGenerateNewPasswordCommand(object sender, ExecutedRoutedEventArgs e)
        {
            WindowTransferDialog window = (WindowTransferDialog)Window.GetWindow((sender as Control));
            ViewTransferSettings settingsview = UIHelper.FindVisualParent<ViewTransferSettings>(sender as ViewPasswordInput);
            ControllerPasswordInputStatic.RequestPasswordFromServer(settingsview, window);
            ViewPasswordInput colthis = sender as ViewPasswordInput;
            // Resets to black so the colour no longer claims that the clipboard holds the current
            // password.
            colthis.tbServerGeneratedPassword.Foreground = Brushes.Black;
        }

        public static void CanExecuteGenerateNewPasswordCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
