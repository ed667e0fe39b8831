/*
 * Drives the password-entry step of the transfer dialog: it checks the first password box against
 * the server's password policy and keeps both password boxes in step with each other. It writes
 * its results as flags on the dialog's password-input model, read by the send command and the
 * strength indicator. UserControl_Loaded wires everything up and runs the first check. After that,
 * edits to the first box restart a delay timer that calls SetPasswordSecurityIndicator. Edits to
 * the second box only re-run CheckPasswordEquality. The requirement rows are first shown or hidden
 * from the policy by SetPasswordSecurityIndicatorInit, then ticked green per passed check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tomers.WPF.Localization;
using Cryptshare.API;
using com.milato.cs4outlook.commands.passwordinput;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.passwordinput;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.passwordinput;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.views.passwordinput
{
    /// <summary>
    /// Interaction logic for ViewPasswordInput.xaml
    /// </summary>
    public partial class ViewPasswordInput : UserControl
    {
        /// <summary>
        /// Host window, obtained in UserControl_Loaded; the cast throws InvalidCastException if
        /// this control is placed in any other window type.
        /// </summary>
        private WindowTransferDialog _winTransDia;
        private InputEventDelayTimer _inputEventDelayTimer;
        /// <summary>
        /// Shared model owned by the transfer-settings view: five mutually cleared strength flags
        /// plus PasswordFulfillRequirements and PasswordsEqual, which the send command's CanExecute
        /// depends on.
        /// </summary>
        private DynamicDataModelPasswordInput _dynModPassInput;
        /// <summary>
        /// Enclosing settings view whose radio buttons and header decide the hint visibility set at
        /// the end of UserControl_Loaded.
        /// </summary>
        private ViewTransferSettings _viewTransSet;

        public ViewPasswordInput()
        {
            InitializeComponent();

            // These two checkboxes bind to the user-settings singleton directly instead of
            // inheriting the control's DataContext.
            this.cbUseSmsGatewayGeneratedPassword.DataContext = PersistentDataModelUserSettings.Instance;
            this.cbUseSmsGatewayManualPassword.DataContext = PersistentDataModelUserSettings.Instance;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this != null)
                BindCommands(this);

            // Window.GetWindow needs the control to be attached to a window, which is why this
            // setup runs on Loaded rather than in the constructor.
            _winTransDia = (WindowTransferDialog)Window.GetWindow(this);
            // The timer calls SetPasswordSecurityIndicator back; PasswordBox_PasswordChanged
            // restarts it for every edit of the first box.
            _inputEventDelayTimer = new InputEventDelayTimer(SetPasswordSecurityIndicator, 250);

            _dynModPassInput = _winTransDia.ControllerNavigationTransferDialog.ViewTransferSettings.DynamicDataModelPasswortInput;
            _dynModPassInput.PasswordIndicatorVeryWeak = true;   // Default to very weak, rises over the time while user is typing

            _viewTransSet = UIHelper.FindVisualParent<ViewTransferSettings>(this); // Get the parent view

            // Generate and insert 'new' password
            CustomCommands.ExecuteGenerateNewPasswordCommand(this, null);
            // Order matters: the generated password must be in the box before the policy-based row
            // setup and the first real check run against it.
            SetPasswordSecurityIndicatorInit();
            SetPasswordSecurityIndicator();

            // The green "password will be stored" hints follow the per-account setting keyed by
            // the active account's e-mail address.
            if (DynamicDataModelSettings.Instance.GetDictValue<bool>(PersistentDataModelUserSettings.Instance.ActiveUserAccount.EMailAddress, "storePasswords"))
            {
                this.gridPwHintGreenPwGenerator.Visibility = Visibility.Visible;
                this.gridPwHintGreenPwOwn.Visibility = Visibility.Visible;
            }
            else
            {
                this.gridPwHintGreenPwGenerator.Visibility = Visibility.Collapsed;
                this.gridPwHintGreenPwOwn.Visibility = Visibility.Collapsed;
            }

            // The no-password hint and the settings view's security header are both derived from
            // which of the three password-mode radio buttons is chosen.
            this.gridNoPassword.Visibility = ControllerPasswordInputStatic.VisibilityNoPasswordHint(_viewTransSet.rbNoPw, _viewTransSet.rbOwnPw, _viewTransSet.rbGenPw);
            _viewTransSet.lbSecurityHeader.Visibility = ControllerPasswordInputStatic.VisibilitySecurityHeader(_viewTransSet.rbNoPw, _viewTransSet.rbOwnPw, _viewTransSet.rbGenPw, _viewTransSet.spQuickTbRow);
        }
        /// <summary>
        /// Without these bindings, the two routed commands find no handler inside this control, so
        /// WPF reports them as not executable and their buttons stay disabled; the method is static
        /// so other controls can register the same handlers.
        /// </summary>
        public static void BindCommands(UserControl userControl)
        {
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.GenerateNewPasswordCommand, CustomCommands.ExecuteGenerateNewPasswordCommand, CustomCommands.CanExecuteGenerateNewPasswordCommand));
            userControl.CommandBindings.Add(new CommandBinding(CustomCommands.CopyPasswordToClipboardCommand, CustomCommands.ExecuteCopyPasswordToClipboardCommand, CustomCommands.CanExecuteCopyPasswordToClipboardCommand));
        }
        /// <summary>
        /// One handler serves both password boxes, so the sender decides which check runs; the
        /// strength check is deferred through the timer, while equality is cheap and runs
        /// immediately.
        /// </summary>
        public void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender == this.pbFirstPassword)
            {
                _inputEventDelayTimer.RestartInputEventDelayTimer();
            }
            else if (sender == this.pbSecondPassword)
            {
                CheckPasswordEquality();
            }
        }
        /// <summary>
        /// Resets all strength flags, then lays out the requirement rows from the server policy.
        /// With a policy, sending stays blocked until a real check passes, and each row is shown
        /// only if the policy demands it. Without a policy, requirements count as met and the
        /// requirements panel is collapsed.
        /// </summary>
        private void SetPasswordSecurityIndicatorInit()
        {
            try
            {
                _dynModPassInput.PasswordIndicatorVeryWeak = false;
                _dynModPassInput.PasswordIndicatorWeak = false;
                _dynModPassInput.PasswordIndicatorSufficient = false;
                _dynModPassInput.PasswordIndicatorGood = false;
                _dynModPassInput.PasswordIndicatorVeryGood = false;

                PasswordPolicy passwordPolicy = _winTransDia.CryptTransSeqObj.GetPasswordPolicy();

                if (passwordPolicy != null)
                {
                    // disable send button (first every element has to be checked)
                    _dynModPassInput.PasswordFulfillRequirements = false;
                    // Forces WPF to re-query CanExecute so the send button picks up the cleared
                    // PasswordFulfillRequirements at once.
                    CommandManager.InvalidateRequerySuggested();

                    // Set visibility of password requirements
                    this.prIllegalRepetitions.Visibility = passwordPolicy.CharRepetitionsDeclined == true ? Visibility.Visible : Visibility.Collapsed;
                    // Sequence and whitespace rows are inverted: they appear when the policy does
                    // not allow the feature. Upper- and lower-case rows both follow
                    // MustBeUpperLowerCase.
                    this.prIllegalSequence.Visibility = passwordPolicy.AllowAlphabeticalSequence == true ? Visibility.Collapsed : Visibility.Visible;
                    this.prIllegalWord.Visibility = passwordPolicy.DictionaryDeclined == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prInsufficientAlphabetical.Visibility = passwordPolicy.MustContainChars == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prInsufficientDigits.Visibility = passwordPolicy.MustContainDigits == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prInsufficientLower.Visibility = passwordPolicy.MustBeUpperLowerCase == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prInsufficientSpecial.Visibility = passwordPolicy.MustContainSpecialChars == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prInsufficientUpper.Visibility = passwordPolicy.MustBeUpperLowerCase == true ? Visibility.Visible : Visibility.Collapsed;
                    this.prIllegalWhitespace.Visibility = passwordPolicy.AllowWhitespaces == true ? Visibility.Collapsed : Visibility.Visible;
                    this.prIllegalCharacter.Visibility = passwordPolicy.Blacklist.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

                    this.prIllegalCharacter.ContentLabel = passwordPolicy.Blacklist;
                    this.prIllegalCharacter.ToolTip = string.Format(LanguageDictionary.Current.Translate<string>("passwordToolTipprIllegalCharacter", "ToolTip"), passwordPolicy.Blacklist);
                    this.prIllegalCharacter.tbLabel.MaxWidth = 45;
                    // Length rows show the bounds as text, e.g. MinimumLength 8 gives "min.8".
                    this.prTooLong.ContentLabel = "max." + passwordPolicy.MaximumLength.ToString();
                    this.prTooShort.ContentLabel = "min." + passwordPolicy.MinimumLength.ToString();

                    this.wpMissingParam.Visibility = Visibility.Visible;
                    // With an empty box only the very-weak flag is set, and the equality check is
                    // skipped.
                    if (!(this.pbFirstPassword.Password.Length > 0))
                    {
                        _dynModPassInput.PasswordIndicatorVeryWeak = true;
                        return;
                    }
                    CheckPasswordEquality();
                    // A score of 0 always maps to the very-weak flag.
                    SetVisiblePasswordIndicator(0);
                }
                else
                {
                    // Reset indicator if there are no passwordPolicy settings for different functionality
                    SetVisiblePasswordIndicator(0);
                    _dynModPassInput.PasswordFulfillRequirements = true;
                    this.wpMissingParam.Visibility = Visibility.Collapsed;

                    CheckPasswordEquality();
                }
            }
            catch (Exception e)
            {
                // Exceptions are passed to the central handler and not rethrown, so Loaded
                // continues with the remaining setup.
                ControllerExceptionsStatic.ProcessException(e, null);
            }
        }
        /// <summary>
        /// Re-evaluates the first password through CheckPasswordSecurity. It sets exactly one
        /// strength flag from the returned score, ticks each requirement row that passed, and
        /// enables sending only when no check fails. It runs once from UserControl_Loaded and
        /// afterwards from the delay timer.
        /// </summary>
        private void SetPasswordSecurityIndicator()
        {
            try
            {
                _dynModPassInput.PasswordIndicatorVeryWeak = false;
                _dynModPassInput.PasswordIndicatorWeak = false;
                _dynModPassInput.PasswordIndicatorSufficient = false;
                _dynModPassInput.PasswordIndicatorGood = false;
                _dynModPassInput.PasswordIndicatorVeryGood = false;

                PasswordCheckResult passwordCheckResult = _winTransDia.CryptTransSeqObj.CheckPasswordSecurity(this.pbFirstPassword.Password);
                if (CheckForInsufficientPasswordRequirements(passwordCheckResult))
                {
                    // disable send button
                    _dynModPassInput.PasswordFulfillRequirements = false;
                    CommandManager.InvalidateRequerySuggested();

                    // A row's green tick means its check passed; a row hidden by the policy keeps
                    // its tick hidden with it.
                    prIllegalRepetitions.gridGreen.Visibility = passwordCheckResult.IllegalRepetition == false ? Visibility.Visible : Visibility.Collapsed;
                    prIllegalSequence.gridGreen.Visibility = passwordCheckResult.IllegalSequence == false ? Visibility.Visible : Visibility.Collapsed;
                    prIllegalWord.gridGreen.Visibility = passwordCheckResult.IllegalWord == false ? Visibility.Visible : Visibility.Collapsed;
                    prInsufficientAlphabetical.gridGreen.Visibility = passwordCheckResult.InsufficientAlphabetical == false ? Visibility.Visible : Visibility.Collapsed;
                    prInsufficientDigits.gridGreen.Visibility = passwordCheckResult.InsufficientDigits == false ? Visibility.Visible : Visibility.Collapsed;
                    prInsufficientLower.gridGreen.Visibility = passwordCheckResult.InsufficientLower == false ? Visibility.Visible : Visibility.Collapsed;
                    prInsufficientSpecial.gridGreen.Visibility = passwordCheckResult.InsufficientSpecial == false ? Visibility.Visible : Visibility.Collapsed;
                    prInsufficientUpper.gridGreen.Visibility = passwordCheckResult.InsufficientUpper == false ? Visibility.Visible : Visibility.Collapsed;
                    prIllegalWhitespace.gridGreen.Visibility = passwordCheckResult.IllegalWhitespace == false ? Visibility.Visible : Visibility.Collapsed;
                    prTooLong.gridGreen.Visibility = passwordCheckResult.TooLong == false ? Visibility.Visible : Visibility.Collapsed;
                    prTooShort.gridGreen.Visibility = passwordCheckResult.TooShort == false ? Visibility.Visible : Visibility.Collapsed;
                    // The illegal-character tick also needs a non-empty password, since an empty
                    // one trivially contains no illegal character.
                    prIllegalCharacter.gridGreen.Visibility = passwordCheckResult.IllegalCharacter == false && this.pbFirstPassword.Password.Length > 0 ? Visibility.Visible : Visibility.Collapsed;

                    // If no password-input
                    if (!(this.pbFirstPassword.Password.Length > 0))
                    {
                        _dynModPassInput.PasswordIndicatorVeryWeak = true;
                        // An empty password overrides the per-row results above and clears every
                        // tick.
                        MarkAllGreen(false);
                        return;
                    }

                    CheckPasswordEquality();
                    SetVisiblePasswordIndicator(passwordCheckResult.Security);
                }
                else
                {
                    // The passing branch marks every row green rather than reading the individual
                    // results, because every failure flag was false.
                    SetVisiblePasswordIndicator(passwordCheckResult.Security);
                    _dynModPassInput.PasswordFulfillRequirements = true;
                    MarkAllGreen(true);
                    CheckPasswordEquality();
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            catch (Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e, null);
            }
        }
        /// <summary>
        /// Returns true at the first failing check. InsufficientCharacteristics has no requirement
        /// row of its own, so it can block sending while every shown row is green.
        /// </summary>
        private bool CheckForInsufficientPasswordRequirements(PasswordCheckResult passwordCheckResult)
        {
            if (passwordCheckResult.IllegalRepetition == true)
                return true;
            else if (passwordCheckResult.IllegalSequence == true)
                return true;
            else if (passwordCheckResult.IllegalWhitespace == true)
                return true;
            else if (passwordCheckResult.IllegalWord == true)
                return true;
            else if (passwordCheckResult.InsufficientAlphabetical == true)
                return true;
            else if (passwordCheckResult.InsufficientCharacteristics == true)
                return true;
            else if (passwordCheckResult.InsufficientDigits == true)
                return true;
            else if (passwordCheckResult.InsufficientLower == true)
                return true;
            else if (passwordCheckResult.InsufficientSpecial == true)
                return true;
            else if (passwordCheckResult.InsufficientUpper == true)
                return true;
            else if (passwordCheckResult.TooLong == true)
                return true;
            else if (passwordCheckResult.TooShort == true)
                return true;
            else if (passwordCheckResult.IllegalCharacter == true)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Sets the green tick on all twelve requirement rows at once; the not-equal row is left to
        /// CheckPasswordEquality.
        /// </summary>
        private void MarkAllGreen(bool value)
        {
            Visibility visibility = value == true ? Visibility.Visible : Visibility.Collapsed;

            prIllegalRepetitions.gridGreen.Visibility = visibility;
            prIllegalSequence.gridGreen.Visibility = visibility;
            prIllegalWord.gridGreen.Visibility = visibility;
            prInsufficientAlphabetical.gridGreen.Visibility = visibility;
            prInsufficientDigits.gridGreen.Visibility = visibility;
            prInsufficientLower.gridGreen.Visibility = visibility;
            prInsufficientSpecial.gridGreen.Visibility = visibility;
            prInsufficientUpper.gridGreen.Visibility = visibility;
            prIllegalWhitespace.gridGreen.Visibility = visibility;
            prTooLong.gridGreen.Visibility = visibility;
            prTooShort.gridGreen.Visibility = visibility;
            prIllegalCharacter.gridGreen.Visibility = visibility;
        }
        /// <summary>
        /// Two empty boxes count as equal. Only the equal case re-queries commands; the tick uses
        /// Hidden rather than Collapsed, so the row keeps its layout space.
        /// </summary>
        private void CheckPasswordEquality()
        {
            if (this.pbFirstPassword.Password == this.pbSecondPassword.Password)
            {
                _dynModPassInput.PasswordsEqual = true;
                this.prNotEqual.gridGreen.Visibility = Visibility.Visible;
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            else
            {
                _dynModPassInput.PasswordsEqual = false;
                this.prNotEqual.gridGreen.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Scales the score to tenths and rounds with Math.Round's default to-even rule. For
        /// example, 0.72 gives 7 (good), and 0.25 gives 2.5, which rounds to 2 (very weak). A
        /// result outside 0–10 matches no case and sets no flag; the callers have cleared all flags
        /// beforehand.
        /// </summary>
        private void SetVisiblePasswordIndicator(double value)
        {
            switch ((int)Math.Round(value * 10d, 0))
            {
                case 9:
                case 10:
                    _dynModPassInput.PasswordIndicatorVeryGood = true;
                    break;
                case 7:
                case 8:
                    _dynModPassInput.PasswordIndicatorGood = true;
                    break;
                case 5:
                case 6:
                    _dynModPassInput.PasswordIndicatorSufficient = true;
                    break;
                case 3:
                case 4:
                    _dynModPassInput.PasswordIndicatorWeak = true;
                    break;
                case 0:
                case 1:
                case 2:
                    _dynModPassInput.PasswordIndicatorVeryWeak = true;
                    break;
            }
        }
    }
}
