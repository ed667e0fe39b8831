/*
 * Provides one password-requirement row whose caption text is exposed as the ContentLabel
 * dependency property, defaulting to an empty string. Pointing the DataContext at itself lets the
 * row's XAML bind to ContentLabel; the password view sets this for the length limits and the
 * blacklist.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.views.passwordinput
{
    /// <summary>
    /// Interaction logic for ViewPasswordRequirements.xaml
    /// </summary>
    public partial class ViewPasswordRequirements : UserControl
    {
        public static readonly DependencyProperty ContentLabelProperty = DependencyProperty.Register("ContentLabel", typeof(string), typeof(ViewPasswordRequirements), new PropertyMetadata(string.Empty));
        public string ContentLabel
        {
            get
            {
                return (string)GetValue(ContentLabelProperty);
            }
            set
            {
                SetValue(ContentLabelProperty, value);
            }
        }

        public ViewPasswordRequirements()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
