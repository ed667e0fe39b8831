using System;
using System.Windows;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Switches the transfer manager to the uploads.
    /// </summary>
    public class ShowUploadManagerCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public ShowUploadManagerCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.ShowUploadManagerView = Visibility.Visible;
        }
    }
}
