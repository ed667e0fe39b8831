/*
 * Manages the recipients page of the transfer dialog. Removing recipients marks them for deletion
 * and sweeps the accepted and declined lists, also dropping each removed address from the window's
 * TO, CC and BCC lists. Once no declined recipient is left, the accepted list spans both grid rows
 * and the declined list is hidden. RemoveDeclinedRecipients instead starts a timer that empties
 * the declined list one entry at a time and moves to the next page when it is empty.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.windows;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    public class ControllerViewRecipients
    {
        #region Attributes
        /// <summary>
        /// Fires on the dispatcher every 50 ms while started; only RemoveDeclinedRecipients starts
        /// it and only timer_Tick stops it.
        /// </summary>
        DispatcherTimer _timer;
        ObservableCollection<RecipientObj> _declinedRecipients;
        WindowTransferDialog _winTransDia;
       

        #endregion

        #region Construction

        public ControllerViewRecipients(WindowTransferDialog winTransDia)
        {
            _winTransDia = winTransDia;
            _timer = new DispatcherTimer();
            _timer.Interval = new System.TimeSpan(0, 0, 0, 0, 50); //Initiate timer
            _timer.Tick += timer_Tick; //Subscribe Timer to event tick
            // Holds the declined list reference read at construction; the tick handler removes
            // entries through it.
            _declinedRecipients = _winTransDia.DynamicDataModelTransferDialog.DeclinedRecipientList;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Despite the parameter name, this toggles a recipient's deletion mark.
        /// </summary>
        public void ChangeItemSelectedStatus(RecipientObj attachment)
        {
            if (attachment != null) attachment.IsMarkedForDeletion = !attachment.IsMarkedForDeletion;
        }

        public void AcceptRecipients()
        {
            _winTransDia.ControllerNavigationTransferDialog.NextPage();
        }

        /// <summary>
        /// Both lists are swept after marking, so recipients marked earlier through
        /// ChangeItemSelectedStatus are removed as well.
        /// </summary>
        public void RemoveRecipient(RecipientObj recipient)
        {
            recipient.IsMarkedForDeletion = true;
            RemoveRecipient(_winTransDia.DynamicDataModelTransferDialog.AcceptedRecipientList);
            RemoveRecipient(_winTransDia.DynamicDataModelTransferDialog.DeclinedRecipientList);
        }

        public void RemoveRecipient(ObservableCollection<RecipientObj> recipients)
        {
            for (int i = 0; i < recipients.Count; i++) //foreach aka. recipients.ForEach(r => { ); does not work when editing the observable collection
            {
                if (recipients[i].IsMarkedForDeletion == true)
                {
                    RecipientObj thiz = recipients[i];

                    // The address is read before the removal and used below to drop it from the
                    // TO, CC and BCC lists.
                    var EmailAddress = thiz.EmailAddress; //store in temp, because delete will clean this.

                    recipients.Remove(thiz);
                    // Stepping back keeps the item that moved into index i from being skipped; a
                    // foreach loop cannot be used because the collection changes.
                    i--;

                    //this is not the most robust of ways to remove the value but sufficient for the point at which the function is invoked nowadays.
                    //session reworked to contain all data about one recipient.

                    if (_winTransDia.RecipientsType.RecipientsTO.Contains(EmailAddress))
                        _winTransDia.RecipientsType.RecipientsTO.Remove(EmailAddress);

                    if (_winTransDia.RecipientsType.RecipientsCC.Contains(EmailAddress))
                        _winTransDia.RecipientsType.RecipientsCC.Remove(EmailAddress);

                    if (_winTransDia.RecipientsType.RecipientsBCC.Contains(EmailAddress))
                        _winTransDia.RecipientsType.RecipientsBCC.Remove(EmailAddress);
                }
            }

            if (!(_winTransDia.DynamicDataModelTransferDialog.DeclinedRecipientList.Count > 0))
            {
                // With no declined recipients left, the accepted list spans both rows and the
                // declined list is hidden; this check runs after every sweep, even when nothing
                // was removed.
                _winTransDia.DynamicDataModelTransferDialog.RecipientsDialogAcceptedRecipientsRowSpan = 2;
                _winTransDia.DynamicDataModelTransferDialog.RecipientsDialogVisiDeclinedRecipients = false;
            }
        }

        public void RemoveDeclinedRecipients()
        {
            _timer.Start();
        }

        #endregion

        #region Private methods

        private void timer_Tick(object sender, System.EventArgs e) //Occurs on tick from timer
        {
            if (_declinedRecipients.Count > 0)
            {
                // Each tick removes the last entry, so with 4 declined recipients the list is
                // empty after 4 ticks, about 200 ms, and the fifth tick navigates.
                _declinedRecipients.RemoveAt(_declinedRecipients.Count - 1);
                if (!(_winTransDia.DynamicDataModelTransferDialog.DeclinedRecipientList.Count > 0))
                {
                    _winTransDia.DynamicDataModelTransferDialog.RecipientsDialogAcceptedRecipientsRowSpan = 2;
                    _winTransDia.DynamicDataModelTransferDialog.RecipientsDialogVisiDeclinedRecipients = false;
                }
            }
            else //timer stop all remaining declined recipients are removed
            {
                // If the list is already empty when the timer starts, the first tick navigates at
                // once; stopping the timer in the same tick keeps it from firing again.
                _winTransDia.ControllerNavigationTransferDialog.NextPage();
                _timer.Stop();
            }
        }

        #endregion

    }
}
