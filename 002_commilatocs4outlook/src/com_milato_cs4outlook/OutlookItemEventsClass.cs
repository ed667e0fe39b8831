using com.milato.cs4outlook;
using com.milato.cs4outlook.controllers.attachmentmanager;
using com.milato.cs4outlook.custom.helpers;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Windows.Forms;

namespace com_milato_cs4outlook
{
    /// <summary>
    /// Events of the mail in the active compose window (connected in InspectorActivate).
    /// </summary>
    public class OutlookItemEventsClass : AddinExpress.MSO.ADXOutlookItemEvents
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public OutlookItemEventsClass(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
        }

        /// <summary>
        /// An active, unsent pane asks whether to keep the mail as a draft; cancelling keeps the
        /// window open.
        /// </summary>
        public override void ProcessClose(AddinExpress.MSO.ADXCancelEventArgs e)
        {
            log.Trace("Started to fire event 'OutlookItemEventsClass Close' ...");
            try
            {
                ControllerMailInspectorStatic.SaveOlMailItemToDraftsOrDelete(AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector, e);
            }
            catch (System.Exception ex)
            {
                log.Warn(ex, "Failed to process outlook item events class close!");
            }
        }

        /// <summary>
        /// An attachment added to the mail can turn the pane of the active compose window on; an
        /// active pane is not started again.
        /// </summary>
        public override void ProcessAttachmentAdd(object attachment)
        {
            log.Trace("Started to fire event 'OutlookItemEventsClass AttachmentAdd' ...");
            try
            {
                var formsCollection = AddinModule.CurrentInstance.adxOlFormsCollection_mailInspector;
                var form = ControllerMailInspectorStatic.GetForm(AddinModule.CurrentInstance.OutlookApp.ActiveInspector(), formsCollection);
                if (form != null && IsPaneActive(form))
                    return;
                ControllerMailInspectorStatic.CheckAutomaticCryptshareActivationOnAttachmentDrop(attachment as Attachment, form);
            }
            catch (System.Exception ex)
            {
                log.Warn(ex, "Failed to process outlook item events class attachment add!");
            }
        }

        /// <summary>The pane of the compose window is on: the send routine is not called again.</summary>
        private static bool IsPaneActive(com.milato.cs4outlook.views.main.InspectorSubpaneHost form)
        {
            return form.WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive;
        }

        /// <summary>
        /// A forward of a sensitive or large mail turns the pane on. The check acts on the active
        /// compose window, which shows the forward only after this event, so a Windows Forms timer
        /// runs it on the UI thread after 500 ms.
        /// </summary>
        public override void ProcessForward(object forward, AddinExpress.MSO.ADXCancelEventArgs e)
        {
            log.Trace("Started to fire event 'OutlookItemEventsClass Forward' ...");
            try
            {
                if (!(forward is MailItem forwardItem))
                    return;
                bool hasSensitiveData = ItemObj is MailItem mailItem && mailItem.HasSensitiveInformation();
                Timer timer = new Timer { Interval = 500 };
                timer.Tick += (t, args) =>
                {
                    timer.Stop();
                    new ControllerMailInspectorStatic(com.milato.cs4outlook.models.main.DynamicDataModelSettings.Instance).CheckAutomaticCryptshareActivationOnForward(forwardItem, hasSensitiveData);
                };
                timer.Start();
            }
            catch (System.Exception ex)
            {
                log.Warn(ex, "Failed to process outlook item events class forward!");
            }
        }
    }
}
