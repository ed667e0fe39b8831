using System;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Filters both lists of the transfer manager by the account now selected.
    /// </summary>
    public class AccountSelectionChangedCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public AccountSelectionChangedCommand(WPFSubpaneHostExplorerViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _viewModel.StartFilterProcess();
        }
    }
}
