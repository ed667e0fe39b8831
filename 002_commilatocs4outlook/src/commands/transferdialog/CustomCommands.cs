/*
 * Defines the routed commands of the transfer dialog and the handlers behind its recipient,
 * attachment, settings and number-selection views. Most handlers find the WindowTransferDialog
 * from the sender, store it in the shared static field and pass the work to one of that window's
 * controllers. The number handlers instead call the static number-selection controller. The Next
 * handler and its availability check branch on which view raised the command, so one command
 * serves every page. Starting the transfer needs a valid password state and, when number selection
 * is enforced, a number for every selected recipient.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.transferdialog;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using com.milato.cs4outlook.controllers.transferdialog;
using com.milato.cs4outlook.controllers.passwordinput;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.commands.transferdialog
{
    internal class CustomCommands
    {
        private static readonly RoutedUICommand _add;
        private static readonly RoutedUICommand _cancel;
        private static readonly RoutedUICommand _next;
        private static readonly RoutedUICommand _previous;
        private static readonly RoutedUICommand _removeRecipient;
        private static readonly RoutedUICommand _startTransfer;
        private static readonly RoutedUICommand _removeAttachment;
        private static readonly RoutedUICommand _listBoxItemSelect;
        private static readonly RoutedUICommand _passworMode;
        private static readonly RoutedUICommand _addNumber;
        private static readonly RoutedUICommand _removeNumber;
        private static readonly RoutedUICommand _openAddressBook;

        /// <summary>
        /// Shared by all handlers and overwritten by each one that finds the window, so it reflects
        /// only the most recent call; every handler that reads it assigns it first.
        /// </summary>
        private static WindowTransferDialog _winTransDia;

        static CustomCommands()
        {
            
            _add = new RoutedUICommand("Add", "AddCommand", typeof(CustomCommands));
            _cancel = new RoutedUICommand("Cancel Dialog", "CancelCommand", typeof(CustomCommands));
            _next = new RoutedUICommand("Go To Next", "NextCommand", typeof(CustomCommands));
            _previous = new RoutedUICommand("Go To Previous", "PreviousCommand", typeof(CustomCommands));
            _removeRecipient = new RoutedUICommand("Remove Recipient", "RemoveRecipientCommand", typeof(CustomCommands));
            _startTransfer = new RoutedUICommand("Start Transfer", "StartTransferCommand", typeof(CustomCommands));
            _removeAttachment = new RoutedUICommand("Remove Attachment", "RemoveAttachmentCommand", typeof(CustomCommands));
            _listBoxItemSelect = new RoutedUICommand("Select List Box Item", "ListBoxItemSelectCommand", typeof(CustomCommands));
            _passworMode = new RoutedUICommand("Password Mode", "PasswordModeCommand", typeof(CustomCommands));
            _addNumber = new RoutedUICommand("Add Number", "AddNumberCommand", typeof(CustomCommands));
            _removeNumber = new RoutedUICommand("Remove Number", "RemoveNumberCommand", typeof(CustomCommands));
            _openAddressBook = new RoutedUICommand("Open Address Book", "OpenAddressBookCommand", typeof(CustomCommands));
        }

        public static RoutedUICommand PasswordModeCommand
        {
            get { return _passworMode; }
        }

        /// <summary>
        /// The command parameter, read as a string, is first stored as the last selection in the
        /// user settings. The same value then sets the input visibilities on the sender, taken as a
        /// ViewTransferSettings.
        /// </summary>
        public static void ExecutePasswordModeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ControllerPasswordInputStatic.SetSelectionForLastSelectedUserSettings(e.Parameter as string);
            ControllerPasswordInputStatic.SetInputVisibilities(sender as ViewTransferSettings, e.Parameter as string);
        }

        public static void CanExecutePasswordModeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand ListBoxItemSelectCommand
        {
            get { return _listBoxItemSelect; }
        }

        public static void ExecuteListBoxItemSelectCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is a ListBoxItem whose DataContext type decides which controller toggles
            // the selection. An attachment goes to the attachment controller and a recipient to
            // the recipient controller; any other type does nothing.
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);

            if ((sender as ListBoxItem).DataContext is AttachmentObj)
            {
                _winTransDia.ControllerViewAttachments.ChangeItemSelectedStatus((sender as ListBoxItem).DataContext as AttachmentObj);
            }
            if ((sender as ListBoxItem).DataContext is RecipientObj)
            {
                _winTransDia.ControllerViewRecipients.ChangeItemSelectedStatus((sender as ListBoxItem).DataContext as RecipientObj);
            }
        }

        public static void CanExecuteListBoxItemSelectCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand RemoveAttachmentCommand
        {
            get { return _removeAttachment; }
        }

        public static void ExecuteRemoveAttachmentCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);
            // The clicked button's DataContext gives the attachment, and removal is done by
            // changing its active status through the attachment controller.
            _winTransDia.ControllerViewAttachments.ChangeActiveStatus(((Button)sender).DataContext as AttachmentObj);
        }

        public static void CanExecuteRemoveAttachmentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand AddCommand
        {
            get { return _add; }
        }

        public static void ExecuteAddCommand(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        public static void CanExecuteAddCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        public static RoutedUICommand StartTransferCommand
        {
            get { return _startTransfer; }
        }

        public static void ExecuteStartTransferCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);
            _winTransDia.StartTransfer();
        }

        public static void CanExecuteStartTransferCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);

            // If no window is found, the method returns early and CanExecute stays false.
            if (_winTransDia == null)
                return;

            // The number selection list is read from the DataContext. If that is not a list of
            // RecipientAddressBookEntryWrapperObj, the method returns and CanExecute stays at its
            // default of false.
            var tmp = _winTransDia.ControllerNavigationTransferDialog.ViewNumberSelection.ItemsControlDownload.DataContext as IList<RecipientAddressBookEntryWrapperObj>;

            if (tmp == null)
                return;

            // An entry passes if it has content or is not selected, which reduces to HasContent or
            // not IsSelected; an empty list passes as well. A selected entry with no content
            // fails, but it blocks the transfer only when ForceSmsNumberSelection is true. With
            // forcing off, this value is always true.
            var allNumbersAssigned = tmp.All(x => x.HasContent||(!x.HasContent&&!x.IsSelected)) || !PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ForceSmsNumberSelection;
            
            // The password part accepts a password that meets the requirements and matches its
            // confirmation, a generated password, or no password. It is then joined with the
            // number check, so both must hold.
            e.CanExecute = ((_winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput.PasswordFulfillRequirements &&
                         _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings
                             .DynamicDataModelPasswortInput.PasswordsEqual) ||
                        _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput
                            .PasswordStateGeneratedPassword ||
                        _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput
                            .PasswordStateNoPassword)&& allNumbersAssigned;
        }

        public static RoutedUICommand RemoveRecipientCommand
        {
            get { return _removeRecipient; }
        }

        public static void ExecuteRemoveRecipientCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Here the window is found by walking up the visual tree from the button instead of
            // with Window.GetWindow. The button's DataContext is the recipient to remove.
            _winTransDia = UIHelper.FindVisualParent<WindowTransferDialog>(sender as Button);
            _winTransDia.ControllerViewRecipients.RemoveRecipient(((Button)sender).DataContext as RecipientObj);
        }

        public static void CanExecuteRemoveRecipientCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand NextCommand
        {
            get { return _next; }
        }

        public static void ExecuteNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);

            // Each page's view raises Next itself. The recipients page drops declined recipients,
            // the attachments page accepts attachments, and only the transfer-settings page calls
            // NextPage here. Any other sender does nothing.
            if (sender is ViewRecipients)
            {
                _winTransDia.ControllerViewRecipients.RemoveDeclinedRecipients();
            }
            else if (sender is ViewAttachments)
            {
                _winTransDia.ControllerViewAttachments.AcceptAttachments();
            }
            else if (sender is ViewTransferSettings)
            {
                _winTransDia.ControllerNavigationTransferDialog.NextPage();
            }
        }

        public static void CanExecuteNextCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);
            // Each clause matches one sender view. Recipients need at least one accepted
            // recipient. Attachments need the current size to be no greater than the allowed size,
            // so 10 of 10 passes and 11 of 10 fails. Transfer settings pass in one of two cases.
            // The first is a valid password state while quick is unchecked or recovery is not
            // required. The second is quick checked, every quick-connection state Established and
            // no recovery required. Without a window, CanExecute stays false.
            if (_winTransDia != null)
                e.CanExecute = (sender is ViewRecipients && _winTransDia.DynamicDataModelTransferDialog.AcceptedRecipientList.Count > 0) ||
                               (sender is ViewAttachments && _winTransDia.DynamicDataModelTransferDialog.CurrentTransferSize <= _winTransDia.DynamicDataModelTransferDialog.AllowedTransferSize) ||
                               (sender is ViewTransferSettings &&
                                (!_winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.tbQuickActivated.IsChecked.Value ||
                                 !_winTransDia.DynamicDataModelTransferDialog.PolicyRuleDto.RecoveryRequired) &&
                                 ((_winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput.PasswordFulfillRequirements &&
                                   _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings
                                       .DynamicDataModelPasswortInput.PasswordsEqual) ||
                                  _winTransDia.ControllerNavigationTransferDialog
                                      .ViewTransferSettings.DynamicDataModelPasswortInput
                                      .PasswordStateGeneratedPassword ||
                                  _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings
                                      .DynamicDataModelPasswortInput.PasswordStateNoPassword)) ||
                               (sender is ViewTransferSettings &&
                                _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings
                                    .tbQuickActivated.IsChecked.Value &&
                                _winTransDia.DynamicDataModelTransferDialog.QuickConnectionUserStates.All(
                                    x => x.Value == Cryptshare.API.QuickConnectionState.Established) &&
                                !_winTransDia.DynamicDataModelTransferDialog.PolicyRuleDto.RecoveryRequired);
        }

        public static RoutedCommand PreviousCommand
        {
            get { return _previous; }
        }

        public static void ExecutePreviousCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);
            _winTransDia.ControllerNavigationTransferDialog.PreviousPage();
        }

        public static void CanExecutePreviousCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand CancelCommand
        {
            get { return _cancel; }
        }

        public static void ExecuteCancelCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _winTransDia = (WindowTransferDialog)Window.GetWindow(sender as Control);
            _winTransDia.ControllerNavigationTransferDialog.CloseDialog();
        }

        public static void CanExecuteCancelCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand AddNumber
        {
            get { return _addNumber; }
        }

        public static void ExecuteAddNumberCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The work happens on the RecipientNumberItem that contains the sender. When the
            // sender has no such ancestor, nothing happens.
            var tmp = UIHelper.FindVisualParent<RecipientNumberItem>(sender as UIElement);

            if (tmp != null)
            {
                if (tmp != null) 
                    ControllerViewNumberSelection.AddNumberField(tmp);
            }
        }

        public static void CanExecuteAddNumberCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand RemoveNumber
        {
            get { return _removeNumber; }
        }

        public static void ExecuteRemoveNumberCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tmp = UIHelper.FindVisualParent<RecipientNumberItem>(sender as UIElement);

            if (tmp != null)
            {
                // The sender itself is passed as the NumberEntry to remove from its enclosing
                // item.
                if (tmp != null)
                    ControllerViewNumberSelection.RemoveNumberField(tmp, sender as NumberEntry);
            }
        }

        public static void CanExecuteRemoveNumberCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand OpenAddressBook
        {
            get { return _openAddressBook; }
        }

        public static void ExecuteOpenAddressBookCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tmp = UIHelper.FindVisualParent<RecipientNumberItem>(sender as UIElement);

            if (tmp != null)
            {
                if (tmp != null)
                {
                    // The enclosing item's DataContext must be a
                    // RecipientAddressBookEntryWrapperObj, whose SMTP address is handed to the
                    // address book opener. Any other DataContext is ignored.
                    var tmp2 = tmp.DataContext as RecipientAddressBookEntryWrapperObj;

                    if (tmp2 != null) 
                        ControllerViewNumberSelection.OpenOutlookAddressBook(tmp2.SmtpAddress);
                }
            }
        }

        public static void CanExecuteOpenAddressBookCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

    }
}
