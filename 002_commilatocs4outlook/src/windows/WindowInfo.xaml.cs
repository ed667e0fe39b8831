/*
 * Shows a localized info window with a given message and a button that closes it. A null or empty
 * message makes the constructor throw an ArgumentException that its own catch logs. In that case
 * InitializeComponent has not run and the message is never set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaktionslogik für WindowInfo.xaml
    /// </summary>
    public partial class WindowInfo : Window
    {
        //--------------------------------------------------------------------
        // Attributes.
        //--------------------------------------------------------------------
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public WindowInfo(string infoMessage)
        {
            try
            {
                // The check runs before InitializeComponent, so a rejected message skips all of
                // the setup below.
                if (String.IsNullOrEmpty(infoMessage))
                {
                    throw new ArgumentException("Parameter is null or empty!", "infoMessage");
                }

                // Load resources and initialize components:
                InitializeComponent();

                // Enable image animation:
                InfoIcon.IsEnabled = false;
                InfoIcon.IsEnabled = true;

                this.Title = LanguageDictionary.Current.Translate<String>("InfoWindowHeader", "Text");
                this.DataContext = this;
                // Focus is requested while the window is still being constructed, before it is
                // shown.
                this.Focus();

                tbMessage.Text = infoMessage;

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller still receives a window object.
                log.Error(ex, "Failed to process 'WindowInfo'!");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
