  /*
   * Empty UserControl subclass; its constructor and StandardBindings method hold no code.
   */
  using System.Windows.Controls;

  namespace com.milato.cs4outlook.views.transferdialog
  {
    public class UserControlBase : UserControl
    {
      public UserControlBase ()
      { }

      private void StandardBindings ()
      {
      }
    }
  }
