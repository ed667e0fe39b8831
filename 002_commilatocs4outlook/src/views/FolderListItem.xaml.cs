using System.Windows.Controls;

namespace com.milato.cs4outlook.views
{
    /// <summary>
    /// Interaction logic for FolderListItem.xaml
    /// </summary>
    public partial class FolderListItem : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first; cbFolderActive stays null until it does.
        /// </summary>
        public FolderListItem()
        {
            InitializeComponent();
        }
    }
}
