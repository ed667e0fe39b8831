/*
 * Drives sender verification for one account inside a WPF subpane. It builds a Cryptshare client
 * for the account's sender address, then, on the subpane's dispatcher, first makes sure server
 * settings are loaded and then asks whether this client is verified. An unverified client gets a
 * VerificationService, which counts down and scans the inbox for the verification mail while the
 * server is asked to send that mail. A code found that way is confirmed through
 * StoreCryptshareVerification. Each outcome is shown by toggling the subpane's progress indicator
 * and message text and switching the active pane: pane 1 for a verified client, pane 0 otherwise.
 */
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.views.main;
using Cryptshare.API;
using System;
using System.Windows;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.custom.main
{
    public class CryptshareInspectorSequenceObj : IDisposable
    {
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private CS4OutlookConnection _connection;
        private Cryptshare.API.Client _client;
        private WPFSubpaneHost _wpfSubpaneHost;
        private AccountSettingsObj _accSetObj;
        private DateTime _verificationRequestStarted;
        /// <summary>
        /// _senderEmail is both the identity the client verifies and the address whose inbox the
        /// verification service scans; it is fixed once in the constructor.
        /// </summary>
        private string _host, _senderEmail;
        private bool _validVeriFound;

        public CryptshareInspectorSequenceObj(AccountSettingsObj accSettingsObj, WPFSubpaneHost wpfSubpaneHost, int port = 80, int timeout = 15000)
        {            
            log.Trace("Stating/Inititiating of CryptshareInspectorSequenceObj ...");

            _wpfSubpaneHost = wpfSubpaneHost;
            _accSetObj = accSettingsObj;
            _host = _accSetObj.ServerUrl;
            // The responsible account's SMTP address is used when set; only a null or empty value
            // falls back to the account's own e-mail address.
            _senderEmail = string.IsNullOrEmpty(_accSetObj.ResponsibleOutlookAccountSMTP) ? _accSetObj.EMailAddress : _accSetObj.ResponsibleOutlookAccountSMTP;
            _connection = new CS4OutlookConnection(new WebServiceUri(_host));
            // The client is bound to the sender address and to the client store location from the
            // persisted user settings. Every CheckVerification and sender-verification call below
            // goes through this one instance.
            _client = new Client(_senderEmail, _connection, PersistentDataModelUserSettings.Instance.ClientStoreLocation);

            // BeginInvoke queues both checks to run later on the subpane's dispatcher, after the
            // constructor has returned, and keeps their order. Settings are requested before the
            // verification check, which reads the automaticVerificationTimespan setting.
            _wpfSubpaneHost.Dispatcher.BeginInvoke(new Action(() => {
                CheckServerSettings();
                CheckClientVerification();
            }));
        }

        /// <summary>
        /// Shows a progress message, then either runs the settings sync itself or, when a sync is
        /// already running, waits until DynamicDataModelSettings no longer reports it busy.
        /// </summary>
        private void CheckServerSettings()
        {
            try
            {
                _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = true;
                _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("ServerSettingsRequestMsg", "Text");
                log.Trace("Started to request server setting ...");
                if (!DynamicDataModelSettings.Instance.SettingsSyncIsBusy) ControllerSettingsStatic.ProcessSettings(_accSetObj);
                else
                {
                    log.Trace("Wait until server settings arent busy ...");
                    {
                        // The loop has no body and no pause, so it keeps the calling thread busy
                        // until the flag is cleared. When reached from the constructor, that
                        // thread is the dispatcher thread.
                        while (DynamicDataModelSettings.Instance.SettingsSyncIsBusy)
                        {
                            //wait until json fil has downloaded
                        };
                    }
                }

                log.Trace("Finished to request server settings.");
            }
            catch (Exception err)
            {
                log.Error(err, "Failed to request server settings!");
                // The failure is logged and passed to the shared exception handler with a
                // translated description instead of being rethrown, so the queued
                // CheckClientVerification still runs afterward.
                ControllerExceptionsStatic.ProcessException(err, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionCheckServerSettings", "Text"));
            }
        }

        /// <summary>
        /// Asks the server whether this client is verified. If not, it starts an automatic search
        /// for the verification mail and then requests that mail. If so, it shows pane 1 and copies
        /// the quick-verification and recovery state to the attachment manager.
        /// </summary>
        internal void CheckClientVerification()
        {
            try
            {
                // Hides an invalid-code label left over from an earlier failed attempt before the
                // new check starts.
                _wpfSubpaneHost.ViewVerification.labelInvalidVericode.Visibility = Visibility.Hidden;
                _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = true;
                _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("ServerCheckVerificationMsg", "Text");
                CheckVerificationResult veriResult = _client.CheckVerification();                
                log.Trace("Verification result: {0}", veriResult.Verified);
                log.Trace("Is type sender verification: {0}", veriResult.VerificationMode);

                if (!veriResult.Verified)
                {
                    // The countdown length comes from the sender's automaticVerificationTimespan
                    // setting. The start time is taken now, before the request below is sent, so
                    // the requested mail arrives after it; the service also moves its scan cutoff
                    // one hour earlier.
                    VerificationService verificationService = new VerificationService(_senderEmail, _wpfSubpaneHost,
                        DynamicDataModelSettings.Instance.GetDictValue<int>(_senderEmail, "automaticVerificationTimespan"),
                        DateTime.Now, EmailDataHelper.GetMailItemById, RedemptionHelper.SearchForHeaderTag, RedemptionHelper.GetDefaultFolderFromSmtpAddress);

                    // This handler is the only route by which an automatically found code reaches
                    // StoreCryptshareVerification. A null or empty code hides the progress
                    // indicator and returns to pane 0, with any error logged as a warning.
                    verificationService.VerificationSearchFinished += ((sender, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.VerificationCode))
                        {
                            StoreCryptshareVerification(e.VerificationCode);
                        }
                        else
                        {
                            _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("VeriCodeRequestedMsg", "Text");
                            _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = false;
                            _wpfSubpaneHost.ChangePane(0);
                            if (e.Error != null) log.Warn(e.Error, "Failed to process verification search finished!");
                        }
                    });
                    // Each timer tick shows the remaining count. For example, a timespan of 25
                    // shows 24, 23 and so on, down to 0.
                    verificationService.VerificationCountDown += ((sender, e) =>
                    {

                        _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("ScanForMailsMsg", "Text") + " " + e.Counter + "...";
                    });

                    // The service is started before RequestSenderVerification, so its timer runs
                    // and it is registered in the add-in's list by the time the server sends the
                    // mail.
                    verificationService.StartVerificationProcess();

                    //1.request verification
                    _client.RequestSenderVerification();

                }
                else //verification is ok contiinue normal process
                {
                    _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = false;
                    // The pane is switched only when pane 1 is not already active. The same steps
                    // follow a successful confirmation in StoreCryptshareVerification.
                    if (_wpfSubpaneHost.ActivePane != 1) _wpfSubpaneHost.ChangePane(1);
                    _wpfSubpaneHost.IsClientVerified = true;
                    _wpfSubpaneHost.DynamicModelAttachmentManager.IsVerificationQuickEnabled = veriResult.QuickEnabled;
                    //QuickRecovery
                    _wpfSubpaneHost.DynamicModelAttachmentManager.RecoveryRequired = veriResult.ActivationRequired;
                    // Recovery information is built only when the server reports that activation
                    // is required; otherwise RecoveryInformation keeps its earlier value.
                    if (veriResult.ActivationRequired)
                        _wpfSubpaneHost.DynamicModelAttachmentManager.RecoveryInformation = new QuickRecoveryInformation(veriResult.QuickEnabledClients,
                            veriResult.AdministratorActivationContactDetails, veriResult.ActivationCodeLength);

                }
            }
            catch (Exception err)
            {
                log.Error(err, "Failed to check client verification!");
                ControllerExceptionsStatic.ProcessException(err, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionCheckClientVerification", "Text"));
            }
        }

        /// <summary>
        /// Confirms a code with the server, then checks again. Success depends only on UserVerified
        /// from that second check, not on whether the confirmation threw. A rejected code and a
        /// code the server has not yet recorded therefore both end on pane 0, with the invalid-code
        /// hints visible.
        /// </summary>
        public void StoreCryptshareVerification(string vericode)
        {
            try
            {                
                log.Trace("Start store verification...");

                try
                {
                    _client.ConfirmSenderVerification(vericode);
                }
                catch (CryptshareServerException ex)
                {
                    log.Warn(ex, "The verfication code seems not be correct.");
                }

                log.Trace("Finished store verification.");

                var veriResult = _client.CheckVerification();
                log.Trace("Verification result: {0}", veriResult.UserVerified);

                if (veriResult.UserVerified) //verification ist angekommen >> machmal dauert das bissl
                {
                    _validVeriFound = true;
                    _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = false;
                    if (_wpfSubpaneHost.ActivePane != 1) _wpfSubpaneHost.ChangePane(1);
                    _wpfSubpaneHost.IsClientVerified = true;
                    //QuickRecovery
                    _wpfSubpaneHost.DynamicModelAttachmentManager.RecoveryRequired = veriResult.ActivationRequired;
                    if (veriResult.ActivationRequired)
                        _wpfSubpaneHost.DynamicModelAttachmentManager.RecoveryInformation = new QuickRecoveryInformation(veriResult.QuickEnabledClients,
                       veriResult.AdministratorActivationContactDetails, veriResult.ActivationCodeLength);
                }
                else //wenn verification noch nicht angekommen ist dann warten
                {

                    _wpfSubpaneHost.ViewVerification.tbInfoVeriFaild.Visibility = Visibility.Visible;
                    _wpfSubpaneHost.ViewVerification.labelInvalidVericode.Visibility = Visibility.Visible;
                    _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarContent = LanguageDictionary.Current.Translate<string>("VeriCodeRequestedMsg", "Text");
                    _wpfSubpaneHost.DynamicModelAttachmentManager.CircularProgressBarIsVisible = false;
                    _wpfSubpaneHost.ChangePane(0);
                }

            }
            catch (Exception err)
            {
                log.Error(err, "Failed to store cryptshare verification!");
                ControllerExceptionsStatic.ProcessException(err, LanguageDictionary.Current.Translate<string>("ExceptionDescriptionStoreCryptshareVerification", "Text"));
            }
        }

        #region IDisposable Support
        private bool _disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {                    
                }
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
