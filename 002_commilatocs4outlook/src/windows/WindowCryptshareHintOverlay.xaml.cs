/*
 * Shows a WPF overlay window over Outlook's active inspector window and records whether the
 * current user still wants to see the paperclip hint. On load it copies the inspector's position
 * and size, scaled by a DPI factor; accepting writes the setting and closes the window.
 */
using com.milato.sharedresources;
using Microsoft.Office.Interop.Outlook;
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for WindowCryptshareHintOverlay.xaml
    /// </summary>
    public partial class WindowCryptshareHintOverlay : Window
    {

        public WindowCryptshareHintOverlay()
        {
            InitializeComponent();
        }

        private void AcceptedButton_Click(object sender, RoutedEventArgs e)
        {
            string userEmailAddress = custom.main.EmailDataHelper.GetCurrentUserSmtpAddress(false);
            models.main.dataobjects.ServerOptionValue optionValue = models.main.DynamicDataModelSettings.Instance.SettingsList[userEmailAddress]["showPaperclipHint"];
            // The checkbox state is inverted before being stored, so a checked box saves "False"
            // to showPaperclipHint.
            optionValue.Value = (!cbAgreement.IsChecked).Value.ToString();

            
            Close();
        }

        private void DeclinedButton_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Inspector currentInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
            // With no open inspector, the window keeps the size and position set in its XAML.
            if (currentInspector == null) return;

            // Each inspector dimension is multiplied by the same factor, so with a factor of 1.5
            // an 800-wide inspector gives a width of 1200.
            this.Left = currentInspector.Left * custom.UIHelper.CalculateDpiScaleFactor();
            this.Top = currentInspector.Top * custom.UIHelper.CalculateDpiScaleFactor();
            this.Width = currentInspector.Width * custom.UIHelper.CalculateDpiScaleFactor();
            this.Height = currentInspector.Height * custom.UIHelper.CalculateDpiScaleFactor();

            // Releases the COM reference once all four dimensions have been read.
            if (currentInspector != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(currentInspector);
        }
    }
}
