using System.Windows;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Switches the transfer manager to the uploads.
    /// </summary>
    public class ShowUploadManagerCommand : ActionCommand
    {
        public ShowUploadManagerCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.ShowUploadManagerView = Visibility.Visible)
        {
        }
    }
}
