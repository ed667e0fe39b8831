/*
 * Applies the server policy held in DynamicDataModelTransferDialog.PolicyRuleDto to the controls
 * of a ViewTransferSettings page. ProcessPolicyRuleDto is the entry point. It sets the retention
 * date limits, the confidential-message, download-notification and filename options, and the
 * quick-mode toggle, and it also writes some policy values into
 * PersistentDataModelUserSettings.Instance.LastTransferSettings. When classification is active for
 * the run, ProcessPolicyRuleDtoEmailClassification runs partway through and replaces several of
 * those control states with values taken directly from the policy. ProcessPasswordOptionVisibility
 * runs last, because it reads the quick toggle that the earlier steps set.
 */
using com.milato.cs4outlook.commands.transferdialog;
using com.milato.cs4outlook.controllers.passwordinput;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.settingsdialog.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.views.transferdialog;
using Cryptshare.API;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    /// <summary>
    /// Holds no instance state. All members are static and work only on the data model and view
    /// passed in.
    /// </summary>
    class ControllerViewTransferSettingsStatic
    {
        private static Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Everything runs inside one try block, so an exception is only logged. Controls changed
        /// before the failing step keep their new state, and later steps are skipped.
        /// </summary>
        public static void ProcessPolicyRuleDto(DynamicDataModelTransferDialog dynDataModTransDia, ViewTransferSettings viewTransSet)
        {
            try
            {
                log.Debug("Start to process policy rule dto...");

                // If PolicyRuleDto is null, the first member access throws and the catch below
                // handles it.
                WrapperPolicyObj policyRuleDto = dynDataModTransDia.PolicyRuleDto;

                // Blocks every date from now plus StorageDuration days up to 100 years ahead.
                // Together with the past dates blocked next, only today up to the day before that
                // limit can be picked. For example, with StorageDuration 7, day 7 onward is
                // blocked.
                CalendarDateRange range = new CalendarDateRange(DateTime.Now.AddDays(policyRuleDto.StorageDuration), DateTime.Now.AddYears(100));
                viewTransSet.dpRetentionPeriod.BlackoutDates.AddDatesInPast();
                viewTransSet.dpRetentionPeriod.BlackoutDates.Add(range);
                // Preselects the latest day still allowed. With StorageDuration 7 that is now plus
                // 6 days.
                viewTransSet.dpRetentionPeriod.SelectedDate = new DateTime?(DateTime.Now.AddDays(policyRuleDto.StorageDuration - 1));

                // Handles three of the four Allow/Force combinations. When Force is set without
                // Allow, the checkbox is left as it was.
                if (policyRuleDto.AllowConfidentialMessage && policyRuleDto.ForceConfidentialMessage)
                {
                    viewTransSet.cbEncryptMessage.IsEnabled = false;
                    viewTransSet.cbEncryptMessage.IsChecked = new bool?(true);
                }
                else if (!policyRuleDto.AllowConfidentialMessage && !policyRuleDto.ForceConfidentialMessage)
                {
                    viewTransSet.cbEncryptMessage.IsEnabled = false;
                    viewTransSet.cbEncryptMessage.IsChecked = new bool?(false);
                }
                else if (policyRuleDto.AllowConfidentialMessage && !policyRuleDto.ForceConfidentialMessage)
                {
                    viewTransSet.cbEncryptMessage.IsEnabled = true;

                    // With an empty attachment list (Count is never negative), the confidential
                    // message is locked on, even though the policy would let the user choose.
                    if (dynDataModTransDia.Attachments.Count <= 0)
                    {
                        viewTransSet.cbEncryptMessage.IsEnabled = false;
                        viewTransSet.cbEncryptMessage.IsChecked = new bool?(true);
                    }
                }

                // When the user may not change download notification, the policy value is written
                // to the stored last settings, so that stored value matches the policy from here
                // on.
                if (!policyRuleDto.DownloadNotificationChangeable)
                {
                    viewTransSet.cbNotifyAboutDownload.IsEnabled = false;
                    PersistentDataModelUserSettings.Instance.LastTransferSettings.NotifyAboutDownload = policyRuleDto.DownloadNotification;
                }

                if (!policyRuleDto.ShowFilenamesChangeable)
                {
                    viewTransSet.cbShowAttachmentNames.IsEnabled = false;
                    PersistentDataModelUserSettings.Instance.LastTransferSettings.ShowNameOfAttachments = policyRuleDto.ShowFilenames;
                }

                // Runs after the general rules above, so any checkbox state it assigns replaces
                // the state set earlier in this method.
                if (ControllerEmailClassificationStatic.IsClassificationActiveForThisRun())
                {
                    ProcessPolicyRuleDtoEmailClassification(dynDataModTransDia, viewTransSet);
                }

                // The quick-mode row is hidden only when quick mode is disabled and the user also
                // cannot switch it on.
                if (policyRuleDto.QuickMode == Cryptshare.API.QuickMode.Disabled && !policyRuleDto.QuickModeChangeable)
                {
                    viewTransSet.spQuickTbRow.Visibility = System.Windows.Visibility.Collapsed;
                }

                // All() returns true for an empty collection, so Mandatory with no recipient
                // entries also checks the toggle. If any recipient is already connected, the else
                // branch runs and leaves the toggle unchecked, because the mode is Mandatory, not
                // Enabled.
                if (policyRuleDto.QuickMode == Cryptshare.API.QuickMode.Mandatory && dynDataModTransDia.QuickConnectionUserStates.All((KeyValuePair<string, QuickConnectionState> x) => { return x.Value == QuickConnectionState.Unconnected; }))
                {
                    viewTransSet.tbQuickActivated.IsChecked = new bool?(true);
                }
                else
                {
                    viewTransSet.tbQuickActivated.IsChecked = new bool?(policyRuleDto.QuickMode == Cryptshare.API.QuickMode.Enabled);
                }

                // Enablement depends only on changeability, whatever checked state was chosen
                // above.
                viewTransSet.tbQuickActivated.IsEnabled = policyRuleDto.QuickModeChangeable;

                // Must come after the toggle is set, because the password logic reads
                // tbQuickActivated.IsChecked.
                ProcessPasswordOptionVisibility(dynDataModTransDia, viewTransSet);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to process policy rule dto!");
            }
            finally
            {
                log.Trace("Finished to process policy rule dto.");
            }
        }

        /// <summary>
        /// Has no try/catch of its own. When called from ProcessPolicyRuleDto, its exceptions are
        /// caught and logged there. It first restores the default visibilities, so each call starts
        /// from the same baseline.
        /// </summary>
        internal static void ProcessPasswordOptionVisibility(DynamicDataModelTransferDialog dynDataModTransDia, ViewTransferSettings viewTransSet)
        {
            log.Trace("Start to process password option visibility...");

            WrapperPolicyObj policyRuleDto = dynDataModTransDia.PolicyRuleDto;
            // Starts with the standard password modes. These are swapped for the quick modes when
            // the quick toggle is on.
            var allowedPasswordModes = policyRuleDto.AllowedStandardPasswordModes;
            viewTransSet.spPasswordOptions.Visibility = System.Windows.Visibility.Visible;
            viewTransSet.viewPasswordInput.Visibility = System.Windows.Visibility.Visible;
            viewTransSet.viewRecoveryOption.Visibility = System.Windows.Visibility.Collapsed;

            // IsChecked.Value throws if the toggle holds null. ProcessPolicyRuleDto always assigns
            // true or false before calling.
            if (viewTransSet.tbQuickActivated.IsChecked.Value)
            {
                allowedPasswordModes = policyRuleDto.AllowedQuickPasswordModes;

                // A required recovery option replaces all password controls, and the method
                // returns before any radio button is changed.
                if (policyRuleDto.RecoveryRequired)
                {
                    viewTransSet.viewRecoveryOption.Visibility = System.Windows.Visibility.Visible;
                    viewTransSet.spPasswordOptions.Visibility = System.Windows.Visibility.Collapsed;
                    viewTransSet.viewPasswordInput.Visibility = System.Windows.Visibility.Collapsed;

                    return;
                }

                //Quick mode: Either password(standard policy) or without password (quick policy)
                else if (dynDataModTransDia.QuickConnectionUserStates != null
                        && dynDataModTransDia.QuickConnectionUserStates.All(x => x.Value == QuickConnectionState.Unconnected))
                {
                    viewTransSet.spPasswordOptions.Visibility = System.Windows.Visibility.Collapsed;
                    viewTransSet.viewPasswordInput.Visibility = System.Windows.Visibility.Collapsed;

                    return;
                }
            }

            // With several allowed modes, only those radio buttons stay visible. A remembered
            // option that is now hidden is replaced by a visible one; where two are visible, the
            // later block wins, so Generated overrides Own or None, and Own overrides None.
            if (allowedPasswordModes.Count > 1)
            {
                // Hides all three radio buttons first, so that only the modes in the allowed list
                // become visible again.
                viewTransSet.rbNoPw.Visibility = System.Windows.Visibility.Collapsed;
                viewTransSet.rbGenPw.Visibility = System.Windows.Visibility.Collapsed;
                viewTransSet.rbOwnPw.Visibility = System.Windows.Visibility.Collapsed;

                foreach (Cryptshare.API.PasswordMode passMode in allowedPasswordModes)
                {
                    if (passMode == Cryptshare.API.PasswordMode.None)
                        viewTransSet.rbNoPw.Visibility = System.Windows.Visibility.Visible;

                    if (passMode == Cryptshare.API.PasswordMode.Generated)
                        viewTransSet.rbGenPw.Visibility = System.Windows.Visibility.Visible;

                    if (passMode == Cryptshare.API.PasswordMode.Own)
                        viewTransSet.rbOwnPw.Visibility = System.Windows.Visibility.Visible;
                }

                // The option remembered from the last transfer. If the policy now hides it, it is
                // replaced below.
                var PasswordOption = PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption;

                // Example: remembered None, allowed {Own, Generated}. The Own block selects Own
                // first, then the Generated block clears the flags and selects Generated, and the
                // stored option ends as Generated.
                if (PasswordOption == PasswordOptions.None && viewTransSet.rbNoPw.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (viewTransSet.rbOwnPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        // All three state flags are cleared before one is set, so at most one
                        // stays true even when a later block runs too.
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbOwnPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Own;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = true;
                    }

                    if (viewTransSet.rbGenPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbGenPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Generated;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = true;
                    }
                }
                else if (PasswordOption == PasswordOptions.Own && viewTransSet.rbOwnPw.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (viewTransSet.rbNoPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbNoPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.None;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = true;
                    }

                    if (viewTransSet.rbGenPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbGenPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Generated;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = true;
                    }
                }
                else if (PasswordOption == PasswordOptions.Generated && viewTransSet.rbGenPw.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (viewTransSet.rbNoPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbNoPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.None;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = true;
                    }

                    if (viewTransSet.rbOwnPw.Visibility == System.Windows.Visibility.Visible)
                    {
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateNoPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateGeneratedPassword = false;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = false;

                        viewTransSet.rbOwnPw.IsChecked = new bool?(true);
                        PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Own;
                        viewTransSet.DynamicDataModelPasswortInput.PasswordStateOwnPassword = true;
                    }
                }

            }
            else
            {
                // Handles one allowed mode. First() throws on an empty list, and
                // ProcessPolicyRuleDto's catch logs that exception. The single mode is selected,
                // stored, and its input fields are shown through SetInputVisibilities, which takes
                // the radio button's name.
                if (allowedPasswordModes.First() == Cryptshare.API.PasswordMode.None)
                {
                    viewTransSet.rbNoPw.IsChecked = new bool?(true);
                    PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.None;
                    ControllerPasswordInputStatic.SetInputVisibilities(viewTransSet, "rbNoPw");
                }
                else if (allowedPasswordModes.First() == Cryptshare.API.PasswordMode.Generated)
                {
                    viewTransSet.rbGenPw.IsChecked = new bool?(true);
                    PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Generated;
                    ControllerPasswordInputStatic.SetInputVisibilities(viewTransSet, "rbGenPw");
                }
                else if (allowedPasswordModes.First() == Cryptshare.API.PasswordMode.Own)
                {
                    viewTransSet.rbOwnPw.IsChecked = new bool?(true);
                    PersistentDataModelUserSettings.Instance.LastTransferSettings.PasswordOption = PasswordOptions.Own;
                    ControllerPasswordInputStatic.SetInputVisibilities(viewTransSet, "rbOwnPw");
                }

                // Hides the radio buttons once the only mode has been selected, because there is
                // nothing left to choose.
                viewTransSet.rbNoPw.Visibility = System.Windows.Visibility.Collapsed;
                viewTransSet.rbGenPw.Visibility = System.Windows.Visibility.Collapsed;
                viewTransSet.rbOwnPw.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Catches its own exceptions and logs them as warnings, so a failure here does not stop
        /// ProcessPolicyRuleDto's later quick-mode and password steps. Each control gets its
        /// checked, enabled and visible state directly from the matching policy fields.
        /// </summary>
        public static void ProcessPolicyRuleDtoEmailClassification(DynamicDataModelTransferDialog dynDataModTransDia, ViewTransferSettings viewTransSet)
        {
            try
            {
                log.Debug("Start to process policy rule dto email classification...");

                WrapperPolicyObj policyRuleDto = dynDataModTransDia.PolicyRuleDto;

                // Force sets the checked state and Allow sets enablement. The attachment check
                // below can still lock the box on.
                viewTransSet.cbEncryptMessage.IsChecked = new bool?(policyRuleDto.ForceConfidentialMessage);
                viewTransSet.cbEncryptMessage.IsEnabled = policyRuleDto.AllowConfidentialMessage;

                if (!policyRuleDto.AllowConfidentialMessageVisible)
                {
                    viewTransSet.cbEncryptMessage.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Same rule as in ProcessPolicyRuleDto: without attachments, the confidential
                // message is forced on and cannot be changed.
                if (dynDataModTransDia.Attachments.Count <= 0)
                {
                    viewTransSet.cbEncryptMessage.IsEnabled = false;
                    viewTransSet.cbEncryptMessage.IsChecked = new bool?(true);
                }

                viewTransSet.cbNotifyAboutDownload.IsChecked = new bool?(policyRuleDto.DownloadNotification);
                viewTransSet.cbNotifyAboutDownload.IsEnabled = policyRuleDto.DownloadNotificationChangeable;

                if (!policyRuleDto.DownloadNotificationVisible)
                {
                    viewTransSet.cbNotifyAboutDownload.Visibility = System.Windows.Visibility.Collapsed;
                }

                viewTransSet.cbEncryptSubject.IsChecked = new bool?(policyRuleDto.EncryptedSubject);
                viewTransSet.cbEncryptSubject.IsEnabled = policyRuleDto.EncryptedSubjectChangeable;

                if (!policyRuleDto.EncryptedSubjectVisible)
                {
                    viewTransSet.cbEncryptSubject.Visibility = System.Windows.Visibility.Collapsed;
                }

                viewTransSet.cbNotifyAboutDownload.IsChecked = new bool?(policyRuleDto.DownloadNotification);
                viewTransSet.cbNotifyAboutDownload.IsEnabled = policyRuleDto.DownloadNotificationChangeable;

                if (!policyRuleDto.DownloadNotificationVisible)
                {
                    viewTransSet.cbNotifyAboutDownload.Visibility = System.Windows.Visibility.Collapsed;
                }

                viewTransSet.cbShowAttachmentNames.IsChecked = new bool?(policyRuleDto.ShowFilenames);
                viewTransSet.cbShowAttachmentNames.IsEnabled = policyRuleDto.ShowFilenamesChangeable;

                if (!policyRuleDto.ShowFilenamesVisible)
                {
                    viewTransSet.cbShowAttachmentNames.Visibility = System.Windows.Visibility.Collapsed;
                }

                viewTransSet.cbShowZipContent.IsChecked = new bool?(policyRuleDto.ShowZipContent);
                viewTransSet.cbShowZipContent.IsEnabled = policyRuleDto.ShowZipContentChangeable;

                if (!policyRuleDto.ShowZipContentVisible)
                {
                    viewTransSet.cbShowZipContent.Visibility = System.Windows.Visibility.Collapsed;
                }

                // With changeability false the picker is disabled. It is also dimmed to 0.75
                // opacity, so it stays readable but clearly inactive.
                viewTransSet.dpRetentionPeriod.IsEnabled = policyRuleDto.StorageDurationChangeable;

                if (!viewTransSet.dpRetentionPeriod.IsEnabled)
                    viewTransSet.dpRetentionPeriod.Opacity = 0.75;

                if (!policyRuleDto.StorageDurationVisible)
                {
                    viewTransSet.dpRetentionPeriod.Visibility = System.Windows.Visibility.Collapsed;
                }

                // A separate try block: a failure while applying the recipient language is logged
                // with that language, and the info text and skip steps after it still run.
                try
                {
                    // A null language leaves the current selection unchanged. Enablement and
                    // visibility are still applied.
                    if (policyRuleDto.RecipientLanguage != null)
                        viewTransSet.cbRecipientLanguage.SelectedItem = policyRuleDto.RecipientLanguage;

                    viewTransSet.cbRecipientLanguage.IsEnabled = policyRuleDto.RecipientLanguageChangeable;

                    if (!policyRuleDto.RecipientLanguageVisible)
                    {
                        viewTransSet.cbRecipientLanguage.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                catch (Exception e)
                {
                    log.Warn(e, "Failed to process policy rule dto email classification! Language {0} is not available.", policyRuleDto.RecipientLanguage);
                }

                if (policyRuleDto.ShowInfoText)
                {
                    viewTransSet.rectClassificationText.Visibility = System.Windows.Visibility.Visible;
                    BrushConverter brushConverter = new BrushConverter();
                    // ColorId is used as a 1-based index into CLASSIFICATION_COLOR_VALUES, so
                    // ColorId 1 picks the first entry. A value outside the table throws after the
                    // rectangle is already visible, and the outer catch logs it. BrushConverter
                    // turns the stored color string into a Brush.
                    viewTransSet.rectClassificationText.BorderBrush = (Brush)brushConverter.ConvertFrom(ConstantsModel.CLASSIFICATION_COLOR_VALUES[policyRuleDto.ColorId - 1]);
                    viewTransSet.tbClassificationInfoText.Text = policyRuleDto.DescriptionText;
                    viewTransSet.lbClassificationName.Content = policyRuleDto.ClassificationLabel;
                }

                // Starts the transfer as soon as the classification settings are applied, passing
                // null as the command parameter. ProcessPolicyRuleDto still runs its quick-mode
                // and password steps after this call returns.
                if (policyRuleDto.SkipTransferDialog)
                    CustomCommands.ExecuteStartTransferCommand(viewTransSet, null);
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Failed to process policy rule dto email classification!");
            }
        }
    }
}
