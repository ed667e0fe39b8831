using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.transferdialog;

namespace com.milato.cs4outlook.custom.transferdialog
{
    /// <summary>
    /// One phone number of a recipient: picked from the address book numbers or typed in. An added
    /// number (AdditionalNumberInput) can be removed again.
    /// </summary>
    public partial class NumberEntry : UserControl
    {
        public NumberEntry()
        {
            InitializeComponent();
            // Bound here, so the remove command's sender is this entry.
            CommandBindings.Add(new CommandBinding(CustomCommands.RemoveNumber, CustomCommands.ExecuteRemoveNumberCommand, CustomCommands.CanExecuteRemoveNumberCommand));
        }

        public NumberEntryStyle SetEntryStyle
        {
            set { btnRemoveNumber.Visibility = value == NumberEntryStyle.AdditionalNumberInput ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void cbNumberEntry_Changed(object sender, RoutedEventArgs e)
        {
            UIHelper.FindVisualParent<RecipientNumberItem>(this)?.NumbersChanged();
        }
    }
}
