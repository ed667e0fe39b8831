/*
 * Seven routed commands drive the quick recovery windows. Next and Previous navigate pages, OK and
 * Cancel close the window, Check picks a view chain from radio buttons, and GenerateCode requests
 * a recovery code. The SelectionChanged handler does nothing. Each Execute handler finds a
 * WindowQuickRecovery or WindowQuickRecoveryGenerate from the sender and forwards to its view
 * model, so the behaviour lives in WindowQuickRecoveryViewModel and
 * WindowQuickRecoveryGenerateViewModel. Several handlers do nothing when the sender or the
 * DataContext has an unexpected type.
 */
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.viewmodels;
using com.milato.cs4outlook.ViewModels;
using com.milato.cs4outlook.windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.milato.cs4outlook.commands.quick
{
    internal class CustomCommandsQuick
    {
        private static readonly RoutedUICommand _next;
        private static readonly RoutedUICommand _cancel;
        private static readonly RoutedUICommand _previous;
        private static readonly RoutedUICommand _ok;
        private static readonly RoutedUICommand _checked;
        private static readonly RoutedUICommand _generateCode;
        private static readonly RoutedUICommand _selectionChanged;

        /// <summary>
        /// Runs once before first use, giving each of the seven properties a single shared
        /// instance.
        /// </summary>
        static CustomCommandsQuick()
        {
            _next = new RoutedUICommand("Go To Next", "NextCommand", typeof(CustomCommandsQuick));
            _cancel = new RoutedUICommand("Cancel Dialog", "CancelCommand", typeof(CustomCommandsQuick));
            _previous = new RoutedUICommand("Go To Previous", "PreviousCommand", typeof(CustomCommandsQuick));
            _ok = new RoutedUICommand("OK", "OkCommand", typeof(CustomCommandsQuick));
            _checked = new RoutedUICommand("Check", "CheckCommand", typeof(CustomCommandsQuick));
            _generateCode = new RoutedUICommand("Generate Code", "GenerateCodeCommand", typeof(CustomCommandsQuick));
            _selectionChanged = new RoutedUICommand("Selection Changed", "SelectionChangedCommand", typeof(CustomCommandsQuick));
        }

        /// <summary>
        /// Exposed as RoutedCommand though the instance is a RoutedUICommand, as with every
        /// property here except CancelCommand.
        /// </summary>
        public static RoutedCommand SelectionChangedCommand
        {
            get { return _selectionChanged; }
        }

        /// <summary>
        /// Has no body, so executing this command changes nothing here, while its CanExecute keeps
        /// it enabled.
        /// </summary>
        public static void ExecuteSelectionChangedCommand(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Like every CanExecute handler in this class except GenerateCode's, this always enables
        /// the command.
        /// </summary>
        public static void CanExecuteSelectionChangedCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }



        public static RoutedCommand GenerateCodeCommand
        {
            get { return _generateCode; }
        }

        public static void ExecuteGenerateCodeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Pattern matching makes any other sender or DataContext type a no-op.
            if (sender is WindowQuickRecoveryGenerate window && window.DataContext is WindowQuickRecoveryGenerateViewModel viewModel)
            {
                viewModel.RequestAndShowRecoveryCode();
            }
        }

        public static void CanExecuteGenerateCodeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while UserIsAbleToCreateRecoveryCode is true; WPF re-evaluates this on
            // CommandManager.RequerySuggested, so the button state tracks that flag.
            e.CanExecute = sender is WindowQuickRecoveryGenerate window &&
                           window.DataContext is WindowQuickRecoveryGenerateViewModel viewModel &&
                           viewModel.UserIsAbleToCreateRecoveryCode;
        }

        public static RoutedCommand CheckCommand
        {
            get { return _checked; }
        }

        public static void ExecuteCheckCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender != null)
            {
                // sender must be a RadioButton whose Tag holds a boxed ViewChainStates. Both casts
                // run only when the view model is found, because ?. skips evaluating the argument.
                WindowQuickRecovery window = UIHelper.FindVisualParent<WindowQuickRecovery>(sender as UIElement);
                (window?.DataContext as WindowQuickRecoveryViewModel)?.SetViewChain((ViewChainStates)((RadioButton)sender).Tag);
            }
        }

        public static void CanExecuteCheckCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand OkCommand
        {
            get { return _ok; }
        }

        public static void ExecuteOkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // OK leaves closing to the view model's CloseRecoveryDialogWithResult, while Cancel
            // below calls Close directly and bypasses the view model.
            if (sender is WindowQuickRecovery window)
                (window.DataContext as WindowQuickRecoveryViewModel)?.CloseRecoveryDialogWithResult(window);
        }

        public static void CanExecuteOkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedUICommand CancelCommand
        {
            get { return _cancel; }
        }

        public static void ExecuteCancelCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is WindowQuickRecovery window)
                window.Close();
        }

        public static void CanExecuteCancelCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand NextCommand
        {
            get { return _next; }
        }

        public static void ExecuteNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // sender must itself be a window: GetWindow throws on a null argument, and the cast
            // throws unless the result is a WindowQuickRecovery.
            WindowQuickRecovery window = (WindowQuickRecovery)Window.GetWindow((sender as Window));
            (window?.DataContext as WindowQuickRecoveryViewModel)?.NextPage();
        }

        public static void CanExecuteNextCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static RoutedCommand PreviousCommand
        {
            get { return _previous; }
        }

        public static void ExecutePreviousCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Same lookup and preconditions as NextCommand, forwarding to PreviousPage instead.
            WindowQuickRecovery window = (WindowQuickRecovery)Window.GetWindow((sender as Window));
            (window?.DataContext as WindowQuickRecoveryViewModel)?.PreviousPage();
        }

        public static void CanExecutePreviousCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
