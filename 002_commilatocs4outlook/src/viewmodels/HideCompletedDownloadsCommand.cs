using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Hides (parameter true) or shows the downloaded and expired transfers; without a parameter it turns the current state over.
    /// </summary>
    public class HideCompletedDownloadsCommand : ActionCommand
    {
        public HideCompletedDownloadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.HideCompletedDownloadsFromDownloadList(parameter is bool hide ? hide : !(PersistentDataModelUserSettings.Instance?.HideCompletedDownloads ?? viewModel.HideCompletedDownloads)))
        {
        }
    }
}
