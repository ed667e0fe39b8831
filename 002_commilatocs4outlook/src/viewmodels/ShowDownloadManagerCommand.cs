using System;
using System.Windows;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Switches the transfer manager to the downloads.
    /// </summary>
    public class ShowDownloadManagerCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public ShowDownloadManagerCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.ShowDownloadManagerView = Visibility.Visible;
        }
    }
}
