using System.Windows.Controls;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    /// Recovery page asking whether to reset the activation state on the server.
    /// </summary>
    public partial class ViewScratchRecovery : UserControl
    {
        public ViewScratchRecovery()
        {
            InitializeComponent();
        }
    }
}
