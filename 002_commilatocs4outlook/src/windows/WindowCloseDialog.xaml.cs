using System;
using System.Windows;
using System.Windows.Threading;
using com.milato.cs4outlook.models;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Shown on its own thread while Outlook quits with uploads or downloads still running; it
    /// closes itself when they are done, and then lets the shutdown go on.
    /// </summary>
    public partial class WindowCloseDialog : Window
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public bool CloseDialogCanBeClosed { get; private set; }

        public WindowCloseDialog()
        {
            InitializeComponent();
            _timer.Tick += Timer_Tick;
            _timer.Start();
            Timer_Tick(null, null);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            int uploads = DynamicDataModelTransferManagerList.Instance.ListOfUploadClients.Count;
            int downloads = DynamicDataModelTransferManagerList.Instance.ListOfDownloadWebClients.Count;
            lbRunningTransfers.Content = $"{uploads} / {downloads}";
            if (uploads == 0 && downloads == 0) Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _timer.Stop();
            CloseDialogCanBeClosed = true;
            // The dialog's thread runs only this window's dispatcher.
            Dispatcher.InvokeShutdown();
        }
    }
}
