using System.Windows;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Switches the transfer manager to the downloads.
    /// </summary>
    public class ShowDownloadManagerCommand : ActionCommand
    {
        public ShowDownloadManagerCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.ShowDownloadManagerView = Visibility.Visible)
        {
        }
    }
}
