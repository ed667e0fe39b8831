/*
 * Hosts the administrator-recovery view and, when its WebBrowser loads, renders the HTML string
 * held in the quick-recovery view model's AdminInformation.
 */
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.viewmodels;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    ///     Interaction logic for ViewAdministratorRecovery.xaml
    /// </summary>
    public partial class ViewAdministratorRecovery : UserControl
    {
        public ViewAdministratorRecovery()
        {
            InitializeComponent();
        }

        private void WebBrowser_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cast to WindowQuickRecoveryViewModel assumes that type is the DataContext;
            // navigation is skipped when the sender is no WebBrowser or AdminInformation is null.
            var webBrowser = sender as WebBrowser;
            if (webBrowser is not null && ((WindowQuickRecoveryViewModel)DataContext).AdminInformation is not null)
                webBrowser.NavigateToString(((WindowQuickRecoveryViewModel)DataContext).AdminInformation);
        }
    }
}
