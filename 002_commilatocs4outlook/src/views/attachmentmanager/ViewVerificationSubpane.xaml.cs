/*
 * Code-behind for a WPF user control that, once its XAML is loaded, adds the store-code command
 * binding to itself, so elements inside it can use that command's execute and can-execute
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.milato.cs4outlook.views.attachmentmanager
{
    public partial class ViewVerificationSubpane : UserControl
    {
        // C O N S T R A C T O R

        public ViewVerificationSubpane()
        {

            //Page
            InitializeComponent();


            //commands
            if (this != null) BindCommands(this);
        }

        /// <summary>
        /// Static and public so any UserControl can get the same binding; each call adds a new
        /// binding, so calling it twice on one control adds it twice.
        /// </summary>
        public static void BindCommands(UserControl userControl)
        {
            userControl.CommandBindings.Add(
            new CommandBinding(commands.attachmentmanager.CustomCommands.StoreCodeCommand,
                commands.attachmentmanager.CustomCommands.ExecuteStoreCodeCommand,
                commands.attachmentmanager.CustomCommands.CanExecuteStoreCodeCommand
            ));
        }
    }
}
