/*
 * Lets the user pick one of the stored user accounts and generate a quick recovery code. The work
 * is done by a WindowQuickRecoveryGenerateViewModel built from the account list in
 * PersistentDataModelUserSettings. On load it binds the generate-code and selection-changed quick
 * commands, and changing the combo box selection asks the view model whether the client is
 * recoverable. Clicking the generate button disables it, and a five-second Windows Forms timer
 * enables it again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.quick;
using com.milato.cs4outlook.ViewModels;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for WindowQuickRecoveryGenerate.xaml
    /// </summary>
    public partial class WindowQuickRecoveryGenerate
    {
        // prevent users from clicking the generate button multiple times
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();

        public WindowQuickRecoveryGenerate()
        {
            InitializeComponent();

            Title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("QuickRecoveryGenerateWindowHeaderLabel", "Text");

            DataContext = new WindowQuickRecoveryGenerateViewModel(
                models.main.PersistentDataModelUserSettings.Instance.UserAccounts);
        }

        private void WindowQuickRecoveryGenerate_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this is Window) { BindCommands((Window)this); }
        }

        public static void BindCommands(Window userControl)
        {
            // Each binding pairs a CustomCommandsQuick command with its Execute and CanExecute
            // handlers.
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.GenerateCodeCommand, CustomCommandsQuick.ExecuteGenerateCodeCommand, CustomCommandsQuick.CanExecuteGenerateCodeCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.SelectionChangedCommand, CustomCommandsQuick.ExecuteSelectionChangedCommand, CustomCommandsQuick.CanExecuteSelectionChangedCommand));
        }

        private void AccountsComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pattern match skips the check when DataContext is not this view model; the check
            // itself is called with a null argument.
            if (DataContext is WindowQuickRecoveryGenerateViewModel vm) vm.CheckIfClientIsRecoverable(null);
        }

        private void ButtonBaseGenerate_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a Button sender is disabled; any other sender leaves the timer untouched.
            if (sender is Button button)
            {
                button.IsEnabled = false;
                // The interval is in milliseconds, so 5000 keeps the button disabled for 5
                // seconds.
                _timer.Interval = 5000;
                _timer.Tick += (s, ev) =>
                {
                    button.IsEnabled = true;
                    // Stopping inside Tick makes the timer fire once per start instead of every 5
                    // seconds.
                    _timer.Stop();
                };
                // A Windows Forms timer raises Tick on the thread that started it, here the UI
                // thread, so setting IsEnabled in the handler is allowed.
                _timer.Start();
            }
        }
    }
}
