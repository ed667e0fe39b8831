using System.Windows.Controls;

namespace com.milato.cs4outlook.custom.circularprogressbar
{
    /// <summary>
    /// Thin bar in a download entry, counting down until a finished entry is hidden.
    /// </summary>
    public partial class DownloadElementHideCountdownBar : UserControl
    {
        public DownloadElementHideCountdownBar()
        {
            InitializeComponent();
        }
    }
}
