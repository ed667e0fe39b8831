/*
 * Keeps the add-in's Reply, ReplyAll and Forward handlers attached only to the mail currently
 * selected alone in an explorer. On each selection change it detaches them from the mail tracked
 * before, then, when exactly one mail is selected, records whether that mail holds sensitive
 * information and attaches the handlers to it. The selection state goes on to the item context
 * service, which reads the last selected mail later. Errors are logged as warnings and never reach
 * Outlook.
 */
using System;
using com.milato.cs4outlook.custom.helpers;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace com.milato.cs4outlook {
    internal partial class AddinModuleEvents {
        /// <summary>
        ///     Follows the explorer's selection: a single selected mail gets the Reply, ReplyAll and
        ///     Forward handlers (its sensitivity flag is carried over to the response); the mail
        ///     selected before loses them.
        /// </summary>
        internal void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer) {
            try {
                // Detaching first stops a mail that is no longer selected from firing these
                // handlers, and keeps handlers from stacking up when the same mail is selected
                // again.
                if (_olMailItem != null) {
                    var previousEvents = (ItemEvents_10_Event) _olMailItem;
                    previousEvents.Reply -= AddinModule_Reply;
                    // ReplyAll shares the Reply handler.
                    previousEvents.ReplyAll -= AddinModule_Reply;
                    previousEvents.Forward -= AddinModule_Forward;
                    _olMailItem = null;
                }

                // Reset before checking, so a selection of several items or of a non-mail item is
                // never marked sensitive.
                _isSensitive = false;
                _olExplorer = explorer as Explorer;
                _olSelection = _olExplorer?.Selection;
                // Outlook's Selection is 1-based, so index 1 is the only item when Count is 1. A
                // single meeting or contact gives false.
                bool singleMail = _olSelection != null && _olSelection.Count == 1 && _olSelection[1] is MailItem;

                if (singleMail) {
                    _olMailItem = (MailItem) _olSelection[1];
                    _isSensitive = _olMailItem.HasSensitiveInformation();
                    var itemEvents = (ItemEvents_10_Event) _olMailItem;
                    itemEvents.Reply += AddinModule_Reply;
                    itemEvents.ReplyAll += AddinModule_Reply;
                    itemEvents.Forward += AddinModule_Forward;
                }

                // The last mail is passed on only for a single mail, so after a multiple selection
                // the service keeps the old mail but gets the flag false.
                if (addinModuleInstance.ItemContextService != null) {
                    if (singleMail)
                        addinModuleInstance.ItemContextService.SetLastSelectedMailItem(_olMailItem);
                    addinModuleInstance.ItemContextService.SetIsSingleSelection(singleMail);
                }
            }
            catch (Exception ex) {
                log.Warn(ex, "Failed to process 'adxOutlookEvents_ExplorerSelectionChange'!");
            }
        }
    }
}
