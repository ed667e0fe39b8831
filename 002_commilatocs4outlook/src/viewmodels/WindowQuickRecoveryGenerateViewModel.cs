/*
 * The constructor preselects the first account and checks it at once. CheckIfClientIsRecoverable
 * asks the server for that account's verification state through a freshly generated client. It
 * allows creating a code only when QUICK is enabled and no activation is pending; any error counts
 * as not allowed. RequestAndShowRecoveryCode fetches a code for SelectedAccount, publishes it, and
 * shows it in a message box. Changing SelectedAccount does not re-run the check, so callers must
 * call CheckIfClientIsRecoverable themselves.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main.dataobjects;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.ViewModels
{
    /// <summary>
    /// The "create activation code" window: for the chosen account, a client with QUICK active
    /// asks the server for a code the user types into another client.
    /// </summary>
    internal class WindowQuickRecoveryGenerateViewModel : ModelBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private AccountSettingsObj _selectedAccount;

        public WindowQuickRecoveryGenerateViewModel(ObservableCollection<AccountSettingsObj> accounts)
        {
            Accounts = accounts;
            // A null or empty account list leaves no selection. The check below then reports false
            // without contacting the server.
            _selectedAccount = accounts?.FirstOrDefault();
            CheckIfClientIsRecoverable(null);
        }

        public ObservableCollection<AccountSettingsObj> Accounts { get; }

        public AccountSettingsObj SelectedAccount
        {
            get => _selectedAccount;
            // This only notifies; it does not re-check the new account.
            set { _selectedAccount = value; OnPropertyChanged(); }
        }

        /// <summary>True when QUICK is active on this client for the account.</summary>
        public bool UserIsAbleToCreateRecoveryCode { get; private set; }

        public string RecoveryCode { get; private set; }

        /// <summary>Checks the given account, or the selected one when null.</summary>
        public void CheckIfClientIsRecoverable(AccountSettingsObj account)
        {
            account = account ?? SelectedAccount;
            try
            {
                // A null account skips the server call, and the null state then yields false.
                var state = account == null ? null : ControllerServerIOStatic.GetVerificationState(ControllerServerIOStatic.GenerateClient(account));
                // The client must have QUICK enabled and must not need activation. For example,
                // QuickEnabled true with ActivationRequired true gives false.
                UserIsAbleToCreateRecoveryCode = state != null && state.QuickEnabled && !state.ActivationRequired;
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Could not check whether this client can create an activation code.");
                UserIsAbleToCreateRecoveryCode = false;
            }
            // The setter is private and raises nothing itself, so this single notification covers
            // both the success and the error path.
            OnPropertyChanged(nameof(UserIsAbleToCreateRecoveryCode));
        }

        public void RequestAndShowRecoveryCode()
        {
            try
            {
                // Uses SelectedAccount directly, without rechecking whether it may create a code.
                // Failures, including a null account, go to the exception handler below.
                RecoveryCode = ControllerServerIOStatic.GenerateQuickRecoveryCode(ControllerServerIOStatic.GenerateClient(SelectedAccount));
                // Notifies even when the code is empty, but the message box appears only for a
                // non-empty code.
                OnPropertyChanged(nameof(RecoveryCode));
                if (!string.IsNullOrEmpty(RecoveryCode))
                    MessageBox.Show(RecoveryCode, LanguageDictionary.Current.Translate<string>("QuickRecoveryGenerateWindowHeaderLabel", "Text"));
            }
            catch (Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e);
            }
        }
    }
}
