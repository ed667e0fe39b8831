/*
 * Hosts the account settings wizard window, bound to an AccountSettingsObj and keeping the email
 * address, forms collection item and inspector subpane host it was opened with. When loaded, it
 * attaches the wizard's Cancel, Next, Previous and Ok command bindings and creates an empty
 * settings object if none was passed. Unless the add-in's _isOutlook2007 flag is set, it also
 * fills blank first name, last name and phone with "*" and asks ControllerSettingsWizard to
 * request credentials from the Exchange server. Closing the window clears the IsCryptshareActive
 * flag on the host's attachment manager when that chain of objects exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AddinExpress.OL;
using com.milato.cs4outlook.commands.settingswizard;
using com.milato.cs4outlook.controllers.settingswizard;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.views.main;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaktionslogik für WindowConfigurationWizard.xaml
    /// </summary>
    public partial class WindowConfigurationWizard : Window
    {
        public ADXOlFormsCollectionItem FormsCollection { get;  }

        public InspectorSubpaneHost Form { get;  }

        public string emailAddress { get; }

        /// <summary>
        /// The constructor of the WindowConfigurationWizard
        /// </summary>
        /// <param name="accSetObj">The settings to change</param>
        public WindowConfigurationWizard(string email,AccountSettingsObj accSetObj = null, ADXOlFormsCollectionItem formsColl = null,  InspectorSubpaneHost currForm = null)
        {
            InitializeComponent();
            // accSetObj defaults to null; UserControl_Loaded replaces a null DataContext with a
            // new AccountSettingsObj, so later steps always have an object to fill.
            DataContext = accSetObj;
            this.Title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("WizardWinHeader", "Text");
            emailAddress = email;
            FormsCollection = formsColl;
            Form = currForm;
        }

        /// <summary>
        /// Method that will be run, when the UserControl is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this is Window) { BindCommands((Window)this); }

            if (DataContext == null)
                DataContext = new AccountSettingsObj();

            if (!AddinModule.CurrentInstance._isOutlook2007)
            {
                AccountSettingsObj accSettingsObj = this.DataContext as AccountSettingsObj;
                // Each blank field gets "*", so none of the three is empty when the controller
                // receives the object; fields that already have values are kept.
                if (string.IsNullOrEmpty(accSettingsObj.FirstName))
                    accSettingsObj.FirstName = "*";

                if (string.IsNullOrEmpty(accSettingsObj.LastName))
                    accSettingsObj.LastName = "*";

                if (string.IsNullOrEmpty(accSettingsObj.SenderPhone))
                    accSettingsObj.SenderPhone = "*";

                // Both the filled settings object and this window are handed to the controller.
                ControllerSettingsWizard.RequestCredentialsFromExchangeServer(accSettingsObj, this);
            }
        }

        /// <summary>
        /// Static so it can attach to any Window; each call adds four bindings, pairing a
        /// CustomCommands command with its Execute and CanExecute handlers.
        /// </summary>
        public static void BindCommands(Window userControl)
        {
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.CancelCommand, CustomCommands.ExecuteCancelCommand, CustomCommands.CanExecuteCancelCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.NextCommand, CustomCommands.ExecuteNextCommand, CustomCommands.CanExecuteNextCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.PreviousCommand, CustomCommands.ExecutePreviousCommand, CustomCommands.CanExecutePreviousCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.OkCommand, CustomCommands.ExecuteOkCommand, CustomCommands.CanExecuteOkCommand));
        }

        private void WindowConfigurationWizard_OnClosing(object sender, CancelEventArgs e)
        {
            // If Form, its WPFSubPaneHost or the attachment manager is null, closing changes
            // nothing.
            if(Form?.WPFSubPaneHost?.DynamicModelAttachmentManager != null)
                Form.WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = false;
        }
    }
}
