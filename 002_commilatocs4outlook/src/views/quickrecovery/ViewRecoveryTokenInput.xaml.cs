/*
 * Code-behind for the recovery-token input view. On load it swaps the inherited quick-recovery
 * view model for a token-input view model and fills the info label. Text box focus handlers manage
 * a translated placeholder text. Every text change is forwarded to the view model's input check.
 */
using System.Windows;
using System.Windows.Controls;
using Tomers.WPF.Localization;
using com.milato.cs4outlook.custom.circularprogressbar;
using com.milato.cs4outlook.viewmodels;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    ///     Interaction logic for ViewRecoveryTokenInput.xaml
    /// </summary>
    public partial class ViewRecoveryTokenInput : UserControl
    {
        public ViewRecoveryTokenInput()
        {
            InitializeComponent();
        }

        private void ViewRecoveryTokenInput_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Replacement happens only while the inherited DataContext is still the window model,
            // so a repeated Loaded event keeps the existing token-input model; 10 is the fallback
            // code length.
            if (DataContext is WindowQuickRecoveryViewModel)
                DataContext = new RecoveryTokenInputViewModel(
                    ((WindowQuickRecoveryViewModel)DataContext)?.RecoveryCodeLength ?? 10,
                    ((WindowQuickRecoveryViewModel)DataContext)?.AccountSettingsObj, this);
            // Requires that DataContext is by now a RecoveryTokenInputViewModel, otherwise this
            // cast throws.
            LabelInfo.Content = string.Format(
                LanguageDictionary.Current.Translate<string>("QuickRecoveryAdminTokenInfoLabel", "Content"),
                ((RecoveryTokenInputViewModel)DataContext).RecoveryCodeLength);
            ((RecoveryTokenInputViewModel)DataContext).SetState(RecoveryTokenInputViewModel.States.Info);
        }

        private void UIElement_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Unsubscribing makes the clearing happen once; typed text survives later focus
                // changes until the box is left empty again.
                textBox.GotFocus -= UIElement_OnGotFocus;
                textBox.Text = "";
            }
        }

        private void UIElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox && string.IsNullOrEmpty(textBox.Text))
            {
                // Resubscribing restores the one-time clear, so the placeholder text set below
                // disappears on the next focus.
                textBox.GotFocus += UIElement_OnGotFocus;
                textBox.Text = LanguageDictionary.Current.Translate<string>("QuickRecoveryEnterRecoveryInfo", "Text");
            }

            // The progress indicator returns to Neutral on every focus loss, whether or not the
            // placeholder was restored.
            circProBar?.SetState(CircularProgressBarSmallRefactored.CircleProgressBarStates.Neutral);
        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Placeholder assignment and clearing also raise TextChanged, so those texts reach
            // CheckCodeInput too.
            if (sender is TextBox && DataContext is not null)
                ((RecoveryTokenInputViewModel)DataContext).CheckCodeInput(((TextBox)sender).Text);
        }
    }
}
