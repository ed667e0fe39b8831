/*
 * Holds the two routed commands of the settings dialog and their handlers. Switching accounts
 * makes the chosen account the current model. It then takes a clone of the active account once, if
 * the window asks for one, and refreshes the admin settings view. Saving writes the bind data,
 * keyed by the active account's e-mail address, and then the account object itself to the
 * persistent model. Both commands report that they can always run, and only the account switch
 * catches exceptions.
 */
using NLog;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.controllers.settingsdialog;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using System.Windows;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.commands.settingsdialog
{
    internal class CustomCommands
    {
        private static readonly RoutedUICommand _changeUserAccountSelection;
        private static readonly RoutedUICommand _saveData;
        private static Logger log = LogManager.GetCurrentClassLogger();
        public CustomCommands()
        {
        }

        static CustomCommands()
        {
            _changeUserAccountSelection = new RoutedUICommand("Chenge User Account Selection", "ChangeUserAccountSelectionCommand", typeof(CustomCommands));
            _saveData = new RoutedUICommand("Save Data", "SaveDataCommand", typeof(CustomCommands));
        }

        public static RoutedCommand ChangeUserAccountSelectionCommand
        {
            get { return _changeUserAccountSelection; }
        }

        /// <summary>
        /// The sender is taken to be the combo box that raised the command, and the e-mail of its
        /// selected AccountListObj picks the account model. Any exception is caught and logged as a
        /// warning, so a failed switch is not rethrown to the dialog.
        /// </summary>
        public static void ExecuteChangeUserAccountSelectionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
            if (sender != null)
            {
                WindowSettings win = (WindowSettings)Window.GetWindow(sender as Control);

                ControllerSettingsDialog.SetCurrentAccountModel(((sender as ComboBox).SelectedValue as AccountListObj).AccountEmail);

                // The URL box's TextChanged handler is detached before the view refresh and
                // attached again after it, so text written into the box during the refresh does
                // not reach the handler.
                win.urlInput.tbUrlInput.TextChanged -= win.urlInput.tbUrlInput_TextChanged;

                if ((sender as ComboBox).SelectedValue != null)
                {
                        // The clone is taken only while WriteCompareObject is true, and the flag
                        // is then cleared, so later switches keep the first snapshot until the
                        // flag is set again.
                        if (win.WriteCompareObject)
                        {
                            win.ActiveUserAccount =
                                (AccountSettingsObj) PersistentDataModelUserSettings.Instance.ActiveUserAccount.Clone();
                            win.WriteCompareObject = false;
                        }

                    win.viewAdminSettings.RefreshSettingsInView();
                    win.urlInput.tbUrlInput.TextChanged += win.urlInput.tbUrlInput_TextChanged;
                }
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Failed to process changeing the user account!");
            }
        }

        public static void CanExecuteChangeUserAccountSelectionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand SaveDataCommand
        {
            get { return _saveData; }
        }

        public static void ExecuteSaveDataCommand(object sender, ExecutedRoutedEventArgs e)
        {
                WindowSettings win = (WindowSettings)Window.GetWindow(sender as Control);

                // The bind object is saved first, keyed by the active account's address, and only
                // then is the account object written to the persistent model.
                ControllerSettingsStatic.SaveBindObject(PersistentDataModelUserSettings.Instance.ActiveUserAccount.EMailAddress);

                ControllerSettingsDialog.SaveCurrentAccountObjectToPersistentDataModel(PersistentDataModelUserSettings.Instance.ActiveUserAccount);
        }

        public static void CanExecuteSaveDataCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
