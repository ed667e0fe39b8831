/*
 * Code-behind for a download password prompt that registers the password-check command. While the
 * reveal button is held, a plain TextBox showing the password replaces the masked PasswordBox.
 * Both boxes exchange their text on every swap, so edits made in either mode are kept. Keyboard
 * focus follows whichever box becomes visible, and hiding the prompt clears both boxes.
 */
using com.milato.cs4outlook.commands.transfermanager;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.milato.cs4outlook.custom
{
    public partial class DownloadPasswordInput
    {
        public DownloadPasswordInput()
        {
            InitializeComponent();

            BindCommands(this);
        }

        public void BindCommands(UserControl userControl)
        {
            CommandBindings.Add(new CommandBinding(CustomCommands.ProvePasswordCommand,
                CustomCommands.ExecuteProvePasswordCommand, CustomCommands.CanExecuteProvePasswordCommand));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The password is copied into the plain box and the caret is moved to its end, so typing
        /// continues after the existing text.
        /// </summary>
        private void ShowPasswordButton_Pressed(object sender, MouseButtonEventArgs e)
        {
            tbDownloadPassword.Text = pbDownloadPassword.Password;
            tbDownloadPassword.Visibility = Visibility.Visible;
            pbDownloadPassword.Visibility = Visibility.Collapsed;
            tbDownloadPassword.SelectionStart = tbDownloadPassword.Text.Length;
        }

        private void ShowPasswordButton_Released(object sender, MouseButtonEventArgs e)
        {
            // Copying back keeps anything typed while the password was revealed.
            pbDownloadPassword.Password = tbDownloadPassword.Text;
            tbDownloadPassword.Visibility = Visibility.Collapsed;
            pbDownloadPassword.Visibility = Visibility.Visible;

            // Start equals the text length and length is 0, which puts an empty selection, the
            // caret, after the last character.
            SetSelection(pbDownloadPassword, tbDownloadPassword.Text.Length, 0);
        }

        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // PasswordBox offers no public selection method, so its non-public instance method
            // "Select"(int, int) is called through reflection.
            passwordBox.GetType().GetMethod("Select",
            BindingFlags.Instance | BindingFlags.NonPublic).Invoke(passwordBox, new object[] { start, length });
        }

        private void PbDownloadPassword_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both boxes share this handler, so the sender is tested as each type and the one that
            // just became visible gets focus.
            PasswordBox passwordBoxInvisible = sender as PasswordBox;
            if (passwordBoxInvisible != null && passwordBoxInvisible.Visibility == Visibility.Visible)
                passwordBoxInvisible.Focus();

            TextBox passwordBoxVisible = sender as TextBox;
            if (passwordBoxVisible != null && passwordBoxVisible.Visibility == Visibility.Visible)
                passwordBoxVisible.Focus();
        }

        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change from visible to hidden clears the boxes. Showing the prompt leaves
            // them as they are.
            if (!(bool)e.NewValue && (bool)e.OldValue)
            {
                // clear password on re-hide
                tbDownloadPassword.Text = "";
                pbDownloadPassword.Password = "";
                // Released uses neither argument, so null is passed. It switches back to the
                // masked box in case the prompt was hidden while revealed.
                ShowPasswordButton_Released(null, null);
            }
        }
    }
}
