using com.milato.cs4outlook.commands.transferdialog;
using com.milato.cs4outlook.controllers.passwordinput;
using com.milato.cs4outlook.controllers.transferdialog;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.passwordinput;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.views.passwordinput;
using com.milato.cs4outlook.windows;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.milato.cs4outlook.views.transferdialog
{
    /// <summary>
    /// Interaction logic for ViewTransferSettings.xaml
    /// </summary>
    public partial class ViewTransferSettings : UserControl
    {
        public DynamicDataModelPasswordInput DynamicDataModelPasswortInput { get; }
        /// <summary>
        /// Object of parent transfer dialog window
        /// </summary>
        private WindowTransferDialog _winTransDia;

        /// <summary>
        /// Visibility status of datepicker
        /// </summary>
        private bool _dpVisible;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="winTransDia"></param>
        public ViewTransferSettings(WindowTransferDialog winTransDia)
        {
            // Initialize component
            this.InitializeComponent();

            // Set maximum height
            VertScrollView.MaxHeight = SystemParameters.PrimaryScreenHeight * 0.85;

            // Specify window of transfer dialog
            _winTransDia = winTransDia;

            // Set data context
            this.DataContext = PersistentDataModelUserSettings.Instance;
            // The password input view gets its own data model, also kept in this property, rather
            // than the user settings used as context for the rest of the page.
            viewPasswordInput.DataContext = DynamicDataModelPasswortInput = new DynamicDataModelPasswordInput();
            // The language list comes from the active account, so the Loaded handler can read its
            // server language packs from this context.
            this.cbRecipientLanguage.DataContext = PersistentDataModelUserSettings.Instance.ActiveUserAccount;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Event will be raised if the user control has been loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Bind commands
            if(this != null) BindCommands(this);

            // Invalidate required states
            CommandManager.InvalidateRequerySuggested();

            // Get choosen password option and check it
            if (PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption == PasswordOptions.None)
            {
                // Restores the password option of the last transfer. Each branch checks the radio
                // button and sets the matching input visibilities by name, so the two must stay in
                // step. Any other option value leaves the whole group unchecked.
                rbNoPw.IsChecked = true;
                ControllerPasswordInputStatic.SetInputVisibilities(this, "rbNoPw");
            }
            else if
                (PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption == PasswordOptions.Generated)
            {
                rbGenPw.IsChecked = true;
                ControllerPasswordInputStatic.SetInputVisibilities(this, "rbGenPw");
            }
            else if (PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption == PasswordOptions.Own)
            {
                rbOwnPw.IsChecked = true;
                ControllerPasswordInputStatic.SetInputVisibilities(this, "rbOwnPw");
            }

            // With no stored recipient language, the account's preset is searched among the server
            // language packs. The preset may use '_' where the packs use '-', so it is converted
            // before a case-insensitive match.
            if (string.IsNullOrEmpty(PersistentDataModelUserSettings.Instance.LastTransferSettings.RecipientLang))
            {
                var accSettings = cbRecipientLanguage.DataContext as AccountSettingsObj;
                if(accSettings != null)
                {
                    foreach (var sLang in accSettings.ServerLanguagePacks)
                    {
                        // The preset is read again on every pass, and a null value would throw at
                        // the Replace call below.
                        var sPresetLanguage = DynamicDataModelSettings.Instance.GetDictValue<string>(accSettings.EMailAddress, "recipientLanguagePreset");
                        sPresetLanguage = sPresetLanguage.Replace('_', '-');
                        var sLangCheck = String.Equals(sLang, sPresetLanguage, StringComparison.OrdinalIgnoreCase);

                        if (sLangCheck)
                        {
                            PersistentDataModelUserSettings.Instance.LastTransferSettings.RecipientLang = sLang;
                            cbRecipientLanguage.SelectedItem = sLang;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Restores the language from the previous transfer so it carries over between
                // dialogs.
                cbRecipientLanguage.SelectedItem = PersistentDataModelUserSettings.Instance.LastTransferSettings.RecipientLang;
            }

            // Nothing is selected when there was no account, no packs or no match (also for a
            // stored language this server has no pack for), so the first list entry is used.
            if(cbRecipientLanguage.SelectedItem == null)
                cbRecipientLanguage.SelectedIndex = 0;

            // Process filter and rule dto of context of transfer dialog window
            ControllerViewTransferSettingsStatic.ProcessPolicyRuleDto(_winTransDia.DynamicDataModelTransferDialog, this);
        }

        /// <summary>
        /// This method binds all commands to the control which is needed for dialog navigation.
        /// </summary>
        /// <param name="userControl"></param>
        public static void BindCommands(UserControl userControl)
        {
            // Add command bindings
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.CancelCommand, CustomCommands.ExecuteCancelCommand, CustomCommands.CanExecuteCancelCommand));
            // These bindings are added on every Loaded event, so a control that is loaded more
            // than once holds duplicate bindings.
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.NextCommand, CustomCommands.ExecuteNextCommand, CustomCommands.CanExecuteNextCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.StartTransferCommand, CustomCommands.ExecuteStartTransferCommand, CustomCommands.CanExecuteStartTransferCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.RemoveRecipientCommand, CustomCommands.ExecuteRemoveRecipientCommand, CustomCommands.CanExecuteRemoveRecipientCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.PreviousCommand, CustomCommands.ExecutePreviousCommand, CustomCommands.CanExecutePreviousCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.AddCommand, CustomCommands.ExecuteAddCommand, CustomCommands.CanExecuteAddCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.PasswordModeCommand, CustomCommands.ExecutePasswordModeCommand, CustomCommands.CanExecutePasswordModeCommand));
        }

        /// <summary>
        /// The visibility of the DP control will be modified. It will be toggled only if the user
        /// has finished the selection of a date. The visibility will be changed before the datepicker
        /// opens. The DP control will opened only if the user has clicked the button. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The transparent grid lies over the date picker, so the drop-down opens only through
            // this handler, never by a direct click on the picker.
            if (_dpVisible)
                dpRetentionPeriod.IsDropDownOpen = true;
            else
                dpRetentionPeriod.IsDropDownOpen = false;
        }

        /// <summary>
        /// This method toggles the visibility status of the datepicker. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
           // MouseDown flips the flag before MouseUp reads it, so a first click opens the
           // drop-down and a second click on the overlay closes it again.
           _dpVisible = !_dpVisible;
        }

        /// <summary>
        /// Event will be fired when a date in the control "Retention period" has been selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpRetentionPeriod_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a date closes the drop-down itself, so the flag is reset to keep the next
            // click opening it instead of being taken as a close.
            _dpVisible = false;
        }

        /// <summary>
        /// The event will be raised if the selection of the recipient language was changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpRetentionPeriod_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Handles the recipient language combo box despite its name, and keeps the last chosen
            // language in the persistent settings. A cleared selection leaves the stored value
            // unchanged.
            if(sender != null && (sender as ComboBox)?.SelectedItem != null)
                PersistentDataModelUserSettings.Instance.LastTransferSettings.RecipientLang = (sender as ComboBox).SelectedItem.ToString();
        }

        /// <summary>
        /// If the user activates he quick transfer option, the visibility of the
        /// password options will be changed and the password message will be generated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbQuickActivated_OnClick(object sender, RoutedEventArgs e)
        {
            // Change visibility of password options
            ControllerViewTransferSettingsStatic.ProcessPasswordOptionVisibility(_winTransDia.DynamicDataModelTransferDialog, this);

            // Set visibility of panel "No password"
            viewPasswordInput.gridNoPassword.Visibility = ControllerPasswordInputStatic.VisibilityNoPasswordHint(rbNoPw, rbOwnPw, rbGenPw);

            // Set visibility of panel "Security"
            lbSecurityHeader.Visibility = ControllerPasswordInputStatic.VisibilitySecurityHeader(rbNoPw, rbOwnPw, rbGenPw, spQuickTbRow);
        }

        /// <summary>
        /// Recipient shall receive password by SMS, therefore general password needs to be created
        /// Workaround: start next page 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonNextOrStartUpload(object sender, RoutedEventArgs e)
        {
            // The SMS path is taken only when the gateway feature is on, SMS delivery is chosen, a
            // password is used and the transfer is not a pure quick transfer with the quick toggle
            // checked. In every other case the upload starts directly from this page.
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ActivateSmsGatewayFeature 
                && PersistentDataModelUserSettings.Instance.LastTransferSettings.SendPasswordViaSmsGateway
                && PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption != PasswordOptions.None
                && (!(_winTransDia.CryptTransSeqObj.TransUplInfObj.PureQuickTransfer && tbQuickActivated.IsChecked.Value)))
            {
                // Moves to the next page instead of uploading, so the password can be delivered by
                // text message before the transfer starts.
                CustomCommands.ExecuteNextCommand(this, null);
            }
            else
            {
                CustomCommands.ExecuteStartTransferCommand(this, null);
            }
        }
        
        #endregion
    }
}
