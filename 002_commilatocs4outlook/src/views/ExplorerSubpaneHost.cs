/*
 * Hosts a WPF subpane inside an Add-in Express Outlook form by docking an ElementHost that fills
 * the form. When the user settings turn on the custom URI scheme and leave its custom URL empty,
 * it also starts a named-pipe server tied to that subpane and the active explorer. Closing the
 * pane sets the transfer-manager list's KeepInvisible flag and stores -1 as the last view. The
 * before-show handler reads that flag, so a closed pane stays hidden while the flag is set.
 */
using System.ComponentModel;
using AddinExpress.OL;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Drawing;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.ipc;
using com.milato.cs4outlook.views.transfermanager;

namespace com.milato.cs4outlook.views
{
  public class ExplorerSubpaneHost : ADXOlForm
  {
    private CryptshareForOutlookNamedPipeServer _namedPipeServer = null;
    public WPFSubpaneHostExplorer WPFSubpaneHostExplorer { get; private set; }

    private IContainer components = null;

    public ExplorerSubpaneHost()
    {
      this.InitializeComponent();
      var elementHost = new ElementHost();
      elementHost.Dock = DockStyle.Fill;
      var wpfSubpane = new WPFSubpaneHostExplorer();
      this.WPFSubpaneHostExplorer = wpfSubpane;
      elementHost.Child = wpfSubpane;
      this.Controls.Add(elementHost);

      if (PersistentDataModelUserSettings.Instance.UseCustomUriScheme && string.IsNullOrEmpty(PersistentDataModelUserSettings.Instance.UriSchemeCustomUrl))
      {
        if (_namedPipeServer == null)
          _namedPipeServer = new CryptshareForOutlookNamedPipeServer(wpfSubpane, AddinModule.CurrentInstance.OutlookApp.ActiveExplorer());
        // A negative stored view, such as the -1 written by the close handler, replays the close
        // here so the pane starts hidden. This check only runs inside the URI-scheme branch.
        if (PersistentDataModelUserSettings.Instance.LastTransferManagerView < 0)
          ExplorerSubpaneHost_ADXCloseButtonClick(null, null);
      }
    }

    public void ExplorerSubpaneHost_ADXCloseButtonClick(object sender, AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventArgs e)
    {
      DynamicDataModelTransferManagerList.Instance.KeepInvisible = true;
      PersistentDataModelUserSettings.Instance.LastTransferManagerView = -1;
    }

    public void ExplorerSubpaneHost_ADXCBeforeFormShown()
    {
      // Runs before every show, so the visibility follows the flag's current value rather than the
      // one at construction.
      this.Visible = !DynamicDataModelTransferManagerList.Instance.KeepInvisible;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerSubpaneHost));
      this.SuspendLayout();
      // 
      // ExplorerSubpaneHost
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.AutoScroll = false;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
      this.ClientSize = new System.Drawing.Size(300, 300);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Location = new System.Drawing.Point(0, 0);
      this.Name = "ExplorerSubpaneHost";
      this.Text = "Cryptshare Transfer-Manager";
      this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
      this.ADXCloseButtonClick += new AddinExpress.OL.ADXOlForm.ADXCloseButtonClickEventHandler(this.ExplorerSubpaneHost_ADXCloseButtonClick);
      this.ADXBeforeFormShow += new AddinExpress.OL.ADXOlForm.BeforeFormShow_EventHandler(this.ExplorerSubpaneHost_ADXCBeforeFormShown);
      this.ResumeLayout(false);

    }
  }
}
