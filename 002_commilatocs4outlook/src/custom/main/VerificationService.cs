/*
 * Counts down one-second timer ticks, then searches the sender's inbox for a verification mail. It
 * reports the code found, an empty result or an error through VerificationSearchFinished. Mail
 * lookup, header reading and inbox access are injected as delegates, and this class only combines
 * them. While it runs, the instance sits in the add-in's verification-service list, and
 * SearchVerificationCodeByEntryId can end it early when one mail already carries a code. Every
 * finishing path disposes the service first, which stops the timer, leaves that list and releases
 * any held mail item, and only then raises the event.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using Redemption;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace com.milato.cs4outlook.custom.main
{
    public class VerificationService : IDisposable
    {
        #region Variables
        private readonly DelegateGetOutlookMailItemById _getOutlookMailItemById;
        private readonly DelegateSearchForHeaderTag _searchForHeaderTag;
        private readonly DelegateGetDefaultFolderFromSmtpAddress _getFolderFromSmtpAddress;
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private readonly Timer _countDownTimer;
        private int _time;
        /// <summary>
        /// This is the scan cutoff, already one hour earlier than the start time passed in.
        /// </summary>
        private readonly DateTime _startTime;
        private readonly string _smtpAddress;
        /// <summary>
        /// Holds the mail fetched by entry id so that Dispose can release its COM object.
        /// </summary>
        private MailItem _olMailItem;

        private bool _disposed;

        private readonly UIElement _uiElement;
        #endregion

        #region Events
        public delegate RDOFolder DelegateGetDefaultFolderFromSmtpAddress(string smtpAddress, rdoDefaultFolders folderType);

        public delegate MailItem DelegateGetOutlookMailItemById(string entryId);

        /// <summary>
        /// Reads one header from whichever of the Redemption mail or the Outlook mail is passed;
        /// the code treats a null or empty result as no code.
        /// </summary>
        public delegate string DelegateSearchForHeaderTag(string headerName, RDOMail rdoMail = null, MailItem olMailItem = null);

        public delegate void VerificationServiceEventHandler(object source, VerificationEventArgs args);

        public event VerificationServiceEventHandler VerificationSearchFinished;
        public event VerificationServiceEventHandler VerificationCountDown;
        #endregion

        #region Constructor
        /// <summary>
        /// Throws at once for an empty address, a minimum start time, or any missing delegate or UI
        /// element. The timer is created here but not started until StartVerificationProcess.
        /// </summary>
        public VerificationService(string smtpAddress, UIElement uiElement, int time, DateTime startTime, DelegateGetOutlookMailItemById getOutlookMailItemById, DelegateSearchForHeaderTag searchForHeaderTag,
            DelegateGetDefaultFolderFromSmtpAddress getFolderFromSmtpAddress, models.main.dataobjects.AccountSettingsObj accountSettingsObj = null)
        {

            log.Trace("Start/Initiate verification service...");
            if (string.IsNullOrEmpty(smtpAddress)) throw new ArgumentNullException(nameof(smtpAddress));
            if (startTime == DateTime.MinValue) throw new ArgumentException("startTimehas the minimum value.");
            _smtpAddress = smtpAddress;
            _getOutlookMailItemById = getOutlookMailItemById ?? throw new ArgumentNullException(nameof(getOutlookMailItemById));
            _searchForHeaderTag = searchForHeaderTag ?? throw new ArgumentNullException(nameof(searchForHeaderTag));
            _getFolderFromSmtpAddress = getFolderFromSmtpAddress ?? throw new ArgumentNullException(nameof(getFolderFromSmtpAddress));
            _uiElement = uiElement ?? throw new ArgumentNullException(nameof(uiElement));

            _startTime = startTime - new TimeSpan(0, 1, 0, 0); // the Microsoft Exchange Server has a deviation of up to one hour

            //Emailtab has a automatic verification timespan >0 get the timespan from the server
            _time = accountSettingsObj == null ? time : GetAutomaticVerificationTimespan(controllers.main.ControllerServerIOStatic.GenerateClient(accountSettingsObj));

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the countdown
            // handlers run off the UI thread. With a one-second interval, _time counts seconds.
            _countDownTimer = new Timer
            {
                Interval = 1000
            };
            _countDownTimer.Elapsed += _countDownTimer_Tick;

            log.Trace("Try to verify smtp address: " + smtpAddress);
            log.Trace($"Verification wait timer: {time}");
            log.Trace($"Verification start time: {startTime}");
            log.Trace("Finished to start/initiate verification Service.");
        }

        /// <summary>
        /// Returns the server's timespan, or the default of 25 if the call throws; the error is
        /// logged, not rethrown.
        /// </summary>
        private int GetAutomaticVerificationTimespan(Cryptshare.API.Client client)
        {
            int timespan = 25; //set default timespan
            try
            {
                timespan = controllers.main.ControllerServerIOStatic.GetVerificationTimeSpan(client);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to get automatic verification timespan!");
            }
            return timespan;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds this instance to the add-in's verification-service list, from which Dispose removes
        /// it again, then starts the countdown. Registration is skipped when that list is null.
        /// </summary>
        public void StartVerificationProcess()
        {
            log.Trace("Start verification process...");
            AddinModule.CurrentInstance.MailIncomingEventRegistratorListVerificationService?.Add(this);
            _countDownTimer.Enabled = true;
            _countDownTimer.Start();
        }

        /// <summary>
        /// Trace with a start of 3: ticks leave 2, 1, then 0, which stops the timer and queues the
        /// scan. A start of 0 or less makes the first tick negative, which stops the timer and
        /// finishes with an empty code without scanning. The countdown event is raised on every
        /// tick, including the one that reaches 0 or below.
        /// </summary>
        private void _countDownTimer_Tick(object sender, EventArgs e)
        {
            _time--;
            try
            {
                if (_time == 0)
                {
                    _countDownTimer.Stop();
                    // The scan runs through the UI element's dispatcher. BeginInvoke returns at
                    // once, so exceptions inside the lambda do not reach the catch below; the
                    // lambda reports them itself.
                    _uiElement.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            string vericode = SearchVerificationCodeManual();
                            OnVerificationSearchFinished(this, new VerificationEventArgs(vericode));
                        }
                        catch (Exception ex)
                        {
                            OnVerificationSearchFinished(this, new VerificationEventArgs(ex));
                        }
                    }));

                }
                else if (_time < 0)
                {
                    _countDownTimer.Stop();
                    OnVerificationSearchFinished(this, new VerificationEventArgs(""));
                }

                OnVerificationCountDownTick(this, new VerificationEventArgs(_time));
            }
            catch (Exception ex)
            {
                OnVerificationSearchFinished(this, new VerificationEventArgs(ex));
            }
        }

        /// <summary>
        /// Checks the one mail with this entry id. Only a mail that carries a code is deleted and
        /// ends the service with that code; a mail without a code leaves the countdown running. A
        /// lookup or header error ends the service with that error.
        /// </summary>
        internal void SearchVerificationCodeByEntryId(string entryId)
        {
            try
            {
                log.Trace("Started to search verification code by entry id " + entryId + "...");
                _olMailItem = GetMailItem(entryId);
                string vericode = ExtractVerificationCodeFromEmailHeader(_olMailItem);

                if (!string.IsNullOrEmpty(vericode))
                {
                    try
                    {
                        // A failed delete is only logged, so the found code is still reported.
                        _olMailItem.Delete();
                    }
                    catch (Exception err)
                    {
                        log.Warn(err, "Failed to delete the verification mail!");
                    }

                    // Dispose runs before the event. The second Dispose inside
                    // OnVerificationSearchFinished does nothing more, because _disposed is already
                    // set.
                    Dispose();
                    OnVerificationSearchFinished(this, new VerificationEventArgs(vericode));
                }
            }
            catch (Exception err)
            {
                OnVerificationSearchFinished(this, new VerificationEventArgs(err));
            }
        }

        private MailItem GetMailItem(string entryId)
        {
            MailItem tmpMailItem = null;

            try
            {
                tmpMailItem = _getOutlookMailItemById(entryId);
            }
            catch (Exception)
            {
                throw;
            }

            return tmpMailItem;
        }

        /// <summary>
        /// Returns the first code found in a mail received after the cutoff and deletes that mail.
        /// It returns an empty string when the folder is missing, the inbox is empty, or no recent
        /// mail has a code. Errors are logged and rethrown.
        /// </summary>
        private string SearchVerificationCodeManual()
        {
            string vericode = "";
            RDOFolder rdoFolder = null;
            RDOItems rdoItems = null;
            try
            {
                log.Trace("Started to search verification code manual...");
                rdoFolder = _getFolderFromSmtpAddress(_smtpAddress, rdoDefaultFolders.olFolderInbox);
                if (rdoFolder == null) return "";
                rdoItems = rdoFolder.Items;
                if (rdoItems == null || rdoItems.Count <= 0) return "";
                // Newest first lets the loop stop at the first mail received at or before the
                // cutoff. For example, with a start of 10:00 the cutoff is 09:00, so a mail at
                // 09:30 is checked and one at 08:59 ends the loop.
                rdoItems.Sort("ReceivedTime", true); //sort items, to get the newst verification code

                for (var i = 1; i <= rdoItems.Count; i++)
                {
                    if (!(rdoItems[i] is RDOMail rdoMail)) continue;
                    if (rdoMail.ReceivedTime <= _startTime) break;
                    if (_searchForHeaderTag == null) return "";
                    // X-Vericode is tried first; cs-vericode is read only when the first header
                    // yields nothing.
                    vericode = _searchForHeaderTag("X-Vericode", rdoMail);
                    if (string.IsNullOrEmpty(vericode)) vericode = _searchForHeaderTag("cs-vericode", rdoMail);

                    if (string.IsNullOrEmpty(vericode)) continue;
                    rdoMail.Delete(); //delete the mail after successful extraction
                    return vericode;

                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to search verification code manual!");
                throw;
            }

            return vericode;
        }

        /// <summary>
        /// Uses the same two-header lookup as the manual scan, on an Outlook mail item; errors are
        /// logged and rethrown to the caller's catch.
        /// </summary>
        private string ExtractVerificationCodeFromEmailHeader(MailItem olMailItem)
        {
            string vericode = "";
            try
            {
                log.Debug("Start to extreact verification code from email header...!");
                vericode = _searchForHeaderTag("X-Vericode", null, olMailItem);
                if (string.IsNullOrEmpty(vericode)) vericode = _searchForHeaderTag("cs-vericode", null, olMailItem);
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to extract verification code from email header!");
                throw;
            }

            return vericode;
        }

        /// <summary>
        /// Disposes before raising the event, so the timer is stopped and the instance is out of
        /// the add-in's list before any handler runs.
        /// </summary>
        protected virtual void OnVerificationSearchFinished(object source, VerificationEventArgs args)
        {
            Dispose();
            VerificationSearchFinished?.Invoke(source, args);
        }
        protected virtual void OnVerificationCountDownTick(object source, VerificationEventArgs args)
        {
            VerificationCountDown?.Invoke(source, args);
        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {			
			Dispose(true);			            
			GC.SuppressFinalize(this);			                
        }

        /// <summary>
        /// Only the first call releases the held mail's COM object, leaves the add-in's list and
        /// stops the timer; once _disposed is set, later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_olMailItem != null) Marshal.ReleaseComObject(_olMailItem);
                    AddinModule.CurrentInstance.MailIncomingEventRegistratorListVerificationService?.Remove(this);
                    _countDownTimer.Stop();

                }

            }
            _disposed = true;
        }
        #endregion
    }
}
