/*
 * Builds the transfer-manager pane's view model from the shared download, upload and account lists
 * and from the user's saved list size, completed-download filter and last view.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.views.transfermanager
{
    /// <summary>
    /// Interaction logic for WPFSubpaneHostExplorer.xaml
    /// </summary>
    public partial class WPFSubpaneHostExplorer : UserControl
    {
        public WPFSubpaneHostExplorer()
        {
            InitializeComponent();
            DataContext = new WPFSubpaneHostExplorerViewModel(
                DynamicDataModelTransferManagerList.Instance.ListOfDownloads,
                DynamicDataModelTransferManagerList.Instance.ListOfUploads,
                DynamicDataModelTransferManagerList.Instance.AvailableAccounts,
                PersistentDataModelUserSettings.Instance.DefaultTransferManagerListSize,
                PersistentDataModelUserSettings.Instance.HideCompletedDownloads,
                PersistentDataModelUserSettings.Instance.LastTransferManagerView);
            // Re-queries CanExecute so commands bound in the new pane are evaluated against the
            // freshly set view model.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
