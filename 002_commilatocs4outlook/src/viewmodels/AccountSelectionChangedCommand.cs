namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Filters both lists of the transfer manager by the account now selected.
    /// </summary>
    public class AccountSelectionChangedCommand : ActionCommand
    {
        public AccountSelectionChangedCommand(WPFSubpaneHostExplorerViewModel viewModel)
            : base(parameter => viewModel.StartFilterProcess())
        {
        }
    }
}
