using System.Windows.Controls;

namespace com.milato.cs4outlook.custom.circularprogressbar
{
    /// <summary>
    /// Busy indicator with two state lines (lbState, lbState2) that the callers fill.
    /// </summary>
    public partial class Windows8ProgressBar : UserControl
    {
        public Windows8ProgressBar()
        {
            InitializeComponent();
        }
    }
}
