using System.Windows.Controls;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Server URL input; every change checks the server again and sets the system state's
    /// ServerAvailability, which the OK commands of the wizard and the settings dialog test.
    /// </summary>
    public partial class URLInput : UserControl
    {
        private const int HTTPS_PORT = 443;

        public URLInput()
        {
            InitializeComponent();
        }

        public void tbUrlInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            DynamicDataModelSystemState.Instance.ServerAvailability = false;
            lbAvailability.Content = "";
            string url = tbUrlInput.Text;
            ControllerServerIOStatic.CheckServerAvailabilityAsync(url, HTTPS_PORT, callback: (reachable, compatible, redirected, msg, licence) =>
            {
                // A later edit has started its own check; this answer is for an old text.
                if (url != tbUrlInput.Text) return;
                DynamicDataModelSystemState.Instance.ServerAvailability = reachable && compatible != false;
                lbAvailability.Content = DynamicDataModelSystemState.Instance.ServerAvailability ? "" : msg;
            });
        }
    }
}
