using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.milato.cs4outlook.commands.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using Keyboard = System.Windows.Input.Keyboard;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using ModifierKeys = System.Windows.Input.ModifierKeys;

namespace com.milato.cs4outlook.styles.transferdialog
{
	public partial class ListBoxStyles : ResourceDictionary
	{
		public ListBoxStyles()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Picks the remove command by the type of the row's data. Rows of any other type are
		/// ignored.
		/// </summary>
		private void DeleteButton_Click( object sender, RoutedEventArgs e )
		{
			if ( ( sender as Button ).DataContext is RecipientObj )
				CustomCommands.ExecuteRemoveRecipientCommand( sender, null );
			else if ( ( sender as Button ).DataContext is AttachmentObj )
				CustomCommands.ExecuteRemoveAttachmentCommand( sender, null );
		}

		/// <summary>
		/// Handles both Selected and Unselected. With Ctrl or Shift held, the selection stays. A
		/// plain click clears the item's selection before the command runs; the Unselected that
		/// this raises runs no command.
		/// </summary>
		private void ListViewItem_Selected( object sender, RoutedEventArgs e )
		{
			if ( Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift )
			{
				CustomCommands.ExecuteListBoxItemSelectCommand( sender, null );
			}
			else if ( ( sender as ListBoxItem ).IsSelected )
			{
				( sender as ListBoxItem ).IsSelected = false;
				CustomCommands.ExecuteListBoxItemSelectCommand( sender, null );
			}
		}
	}
}
