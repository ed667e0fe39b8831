using System.Windows.Controls;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    /// Recovery page for a code made on another client: lists those clients and takes the code.
    /// </summary>
    public partial class ViewClientRecovery : UserControl
    {
        public ViewClientRecovery()
        {
            InitializeComponent();
        }
    }
}
