namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Lists all uploads, beyond the configured list size.
    /// </summary>
    public class ShowAllUploadsCommand : ActionCommand
    {
        public ShowAllUploadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.ShowAllUploads())
        {
        }
    }
}
