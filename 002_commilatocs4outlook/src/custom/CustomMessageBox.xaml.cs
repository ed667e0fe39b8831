/*
 * WPF user control with no code-behind logic beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace com.milato.cs4outlook.custom
{
    public partial class CustomMessageBox : UserControl
    {
        public CustomMessageBox()
        {
            InitializeComponent();
        }
    }
}
