/*
 * Defines the four routed commands of the configuration wizard and the handlers that move between
 * its tabs, cancel it or finish it. Each handler resolves the wizard window from the sender and
 * hands the work to ControllerSettingsWizard. Finishing builds an account object from the wizard's
 * text boxes and makes it the active account. It then copies the current proxy type into the
 * global settings and closes the window. Moving forward and finishing both depend on server
 * availability, read from the shared system state.
 */
using System.Windows;
using com.milato.cs4outlook.controllers.settingswizard;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using System.Windows.Input;
using System.Windows.Controls;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.commands.settingswizard
{
    internal class CustomCommands
    {
        /// <summary>
        /// Assigned by the Next availability check each time it runs with a sender, and only that
        /// check reads it.
        /// </summary>
        private static WindowConfigurationWizard _winConfWiz;
        private static readonly RoutedUICommand _next;
        private static readonly RoutedUICommand _cancel;
        private static readonly RoutedUICommand _previous;
        private static readonly RoutedUICommand _ok;

        static CustomCommands()
        {
            _next = new RoutedUICommand("Go To Next", "NextCommand", typeof(CustomCommands));
            _cancel = new RoutedUICommand("Cancel Dialog", "CancelCommand", typeof(CustomCommands));
            _previous = new RoutedUICommand("Go To Previous", "PreviousCommand", typeof(CustomCommands));
            _ok = new RoutedUICommand("OK", "OkCommand", typeof(CustomCommands));
        }

        public static RoutedCommand OkCommand
        {
            get { return _ok; }
        }

        public static void ExecuteOkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tmp = (WindowConfigurationWizard) Window.GetWindow(sender as Window);

            // The responsible Outlook SMTP address comes from the window's DataContext, which must
            // be an AccountSettingsObj. The other values come straight from the window's e-mail
            // address and its text boxes.
            AccountSettingsObj tmpObj = ControllerSettingsWizard.WriteSettingsToPersitentModel(tmp.emailAddress,
                tmp.urlInput.tbUrlInput.Text, tmp.tbFirstName.Text, tmp.tbLastName.Text, tmp.tbTelNo.Text,
                (tmp.DataContext as AccountSettingsObj).ResponsibleOutlookAccountSMTP, null);

            PersistentDataModelUserSettings.Instance.ActiveUserAccount = tmpObj;

            // CurrentProxyType is committed into ProxyType as part of confirming, after the active
            // account is replaced and before the window is closed.
            PersistentDataModelUserSettings.Instance.GlobalUserSettings.ProxyType =
                PersistentDataModelUserSettings.Instance.GlobalUserSettings.CurrentProxyType;

            ControllerSettingsWizard.Close(tmp);
        }

        public static void CanExecuteOkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var tmp = (WindowConfigurationWizard)Window.GetWindow(sender as Window);
            // OK is enabled only when the server is reachable and first name, last name and phone
            // number each hold at least one character. For example, first name "Ann" with an empty
            // last name gives false whatever the server state.
            e.CanExecute = DynamicDataModelSystemState.Instance.ServerAvailability
                           && tmp.tbFirstName.Text.Length > 0&&tmp.tbLastName.Text.Length>0&&tmp.tbTelNo.Text.Length>0;
        }

        public static RoutedCommand PreviousCommand
        {
            get { return _previous; }
        }

        public static void ExecutePreviousCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tmp = (WindowConfigurationWizard) Window.GetWindow(sender as Window);
            // The wizard's tab control is handed over, and the controller changes the selected
            // tab.
            ControllerSettingsWizard.PreviousTab(tmp.tcWizardContent);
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
            var tmp = (WindowConfigurationWizard) Window.GetWindow(sender as Window);
            ControllerSettingsWizard.Cancel(tmp);
        }

        public static void CanExecuteCancelCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand NextCommand
        {
            get { return _next; }
        }

        public static void ExecuteNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var tmp = (WindowConfigurationWizard) Window.GetWindow(sender as Window);

            ControllerSettingsWizard.NextTab(tmp.tcWizardContent);
        }

        public static void CanExecuteNextCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sender != null)
            {
                _winConfWiz = (WindowConfigurationWizard)Window.GetWindow(sender as Window);
                // On the first tab (index 0) Next stays enabled even without a server. From any
                // later tab it needs the server to be available. With a null sender, CanExecute is
                // left at its default of false.
                e.CanExecute = DynamicDataModelSystemState.Instance.ServerAvailability||_winConfWiz.tcWizardContent.SelectedIndex == 0;
            }
        }
    }
}
