  /*
   * One page of the transfer dialog: it keeps the owning WindowTransferDialog from its constructor
   * and, when loaded, takes that window's DynamicDataModelTransferDialog as DataContext and
   * attaches the same six command bindings as ViewAttachments, all handled in CustomCommands.
   */
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using com.milato.cs4outlook.commands.transferdialog;
  using com.milato.cs4outlook.windows;

  namespace com.milato.cs4outlook.views.transferdialog
  {
    /// <summary>
    /// Interaction logic for ViewRecipients.xaml
    /// </summary>
    public partial class ViewRecipients : System.Windows.Controls.UserControl
    {
      /// <summary>
      /// Owning dialog window; its data model is read on load, not in the constructor.
      /// </summary>
      private WindowTransferDialog _winTransDia;

      public ViewRecipients (WindowTransferDialog winTransDia)
      {
        InitializeComponent();
        _winTransDia = winTransDia;
      }
      private void UserControl_Loaded (object sender, RoutedEventArgs e)
      {
        this.DataContext = _winTransDia.DynamicDataModelTransferDialog;
        if (this != null) BindCommands(this);
        // Forces WPF to re-query CanExecute for all commands so enabled states match the data
        // model just assigned.
        CommandManager.InvalidateRequerySuggested();
      }

      /// <summary>
      /// Each binding maps a CustomCommands routed command to its execute and can-execute handlers
      /// for anything inside this control.
      /// </summary>
      public static void BindCommands (UserControl userControl)
      {
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.CancelCommand, CustomCommands.ExecuteCancelCommand, CustomCommands.CanExecuteCancelCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.NextCommand, CustomCommands.ExecuteNextCommand, CustomCommands.CanExecuteNextCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.StartTransferCommand, CustomCommands.ExecuteStartTransferCommand, CustomCommands.CanExecuteStartTransferCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.RemoveRecipientCommand, CustomCommands.ExecuteRemoveRecipientCommand, CustomCommands.CanExecuteRemoveRecipientCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.PreviousCommand, CustomCommands.ExecutePreviousCommand, CustomCommands.CanExecutePreviousCommand));
        userControl.CommandBindings.Add(new System.Windows.Input.CommandBinding(CustomCommands.AddCommand, CustomCommands.ExecuteAddCommand, CustomCommands.CanExecuteAddCommand));
      }
    }
  }
