/*
 * Add-in Express Outlook form that hosts a WPF subpane and decides what happens when its close
 * button is clicked. The constructor builds the designer layout, which wires the close button to
 * the wrapper handler, then places a WPFSubpaneHost inside an ElementHost. Before each show, the
 * form's visibility follows IsVisible. On close, two condition results from the host's mail
 * inspector controller pick the path: a dialog when Cryptshare must stay active, or a forced
 * switch back to plain Outlook attachments when it must stay inactive. Otherwise the user is asked
 * whether to reattach the files, and the attachment model and controller are updated according to
 * the answers.
 */
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.windows;
using System.Drawing;
using System.Windows;
using System.Windows.Forms.Integration;
using Application = System.Windows.Application;

namespace com.milato.cs4outlook.views.main
{
    public class InspectorSubpaneHost : AddinExpress.OL.ADXOlForm
    {
        // P R O P E R T I E S

        public bool IsVisible { get; set; }
        /// <summary>
        /// The close logic reads and changes this control's controller and attachment model, so it
        /// must exist before any close click.
        /// </summary>
        public WPFSubpaneHost WPFSubPaneHost { get; private set; }

        /// <summary>
        /// Disposed in Dispose when not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // C T O R

        #region constructors
        public InspectorSubpaneHost()
        {
            InitializeComponent();

            // Fill docking makes the WPF content cover the whole form area.
            ElementHost elementHost = new ElementHost()
            {
                Dock = System.Windows.Forms.DockStyle.Fill
            };

            WPFSubPaneHost = new WPFSubpaneHost();
            elementHost.Child = WPFSubPaneHost;
            this.Controls.Add(elementHost);
            
            // Callers set IsVisible to control whether the pane appears on the next show.
            this.ADXBeforeFormShow += InspectorSubpaneHost_ADXBeforeFormShow;
        }

        #endregion


        // E V E N T - A C T I O N S

        private void InspectorSubpaneHost_ADXBeforeFormShow()
        {
            this.Visible = IsVisible;
        }

        /// <summary>
        /// Matches the Add-in Express handler signature and forwards the call, so promptForClose
        /// keeps its default of true on a button click.
        /// </summary>
        public void InspectorSubpaneHost_ADXCloseButtonClickWrapper(object sender, AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventArgs e)
        {
            InspectorSubpaneHost_ADXCloseButtonClick(sender, e);
        }

        public void InspectorSubpaneHost_ADXCloseButtonClick(object sender, AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventArgs e, bool promptForClose = true)
        {

            // Either result may be null, and null is handled like a false condition.
            ConditionResultValue hasToStayActivated = this.WPFSubPaneHost.ControllerMailInspector.CryptshareHasToStayActivated; 
            ConditionResultValue hasToStayDeactivated = this.WPFSubPaneHost.ControllerMailInspector.CryptshareHasToStayDeactivated; 

            // Closing this window when enforce and not sent yet, create a dialog
            if (hasToStayActivated != null && hasToStayActivated.Condition)
            {
                WindowConditionDialog conditionDialog = new WindowConditionDialog(hasToStayActivated);
                conditionDialog.ShowDialog();
                // After the modal dialog is dismissed, closeForm sets CloseForm to false on the
                // arguments.
                closeForm(e);
            }  
            // Closing this window when optional deactivate and attached OR when only optional for sending deactivated 
            else if(hasToStayDeactivated != null && hasToStayDeactivated.Condition)
            {
                // Steps run in this order: mark Cryptshare inactive, re-add the model's
                // attachments to the mail, cancel zipping, attach the files and stop the
                // Cryptshare send for this form.
                WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = false;
                RedemptionHelper.AddOlEmailAttachments(WPFSubPaneHost.DynamicModelAttachmentManager.Attachments);
                WPFSubPaneHost.ControllerMailInspector.CancelZipProcess();
                WPFSubPaneHost.AttacheFilesToOutlookMail();
                WPFSubPaneHost.ControllerMailInspector.StopCryptshareSend(this);
            }
            // Closing this window by user with enforce deactivate or optional activate 
            else
            {
                // With promptForClose false, no message is shown and only closeForm runs.
                if (promptForClose)
                {
                    // Show user message that reattachments is not finished yet 
                    MessageBoxResult result = MessageBox.Show(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("AttachmentManagerCloseMsgBox", "Text"), Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("NoteMsgBox", "Text"), MessageBoxButton.YesNo);

                    if (result == MessageBoxResult.Yes)
                    {
                        WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = false;
                        WPFSubPaneHost.DynamicModelAttachmentManager.LastActiveStateBeforeDropFile = true;

                        // A false result means reattaching failed, so the user is asked whether to
                        // continue anyway.
                        if (!RedemptionHelper.AddOlEmailAttachments(WPFSubPaneHost.DynamicModelAttachmentManager.Attachments))
                        {
                            if (MessageBox.Show(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("AttachmentManagerCantReattachMsgBox", "Text"), Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                WPFSubPaneHost.ControllerMailInspector.CancelZipProcess();
                                WPFSubPaneHost.AttacheFilesToOutlookMail();
                                WPFSubPaneHost.ControllerMailInspector.StopCryptshareSend(this);
                            }
                            else
                            {
                                // If the user declines, CloseForm is set to false when arguments
                                // exist, all attachments are removed and Cryptshare is switched
                                // back on, undoing the earlier deactivation.
                                if(e != null) e.CloseForm = false;
                                RedemptionHelper.RemoveAllAttachments();
                                WPFSubPaneHost.DynamicModelAttachmentManager.IsCryptshareActive = true;
                            }
                        }
                        else
                        {
                            WPFSubPaneHost.ControllerMailInspector.CancelZipProcess();
                            WPFSubPaneHost.AttacheFilesToOutlookMail();
                            WPFSubPaneHost.ControllerMailInspector.StopCryptshareSend(this);
                        }
                    }
                    else
                    {
                        // Answering No leaves the state unchanged and only sets CloseForm to
                        // false.
                        closeForm(e);
                    }
                }
                else
                {
                    closeForm(e);
                }
            }
        }

        /// <summary>
        /// A null e comes from direct calls without event arguments and is ignored.
        /// </summary>
        private void closeForm(AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventArgs e)
        {
            if (e != null)
            {
                e.CloseForm = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: the form starts minimized, and the close-button event is wired to
        /// the wrapper here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectorSubpaneHost));
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(389, 389);
            this.Font = new Font("Calibri", 12F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "InspectorSubpaneHost";
            this.Text = "Cryptshare Attachment-Manager";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.ADXCloseButtonClick += new AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventHandler(this.InspectorSubpaneHost_ADXCloseButtonClickWrapper);
            this.ResumeLayout(false);
        }
    }
}
