using System;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Lists all downloads, beyond the configured list size.
    /// </summary>
    public class ShowAllDownloadsCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public ShowAllDownloadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.ShowAllDownloads();
        }
    }
}
