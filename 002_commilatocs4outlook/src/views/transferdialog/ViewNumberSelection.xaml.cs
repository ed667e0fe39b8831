  /*
   * Transfer-dialog page for choosing numbers: on load it attaches the same command bindings as
   * the other pages plus PasswordModeCommand, binds to the RecipientListAddressBookEntryReference
   * of the window's data model, and hands itself to ControllerViewNumberSelection for setup.
   * Checking a checkbox is forwarded to the same controller together with the view that contains
   * it.
   */
  using System.Windows;
  using System.Windows.Controls;
  using com.milato.cs4outlook.commands.transferdialog;
  using com.milato.cs4outlook.controllers.transferdialog;
  using com.milato.cs4outlook.custom;
  using com.milato.cs4outlook.windows;

  namespace com.milato.cs4outlook.views.transferdialog
  {

    /// <summary>
    /// Interaction logic for ViewNumberSelection.xaml
    /// </summary>
    public partial class ViewNumberSelection : System.Windows.Controls.UserControl
    {
      /// <summary>
      /// Owning dialog window whose data model supplies the DataContext on load.
      /// </summary>
      private WindowTransferDialog _winTransDia;

      public ViewNumberSelection (WindowTransferDialog winTransDia)
      {
        InitializeComponent();
        _winTransDia = winTransDia;
      }

      private void UserControl_Loaded (object sender, RoutedEventArgs e)
      {
        if (this != null) BindCommands(this);
        this.DataContext = _winTransDia.DynamicDataModelTransferDialog.RecipientListAddressBookEntryReference;
        // Runs after the command bindings and DataContext are in place.
        ControllerViewNumberSelection.InitiateNumberSelectionView(this);
      }

      public static void BindCommands (System.Windows.Controls.UserControl userControl)
      {
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.CancelCommand, CustomCommands.ExecuteCancelCommand, CustomCommands.CanExecuteCancelCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.NextCommand, CustomCommands.ExecuteNextCommand, CustomCommands.CanExecuteNextCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.StartTransferCommand, CustomCommands.ExecuteStartTransferCommand, CustomCommands.CanExecuteStartTransferCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.RemoveRecipientCommand, CustomCommands.ExecuteRemoveRecipientCommand, CustomCommands.CanExecuteRemoveRecipientCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.PreviousCommand, CustomCommands.ExecutePreviousCommand, CustomCommands.CanExecutePreviousCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.AddCommand, CustomCommands.ExecuteAddCommand, CustomCommands.CanExecuteAddCommand));
        // ViewAttachments and ViewRecipients do not add this binding.
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.PasswordModeCommand, CustomCommands.ExecutePasswordModeCommand, CustomCommands.CanExecutePasswordModeCommand));
      }

      private void SelectCheckBoxChecked (object sender, RoutedEventArgs e)
      {
        // Resolves the hosting ViewNumberSelection from the sender rather than using this; the as
        // cast yields null when the sender is not a UIElement.
        ViewNumberSelection view = UIHelper.FindVisualParent<ViewNumberSelection>(sender as UIElement);
        ControllerViewNumberSelection.ManageCheckBoxSelection(view, e);
      }
    }
  }
