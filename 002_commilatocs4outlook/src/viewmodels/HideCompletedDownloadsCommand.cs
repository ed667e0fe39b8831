using System;
using System.Windows.Input;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.viewmodels
{
    /// <summary>
    /// Hides (parameter true) or shows the downloaded and expired transfers; without a parameter it turns the current state over.
    /// </summary>
    public class HideCompletedDownloadsCommand : ICommand
    {
        private readonly WPFSubpaneHostExplorerViewModel _viewModel;

        public HideCompletedDownloadsCommand(WPFSubpaneHostExplorerViewModel viewModel)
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
            _viewModel.HideCompletedDownloadsFromDownloadList(parameter is bool hide ? hide : !(PersistentDataModelUserSettings.Instance?.HideCompletedDownloads ?? _viewModel.HideCompletedDownloads));
        }
    }
}
