/*
 * Shows the remote-logging status and the client id, with the view bound to itself. The
 * RemoteLogging object comes from the add-in module. If it is null, nothing beyond
 * InitializeComponent runs. When logging is enabled, the translated text gets the target server
 * URL in bold and the id label becomes clickable. When it is disabled, the "off" text is shown and
 * the label is clickable only if an id exists. Clicking the label copies its content to the
 * clipboard and turns it green for three seconds.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NLog;
using CryptshareForOutlook.Logging;
using Forms = System.Windows.Forms;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.views
{
    /// <summary>
    /// Interaction logic for ViewLogging.xaml
    /// </summary>
    public partial class ViewLogging : UserControl
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this can be null; the constructor
        /// checks for that.
        /// </summary>
        private readonly RemoteLogging _remoteLogging = AddinModule.CurrentInstance.RemoteLogging;

        public string ClientId { get; private set; }

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public ViewLogging()
        {
            InitializeComponent();
            DataContext = this;

            if ( _remoteLogging == null ) return;

            // A null id is replaced by a translated placeholder for display. The disabled branch
            // still tests the raw id, not this property.
            ClientId = _remoteLogging.ClientId ?? LanguageDictionary.Current.Translate<string>("ClientIdCouldNotBeGeneratedLabel", "Text");

            if ( _remoteLogging.IsRemoteLoggingEnabled )
                RemoteLoggingEnabled();
            else
                RemoteLoggingDisabled();
        }

        private void ClientIdLabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            var label = sender as Label;

            if ( label == null ) return;

            System.Windows.Clipboard.SetDataObject(label.Content);

            label.Foreground = new SolidColorBrush(Colors.LimeGreen);

            // This Windows Forms timer ticks on the UI thread. The tick handler sets the colour
            // back to black and stops the timer, so it fires only once, 3000 ms after the click.
            var copyTimer = new Forms.Timer {Interval = 3000};
            copyTimer.Tick += (o, args) =>
                              {
                                  label.Foreground = new SolidColorBrush(Colors.Black);
                                  copyTimer.Stop();
                              };
            copyTimer.Start();
        }

        private void RemoteLoggingEnabled()
        {
            ProcessFormattedText();

            IdLabel.MouseDown += ClientIdLabelMouseDown;
        }

        private void RemoteLoggingDisabled()
        {
            TextBlock.Text = LanguageDictionary.Current.Translate<string>("RemoteLoggingOffText", "Text");

            if ( string.IsNullOrEmpty(_remoteLogging.ClientId) )
                IdLabel.IsEnabled = false;
            else
                IdLabel.MouseDown += ClientIdLabelMouseDown;
        }

        private void ProcessFormattedText()
        {
            try
            {
                var remoteLoggingEnabledString = LanguageDictionary.Current.Translate<string>("RemoteLoggingOnText", "Text");
                // Splits the translated text around its placeholder. Example: "Logs go to {0}
                // now." gives "Logs go to " and " now.", and the bold URL Run is placed between
                // them.
                var splitStrings = remoteLoggingEnabledString.Split(new[] {"{0}"}, StringSplitOptions.None);

                TextBlock.Inlines.Add(splitStrings.First());
                TextBlock.Inlines.Add(new Run(_remoteLogging.TargetServerUrl) {FontWeight = System.Windows.FontWeights.Bold});
                TextBlock.Inlines.Add(splitStrings.Last());
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "Could not build formatted info text.");
                // Fallback path: plain string.Format with the URL, which loses the bold
                // formatting.
                TextBlock.Text = string.Format(LanguageDictionary.Current.Translate<string>("RemoteLoggingOnText", "Text"), _remoteLogging.TargetServerUrl);
            }
        }
    }
}
