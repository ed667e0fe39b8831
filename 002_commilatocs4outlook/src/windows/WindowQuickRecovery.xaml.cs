/*
 * Shows the quick recovery window. Its state and logic live in a WindowQuickRecoveryViewModel
 * built from the account settings, the recovery information and a flag for offering a start from
 * scratch. On load it adds command bindings that route the quick Cancel, Next, Previous and Ok
 * commands to the CustomCommandsQuick handlers.
 */
using System.Windows;
using System.Windows.Input;
using com.milato.cs4outlook.commands.quick;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.viewmodels;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for WindowQuickRecovery.xaml
    /// </summary>
    public partial class WindowQuickRecovery : Window
    {
        /// <summary>
        /// showStartFromScratch defaults to true, so callers must pass false explicitly to withhold
        /// that option.
        /// </summary>
        public WindowQuickRecovery(AccountSettingsObj accountSettingsObj, QuickRecoveryInformation quickRecoveryInformation, bool showStartFromScratch = true)
        {
            InitializeComponent();

            Title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("QuickRecoveryWindowHeaderLabel", "Text");

            // The view model receives this window itself, along with the data it presents.
            DataContext = new WindowQuickRecoveryViewModel(this, accountSettingsObj, quickRecoveryInformation, showStartFromScratch);
        }

        private void WindowQuickRecovery_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Bindings are attached when the window loads rather than in the constructor.
            if (this is Window) { BindCommands((Window)this); }
        }

        /// <summary>
        /// Static so any Window can receive these bindings; each one pairs a CustomCommandsQuick
        /// command with its Execute and CanExecute handlers.
        /// </summary>
        public static void BindCommands(Window userControl)
        {
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.CancelCommand, CustomCommandsQuick.ExecuteCancelCommand, CustomCommandsQuick.CanExecuteCancelCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.NextCommand, CustomCommandsQuick.ExecuteNextCommand, CustomCommandsQuick.CanExecuteNextCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.PreviousCommand, CustomCommandsQuick.ExecutePreviousCommand, CustomCommandsQuick.CanExecutePreviousCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommandsQuick.OkCommand, CustomCommandsQuick.ExecuteOkCommand, CustomCommandsQuick.CanExecuteOkCommand));
        }
    }
}
