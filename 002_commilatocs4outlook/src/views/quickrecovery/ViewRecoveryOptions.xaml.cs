using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.viewmodels;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    /// First page of the recovery window: the choice of route sets the window's page chain.
    /// </summary>
    public partial class ViewRecoveryOptions : UserControl
    {
        public ViewRecoveryOptions()
        {
            InitializeComponent();
        }

        private void RecoveryOption_Checked(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is WindowQuickRecoveryViewModel viewModel)) return;
            if (sender == rbClientRecovery) viewModel.SetViewChain(ViewChainStates.Client);
            else if (sender == rbAdminRecovery) viewModel.SetViewChain(ViewChainStates.Administrator);
            else viewModel.SetViewChain(ViewChainStates.Scratch);
        }
    }
}
