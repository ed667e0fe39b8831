namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Lists all downloads, beyond the configured list size.
    /// </summary>
    public class ShowAllDownloadsCommand : ActionCommand
    {
        public ShowAllDownloadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.ShowAllDownloads())
        {
        }
    }
}
