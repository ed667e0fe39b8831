using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.Utils;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;
using NLog;
using System;
using System.Linq;

namespace com.milato.cs4outlook.controllers.passwordinput
{
    /// <summary>
    /// Maps the password radio button names ("rbNoPw", "rbGenPw", "rbOwnPw") to stored settings and
    /// to view state; any other name is ignored by every method here.
    /// </summary>
    internal static class ControllerPasswordInputStatic
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        #region Methods

        #region Public
        /// <summary>
        /// Method is executed when the user selects a password option.
        /// </summary>
        /// <param name="sender">PasswordOption choosen by the user</param>
        public static void SetSelectionForLastSelectedUserSettings(string sender)
        {
            // An unknown sender name leaves the stored password option unchanged.
            log.Debug("Storing most recently used password option...");
            if (sender == "rbNoPw") PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.None;
            else if (sender == "rbGenPw") PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Generated;
            else if (sender == "rbOwnPw") PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Own;
        }

        /// <summary>
        /// Method is executed when the user selects a password option.
        /// </summary>
        /// <param name="viewTransSettings">transfer settings view</param>
        /// <param name="sender">PasswordOption choosen by the user</param>
        public static void SetInputVisibilities(ViewTransferSettings viewTransSettings, string sender)
        {
            log.Debug("Updating password input visibilities...");
            // All three states are cleared first so at most one ends up true; an unknown sender
            // leaves all three false.
            viewTransSettings.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
            viewTransSettings.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;
            viewTransSettings.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
            if (sender == "rbNoPw") viewTransSettings.DynamicDataModelPasswortInput.PasswordStateNoPassword = true;
            else if (sender == "rbGenPw") viewTransSettings.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = true;
            else if (sender == "rbOwnPw") viewTransSettings.DynamicDataModelPasswortInput.PasswordStateOwnPassword = true;
            // Runs after the state flags are set; it reads the radio buttons themselves, not the
            // flags.
            viewTransSettings.viewPasswordInput.gridNoPassword.Visibility = VisibilityNoPasswordHint(viewTransSettings.rbNoPw, viewTransSettings.rbOwnPw, viewTransSettings.rbGenPw);
            viewTransSettings.lbSecurityHeader.Visibility = VisibilitySecurityHeader(
                viewTransSettings.rbNoPw,
                viewTransSettings.rbOwnPw,
                viewTransSettings.rbGenPw,
                viewTransSettings.spQuickTbRow
            );
        }

        /// <summary>
        /// Method is called when a new password is required from server.
        /// </summary>
        /// <param name="viewTransSettings">transfer settings view</param>
        /// <param name="winTransDia">containing transfer dialog window</param>
        public static void RequestPasswordFromServer(ViewTransferSettings viewTransSettings, WindowTransferDialog winTransDia)
        {
            log.Info("Requesting password from server...");
            viewTransSettings.DynamicDataModelPasswortInput.ServerGeneratedPassword = winTransDia.CryptTransSeqObj.GetServerGeneratedPassword();
        }

        #endregion

        #region Private
        /// <summary>
        /// Get the visibility of the NoPasswordHint box
        /// </summary>
        /// <param name="noPassword">noPassword radio button</param>
        /// <param name="ownPassword">customPassword radio button</param>
        /// <param name="generatedPassword">generatedPassword radio button</param>
        internal static System.Windows.Visibility VisibilityNoPasswordHint(
            System.Windows.Controls.RadioButton noPassword,
            System.Windows.Controls.RadioButton ownPassword,
            System.Windows.Controls.RadioButton generatedPassword
        )
        {
            // Only the visible buttons are counted below, so the hint appears only when the user
            // really had a choice besides "no password".
            var allPasswordOptionButtons = new System.Collections.Generic.List<System.Windows.Controls.RadioButton>()
            {
                noPassword,
                ownPassword,
                generatedPassword
            };
            //Check state of RB's against Null
            try
            {
                // Throws on a null button or a null IsChecked, so noPassword.IsChecked.Value below
                // cannot fail on a null value.
                CheckRadioButtonValidity(noPassword, nameof(noPassword));
                CheckRadioButtonValidity(ownPassword, nameof(ownPassword));
                CheckRadioButtonValidity(generatedPassword, nameof(generatedPassword));

                //Check if multiple options shoudl be displayed and if the user has selected no password as an option
                if (allPasswordOptionButtons.Count(x =>
                            x.Visibility == System.Windows.Visibility.Visible) > 1 &&
                            noPassword.IsChecked.Value)
                {
                    log.Debug("Displaying 'no password' warning");
                    return System.Windows.Visibility.Visible; //Show Hint about "no secure transfer"
                }
            } catch (Exception e)
            {
                log.Warn(e, "Failed to check whether no password should be shown: ");
            }
            return System.Windows.Visibility.Collapsed; //hide the hint
        }

        /// <summary>
        /// Get the visibility of the SecurityHeader
        /// </summary>
        /// <param name="noPassword">noPassword radio button</param>
        /// <param name="ownPassword">customPassword radio button</param>
        /// <param name="generatedPassword">generatedPassword radio button</param>
        /// <param name="quickTbRow">QuickTbRow StackPanel</param>
        internal static System.Windows.Visibility VisibilitySecurityHeader(
            System.Windows.Controls.RadioButton noPassword,
            System.Windows.Controls.RadioButton ownPassword,
            System.Windows.Controls.RadioButton generatedPassword,
            System.Windows.Controls.StackPanel quickTbRow
        )
        {
            // The header stays visible while any password option or the quick row is shown; it is
            // hidden only when all four are collapsed.
            if (noPassword.Visibility == System.Windows.Visibility.Visible ||
                ownPassword.Visibility == System.Windows.Visibility.Visible ||
                generatedPassword.Visibility == System.Windows.Visibility.Visible ||
                quickTbRow.Visibility == System.Windows.Visibility.Visible
            )
                return System.Windows.Visibility.Visible; //show the header
            else
                return System.Windows.Visibility.Collapsed; //hide the header
        }

        /// <summary>
        /// Declared with "this", but it is a private helper, and here it is only called directly.
        /// </summary>
        private static void CheckRadioButtonValidity(
            [ValidatedNotNull]this System.Windows.Controls.RadioButton rb,
            string name
        )
        {
            Args.AsRequired(rb, name);
            if (!rb.IsChecked.HasValue)
                throw new InvalidOperationException("The isChecked state of the " + name + " ToggleButton is null");
        }

        #endregion

        #endregion
    }
}
