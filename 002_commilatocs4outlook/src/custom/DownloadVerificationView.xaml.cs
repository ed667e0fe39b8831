/*
 * Customizes the embedded progress bar's second status label with translated scan-message text, a
 * font size and a top offset.
 */
using System.Windows;
using System.Windows.Controls;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.custom
{
    public partial class DownloadVerificationView : UserControl
    {
        public DownloadVerificationView()
        {
            // Must run first, because it creates the XAML-named cpBar that the following lines
            // modify.
            this.InitializeComponent();
            cpBar.lbState2.Margin = new Thickness(0, 85, 0, 0);
            cpBar.lbState2.Content = (LanguageDictionary.Current.Translate<string>("ScanForMailsMsg", "Text")) + "...";
            cpBar.lbState2.FontSize = 16;
        }

    }
}
