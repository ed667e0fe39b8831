using com.milato.cs4outlook.models.transferdialog.dataobjects;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.commands.attachmentmanager;

namespace com.milato.cs4outlook.styles.attachmentmanager
{
    public partial class ListBoxStyles: ResourceDictionary
    {
        public ListBoxStyles()
        {
            InitializeComponent();
        }

        #region Button Click Events
        /// <summary>
        /// Raises an ICommand "RemoveAttachmentCommand" on the list.
        /// Is being called when a remove button was clicked.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The remove command runs only when the clicked button's item is an AttachmentObj; the
            // sender is passed on so the command can resolve that item.
            if ((sender as Button).DataContext is AttachmentObj)
                CustomCommands.ExecuteRemoveAttachmentCommand(sender, null);
        }
        #endregion
    }
}
