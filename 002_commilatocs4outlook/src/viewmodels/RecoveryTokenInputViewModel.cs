/*
 * CheckCodeInput is meant to run on each change of the typed text. It ignores input until the
 * trimmed text has exactly RecoveryCodeLength characters. It then sets State to Checking, sends
 * the code to the server through a client built from the account settings, and ends in Success or
 * Failed. A thrown exception counts as a failed attempt.
 */
using System;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.views.quickrecovery;
using NLog;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Token page of the QUICK recovery dialog: once the typed code has the server's length it is
    /// applied to this client; RecoverWasSuccessful becomes the dialog result.
    /// </summary>
    internal class RecoveryTokenInputViewModel : ModelBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public enum States { Info, Checking, Success, Failed }

        private readonly AccountSettingsObj _accountSettings;
        private readonly ViewRecoveryTokenInput _view;
        private States _state;

        public RecoveryTokenInputViewModel(int recoveryCodeLength, AccountSettingsObj accountSettings, ViewRecoveryTokenInput view)
        {
            RecoveryCodeLength = recoveryCodeLength;
            _accountSettings = accountSettings;
            _view = view;
        }

        public int RecoveryCodeLength { get; }

        /// <summary>Null until a code of full length was tried.</summary>
        public bool? RecoverWasSuccessful { get; private set; }

        public States State => _state;

        public void SetState(States state)
        {
            _state = state;
            OnPropertyChanged(nameof(State));
        }

        public void CheckCodeInput(string code)
        {
            // Null input is treated as an empty string, and surrounding spaces do not count toward
            // the length.
            code = code?.Trim() ?? "";
            // With a length of 8, the input " ABCD1234 " trims to 8 characters and is checked.
            // With 7 characters the method returns and the state stays unchanged.
            if (code.Length != RecoveryCodeLength) return;
            SetState(States.Checking);
            try
            {
                // A new client is generated for each attempt; no client is kept between tries.
                RecoverWasSuccessful = ControllerServerIOStatic.ApplyQuickRecoveryCode(ControllerServerIOStatic.GenerateClient(_accountSettings), code);
            }
            catch (Exception ex)
            {
                log.Warn(ex, "The QUICK activation code was not accepted.");
                RecoverWasSuccessful = false;
            }
            // Both branches above set RecoverWasSuccessful, so it is never null here. The
            // comparison "== true" unwraps the nullable bool.
            SetState(RecoverWasSuccessful == true ? States.Success : States.Failed);
        }
    }
}
