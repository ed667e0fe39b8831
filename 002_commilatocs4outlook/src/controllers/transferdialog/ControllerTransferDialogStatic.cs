/*
 * Opens the transfer dialog for the mail item in an Outlook inspector. It saves the draft, reads
 * its TO, CC and BCC recipients, and stops with a warning box if all three lists are empty.
 * Otherwise it takes the attachments from the inspector's subpane model and creates a
 * WindowTransferDialog. It registers the window in the shared inspector assignment list, centres
 * it over the inspector, starts the transfer requirement step and shows the window with waiting
 * texts.
 */
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.views.main;
using com.milato.cs4outlook.windows;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Outlook = Microsoft.Office.Interop.Outlook;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    internal static class ControllerTransferDialogStatic
    {
        #region Attributes

        private static Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Methods

        #region Public

        public static void ShowTransferDialog(Outlook.Inspector inspector,
            InspectorSubpaneHost form,
            AccountSettingsObj accSettingsObj)
        {
            // Declared outside the try so the finally block can see it; null means no mail item
            // was obtained, so nothing is released.
            Outlook.MailItem newEmail = null; //Do not remove this!

            try
            {
                log.Info("Showning transfer dialog...");
                // Items that are not mail items fall through with no dialog and no message.
                if (inspector.CurrentItem is Outlook.MailItem) //if the new item is a mailitem
                {
                    try
                    {
                        log.Trace("Save current email item...");
                        newEmail = inspector.CurrentItem as Outlook.MailItem;
                        // Saving commits what the user typed into the draft before the recipients
                        // are read; a failure here is only logged, and the recipients are still
                        // read from the item as it stands.
                        newEmail.Save(); //get current user input switch to email when calling ResolveRecipients
                    } catch (Exception e)
                    {
                        log.Error(e, "Failed to save Outlook mail item! This may have an effect of the listed recipients.");
                    }

                    RecipientsTypeObj recipientsOfCurrentEmail = ResolveAddressHelper.ResolveRecipients(newEmail); //Read TO CC BCC lists including Mulitiple COntact
                    // At least one recipient in any of the three lists is required; the early
                    // return still runs the finally block, so the mail item is released.
                    if (recipientsOfCurrentEmail.RecipientsTO.Count <= 0 && recipientsOfCurrentEmail.RecipientsCC.Count <= 0 && !(recipientsOfCurrentEmail.RecipientsBCC.Count > 0))
                    {
                        log.Warn("The mail does not contain a recipient. Please add at least one recipient.");
                        MessageBox.Show(LanguageDictionary.Current.Translate<string>("NoRecipientsMsgBox", "Text"),
                            LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"));
                        return;
                    }

                    log.Debug("Derive attachments form DynamicModelAttachmentManager.");
                    ObservableCollection<AttachmentObj> attachments = form.WPFSubPaneHost.DynamicModelAttachmentManager.Attachments;

                    // Clearing the override cursor returns the mouse pointer to the normal cursor
                    // of the element under it.
                    Mouse.OverrideCursor = null;
                    log.Debug("Creating new WindowCloseDialog object ...");
                    WindowTransferDialog winTransDia = new WindowTransferDialog(inspector, form);

                    log.Trace("Assigning WindowTransferDialog to DynamicModelInspectorAssignement ...");
                    DynamicModelInspectorAssignement.Instance.TransferDialogList.Add(winTransDia);

                    log.Trace("Calculating Transfer-Dialog position ...");
                    // Centres the dialog on the inspector and then scales by the DPI factor, e.g.
                    // inspector Left 100 and Width 800 with a dialog 400 wide gives 100 + 400 -
                    // 200 = 300 before scaling; Top is derived the same way from the heights.
                    winTransDia.Left = (inspector.Left + (inspector.Width / 2) - (winTransDia.Width / 2)) *
                                       UIHelper.CalculateDpiScaleFactor();
                    winTransDia.Top = (inspector.Top + (inspector.Height / 2) - (winTransDia.Height / 2)) *
                                      UIHelper.CalculateDpiScaleFactor();

                    log.Debug("Initiating CryptshareTransferSequenceObj ...");
                    // The requirement step is started before the window is shown, and the progress
                    // bar labels below are set to the please-wait and preparing texts.
                    winTransDia.CryptshareTransferRequirementsAsync(accSettingsObj, recipientsOfCurrentEmail, attachments);

                    winTransDia.cpBar.lbState.Content = LanguageDictionary.Current.Translate<string>("TransDiaPleaseWaitMsg", "Text");
                    winTransDia.cpBar.lbState2.Content = LanguageDictionary.Current.Translate<string>("TransDiaPreparingMsg", "Text");
                    log.Trace("Showing WindowTransferDialog ...");
                    winTransDia.Show();
                }
            } catch (Exception e)
            {
                // Any failure inside the outer block, such as in recipient resolution or window
                // creation, is logged and not rethrown.
                log.Error(e, "Failed to show transfer dialog!");
            } finally
            {
                // The COM reference to the mail item is released on every path once it has been
                // obtained.
                if (newEmail != null) Marshal.ReleaseComObject(newEmail);
            }
        }

        #endregion

        #endregion
    }
}
