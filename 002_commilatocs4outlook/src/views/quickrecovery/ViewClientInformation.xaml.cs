/*
 * Code-behind for the client information view, with nothing beyond the standard XAML
 * initialization.
 */
using System.Windows.Controls;

namespace com.milato.cs4outlook.views.quickrecovery
{
    /// <summary>
    ///     Interaction logic for ViewClientInformation.xaml
    /// </summary>
    public partial class ViewClientInformation : UserControl
    {
        public ViewClientInformation()
        {
            InitializeComponent();
        }
    }
}
