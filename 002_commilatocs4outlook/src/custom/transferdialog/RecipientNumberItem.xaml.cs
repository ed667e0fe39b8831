using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.transferdialog;
using com.milato.cs4outlook.controllers.transferdialog;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;

namespace com.milato.cs4outlook.custom.transferdialog
{
    /// <summary>
    /// One recipient row of the SMS number page (DataContext: RecipientAddressBookEntryWrapperObj)
    /// with its number entries.
    /// </summary>
    public partial class RecipientNumberItem : UserControl
    {
        public RecipientNumberItem()
        {
            InitializeComponent();
            firstNumberInputItem.SetEntryStyle = NumberEntryStyle.FirstNumberInput;
            // Bound on the buttons, so the commands find this row as the buttons' parent.
            btnAddNumber.CommandBindings.Add(new CommandBinding(CustomCommands.AddNumber, CustomCommands.ExecuteAddNumberCommand, CustomCommands.CanExecuteAddNumberCommand));
            btnOpenAddressBook.CommandBindings.Add(new CommandBinding(CustomCommands.OpenAddressBook, CustomCommands.ExecuteOpenAddressBookCommand, CustomCommands.CanExecuteOpenAddressBookCommand));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (firstNumberInputItem.cbNumberEntry.Items.Count > 0)
                firstNumberInputItem.cbNumberEntry.SelectedIndex = 0;
            ControllerViewNumberSelection.InitiateNumberItem(this);
            NumbersChanged();
        }

        /// <summary>
        /// Takes the numbers now entered into the recipient's selection; a recipient with at least
        /// one number has content, which the start command asks for when numbers are mandatory.
        /// </summary>
        internal void NumbersChanged()
        {
            ControllerViewNumberSelection.UpdateSelectedTelephoneNumber(this);
            if (DataContext is RecipientAddressBookEntryWrapperObj contact)
                contact.HasContent = contact.SelectedTelephoneNumbers.Count > 0;
        }

        private void cbSelected_Click(object sender, RoutedEventArgs e)
        {
            ControllerViewNumberSelection.ManageCheckBoxSelection(this, e);
        }
    }
}
