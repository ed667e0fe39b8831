/*
 * Defines four routed UI commands for the attachment manager and the verification subpane. Each
 * command has static Execute and CanExecute handlers whose signatures match WPF's routed command
 * handlers. Each Execute handler finds its target from the sender: a button's DataContext, a
 * ListView's selection, or the verification subpane's text box. It then hands the work either to
 * ControllerMailInspectorStatic or to the inspector controller of the enclosing WPFSubpaneHost.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.views.attachmentmanager;
using com.milato.cs4outlook.views.main;

namespace com.milato.cs4outlook.commands.attachmentmanager
{
    internal class CustomCommands
    {
        private static readonly RoutedUICommand _storeCode;
        private static readonly RoutedUICommand _removeAttachment;
        private static readonly RoutedUICommand _removeSelectedAttachments;
        private static readonly RoutedUICommand _openFileDialog;

        /// <summary>
        /// Runs once before the class is first used, so each property returns one shared command
        /// instance that bindings and command sources can match.
        /// </summary>
        static CustomCommands()
        {
            _storeCode = new RoutedUICommand("Store Veri Code", "StoreCodeCommand", typeof(CustomCommands));
            _removeAttachment = new RoutedUICommand("Remove Attachment", "RemoveAttachmentCommand", typeof(CustomCommands));
            _removeSelectedAttachments = new RoutedUICommand("Remove Selected Attachments", "RemoveSelectedAttachmentsCommand", typeof(CustomCommands));
            _openFileDialog = new RoutedUICommand("Open File Dialog", "OpenFileDialogCommand", typeof(CustomCommands));
        }

        public static RoutedUICommand OpenFileDialogCommand
        {
            get { return _openFileDialog; }
        }
        
        public static void ExecuteOpenFileDialogCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Ignores both sender and event arguments and leaves all the work to the static
            // controller.
            ControllerMailInspectorStatic.ShowAttachmentFileDialog();
        }

        public static void CanExecuteOpenFileDialogCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand RemoveAttachmentCommand
        {
            get { return _removeAttachment; }
        }

        public static void ExecuteRemoveAttachmentCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // sender must be a Button or the cast throws InvalidCastException; a DataContext that
            // is not an AttachmentObj reaches the controller as null.
            ControllerMailInspectorStatic.RemoveSingleAttachmentFromAttachmentManager(((Button)sender).DataContext as AttachmentObj);
        }

        public static void CanExecuteRemoveAttachmentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        public static RoutedUICommand RemoveSelectedAttachmentsCommand
        {
            get { return _removeSelectedAttachments; }
        }

        public static void ExecuteRemoveSelectedAttachmentsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ListView)
            {
                ListView lview = sender as ListView;

                // Copies the selection first, so the removal loop does not enumerate SelectedItems
                // while removals may be changing it.
                List<AttachmentObj> attachmentstobedeleted = new List<AttachmentObj>();
                // Every selected item must be an AttachmentObj, since the foreach cast throws on
                // any other item.
                foreach (AttachmentObj attachment in lview.SelectedItems)
                    attachmentstobedeleted.Add(attachment);

                foreach (AttachmentObj attachment in attachmentstobedeleted)
                    ControllerMailInspectorStatic.RemoveSingleAttachmentFromAttachmentManager(attachment);
            }
        }

        public static void CanExecuteRemoveSelectedAttachmentsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        
        public static RoutedCommand StoreCodeCommand
        {
            get { return _storeCode; }
        }

        public static void ExecuteStoreCodeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // sender must be a ViewVerificationSubpane; otherwise sendercast is null and its text
            // box is dereferenced below.
            ViewVerificationSubpane sendercast = sender as ViewVerificationSubpane;
            WPFSubpaneHost subpanereference = UIHelper.FindVisualParent<WPFSubpaneHost>(sendercast);
            // The code is trimmed before it is stored, e.g. ' 4711 ' is stored as '4711'.
            subpanereference.ControllerMailInspector.StoreVerification(sendercast.tbVericode.Text.Trim());
        }

        public static void CanExecuteStoreCodeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            ViewVerificationSubpane sendercast = sender as ViewVerificationSubpane;
            // Length is taken before trimming, so '   ' enables the command and then stores an
            // empty string; any other sender leaves CanExecute at its default of false.
            if (sendercast != null) e.CanExecute = (sendercast.tbVericode.Text.Length > 0);
        }

    }
}
