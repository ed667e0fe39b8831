using System;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Lists all uploads, beyond the configured list size.
    /// </summary>
    public class ShowAllUploadsCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public ShowAllUploadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.ShowAllUploads();
        }
    }
}
