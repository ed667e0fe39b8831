using NLog;
using Microsoft.Office.Interop.Outlook;
using System.Diagnostics;
using com.milato.cs4outlook.Utils;

namespace com.milato.cs4outlook.custom.helpers
{
    internal static class InspectorExtensions
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Derives the MailItem of the given <paramref name="olInspector"/>.
        /// </summary>
        /// <param name="olInspector">The Inspector which's item shall be derived.</param>
        /// <returns>The MailItem of the given <paramref name="olInspector"/>.</returns>
        internal static MailItem GetOutlookMailItem(this Inspector olInspector)
        {
            log.Trace("Trying to derive MailItem out of given 'Inspector...");

            Args.AsRequired(olInspector, nameof(olInspector));

            // CurrentItem can be any item type open in the editor, such as an appointment or a
            // contact.
            object item = olInspector.CurrentItem;

            if (item is MailItem mailItem)
                return mailItem;

            // Callers must check the result for null, because non-mail items do not throw here.
            log.Warn("Given Inspector is not from type MailItem. Returning NULL instead.");
            return null;
        }
    }
}
