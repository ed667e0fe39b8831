/*
 * Shows a list of strings in a window and closes it when the button is clicked; the list passed to
 * the constructor becomes the data context that the XAML bindings read.
 */
using System.Collections.Generic;
using System.Windows;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for ResultWindow.xaml
    /// </summary>
    public partial class ResultWindow : Window
    {
        #region Constructors (1)

        public ResultWindow(List<string> dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
        }

        #endregion Constructors

        #region Methods (1)

        // Private Methods (1) 

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }


        #endregion Methods
    }
}
