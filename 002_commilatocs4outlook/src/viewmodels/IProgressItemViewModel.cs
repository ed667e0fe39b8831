/*
 * A progress item exposes close and remove actions both as commands and as methods, plus a
 * settable close visibility.
 */
using System.Windows;
using System.Windows.Input;

namespace com.milato.cs4outlook.viewmodels
{
    internal interface IProgressItemViewModel
    {
        Visibility CloseDialogVisibility { get; set; }

        ICommand RemoveItemCommand { get; }

        void CloseButton();
        void RemoveItem(bool result);
        ICommand CloseCommand { get; }
    }
}
