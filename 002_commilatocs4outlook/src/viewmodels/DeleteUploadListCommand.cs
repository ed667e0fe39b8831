using System;
using System.Windows.Input;
using com.milato.cs4outlook.controllers.main;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Clears the upload history (and the notifications held back with it) and saves it.
    /// </summary>
    public class DeleteUploadListCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public DeleteUploadListCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.ClearResourceListUpload();
            ControllerSystemIOStatic.SaveTransferHistory();
        }
    }
}
