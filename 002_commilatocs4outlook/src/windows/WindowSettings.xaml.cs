using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.settingsdialog;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Settings dialog: account picker, the account's server URL and server-given settings, the
    /// logging client id. OK saves the account and closes.
    /// </summary>
    public partial class WindowSettings : Window
    {
        /// <summary>
        /// True until the first account selection took its snapshot into ActiveUserAccount.
        /// </summary>
        public bool WriteCompareObject { get; set; } = true;

        /// <summary>
        /// Snapshot of the account as it was when the dialog opened.
        /// </summary>
        public AccountSettingsObj ActiveUserAccount { get; set; }

        public WindowSettings()
        {
            InitializeComponent();
            DataContext = PersistentDataModelUserSettings.Instance;
            // Bound on the combo box, so the command's sender is the combo box it reads.
            cbAccounts.CommandBindings.Add(new CommandBinding(CustomCommands.ChangeUserAccountSelectionCommand, CustomCommands.ExecuteChangeUserAccountSelectionCommand, CustomCommands.CanExecuteChangeUserAccountSelectionCommand));
            CommandBindings.Add(new CommandBinding(CustomCommands.SaveDataCommand, SaveData_Executed, CustomCommands.CanExecuteSaveDataCommand));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string email = EmailDataHelper.GetCurrentUserSmtpAddress(false);
            cbAccounts.SelectedItem = PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts
                .FirstOrDefault(x => string.Equals(x.AccountEmail, email, StringComparison.OrdinalIgnoreCase))
                ?? PersistentDataModelUserSettings.Instance.AvailableOutlookAccounts.FirstOrDefault();
        }

        private void cbAccounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CustomCommands.ChangeUserAccountSelectionCommand.Execute(null, cbAccounts);
        }

        private void SaveData_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CustomCommands.ExecuteSaveDataCommand(sender, e);
            Close();
        }
    }
}
