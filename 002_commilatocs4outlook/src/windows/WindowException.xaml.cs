/*
 * Shows an exception to the user: a localized introduction followed by either a supplied message
 * or the exception's own message. It also builds a detail text listing every public property of
 * the exception as "Name = Value" lines. The details button first reveals the detail grid with a
 * half-second height animation and relabels itself for copying. Once the grid is visible, later
 * clicks copy the same detail text to the clipboard. Failures in the constructor are logged
 * instead of thrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for WindowException.xaml
    /// </summary>
    public partial class WindowException : Window
    {
        //--------------------------------------------------------------------
        // Attributes.
        //--------------------------------------------------------------------
        private static Logger log = LogManager.GetCurrentClassLogger();

        //--------------------------------------------------------------------
        // Properties.
        //--------------------------------------------------------------------
        public Exception Exception { get; private set; }

        public WindowException(Exception exception, string exceptionMessage = null)
        {
            try
            {
                // Load resources and initialize components:
                InitializeComponent();

                this.Title = LanguageDictionary.Current.Translate<String>("ExceptionWindowHeader", "Text");

                // Save the given parameters:
                this.Exception = exception;
                // Binding the window to itself lets XAML reach the Exception property.
                this.DataContext = this;

                // A null exception makes this call throw; the catch below logs it, and the message
                // text is then never set.
                tbStackTrace.Text = GetExceptionDetails(exception);

                // Only null is tested, so an empty exceptionMessage still replaces
                // exception.Message and leaves just the introduction visible.
                if (exceptionMessage != null)
                {
                    tbMessage.Text = LanguageDictionary.Current.Translate<String>("ExceptionIntroduceLabel", "Text") + "\n" +
                                     exceptionMessage;
                }
                else
                {
                    tbMessage.Text = LanguageDictionary.Current.Translate<String>("ExceptionIntroduceLabel", "Text") + "\n" +
                                         exception.Message;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the window can still be shown with some
                // text unset.
                log.Error(ex, "Failed to process 'WindowException'!");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).Content = LanguageDictionary.Current.Translate<String>("CopyToClipExBtn", "Content");
            // Collapsed means the details have not been revealed yet; after that, every click
            // takes the copy branch.
            if (gridStackTrace.Visibility == Visibility.Collapsed)
            {
                
                // The reveal is queued on the UI dispatcher and runs after this click handler
                // returns.
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    gridStackTrace.Visibility = Visibility.Visible;

                    // Runs from the window's current ActualHeight to 150 more, e.g. 300 to 450
                    // over 0.5 seconds, and is applied to the grid's Height property.
                    DoubleAnimation heightAnimation = new DoubleAnimation
                    {
                        From = ActualHeight,
                        To = ActualHeight + 150,
                        Duration = TimeSpan.FromSeconds(0.5)
                    };
                    gridStackTrace.BeginAnimation(HeightProperty, heightAnimation);
                }));
            }
            else
            {
                Clipboard.SetText(GetExceptionDetails(Exception));
            }
        }

        private string GetExceptionDetails(Exception exception)
        {
            // GetProperties returns the public properties of the runtime type, so derived
            // exceptions list their extra properties too.
            var properties = exception.GetType().GetProperties();
            var fields = properties.Select(property => new
            {
                Name = property.Name,
                Value = property.GetValue(exception, null)
            }).Select(x => String.Format("{0} = {1}", x.Name, x.Value != null ? x.Value.ToString() : String.Empty));
            // Gives lines such as "Message = text" joined by "\n"; a property whose value is null
            // appears as "Name = ".
            return String.Join("\n", fields);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
