/*
 * Asks the user how to zip, using a file name box and several buttons. The main Yes button sets
 * DialogResult to true only when the typed name passes the file name check. The other Yes button
 * and No both set it to false, and Cancel closes the window with WasCanceld set. Callers tell
 * these outcomes apart using DialogResult and WasCanceld. The window is its own data context, so
 * the markup binds to FileAbove4point2Gig.
 */
using com.milato.cs4outlook.controllers.main;
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaction logic for WindowZipDialog.xaml
    /// </summary>
    public partial class WindowZipDialog : Window
    {
        #region Fields (1)
        /// <summary>
        /// Registered with null metadata, so the default value is false until the constructor sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty FileAbove4point2GigProperty
            = DependencyProperty.Register("FileAbove4point2Gig", typeof(bool), typeof(WindowZipDialog), null);
        #endregion Fields

        #region Properties (2)

        public bool FileAbove4point2Gig
        {
            get { return (bool)GetValue(FileAbove4point2GigProperty); }
            set { SetValue(FileAbove4point2GigProperty, value); }
        }

        /// <summary>
        /// Needed because Cancel and the false results would otherwise look alike; only
        /// ButtonCancel_Click sets it.
        /// </summary>
        public bool WasCanceld { get; private set; }

        #endregion Properties

        #region Constructors (1)

        public WindowZipDialog(bool fileAbove4point2Gig)
        {
            InitializeComponent();
            DataContext = this;
            FileAbove4point2Gig = fileAbove4point2Gig;
            Title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("ZipDialogHeader", "Text");


        }

        #endregion Constructors

        #region Methods (4)

        // Private Methods (4) 

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            // This handler is shared by two buttons. If the name is invalid, DialogResult stays
            // unset and the dialog stays open.
            if (sender == btnYes)
            {
                if (ControllerSystemIOStatic.IsValidFilename(tbZipName.Text))
                    DialogResult = true;
                else
                    MessageBox.Show("This is not a valid file name.");
            }
            else //btnYes32Bit
            {
                // Gives the same DialogResult as No.
                DialogResult = false;
            }
        }


        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            WasCanceld = true;
            Close();
        }

        /// <summary>
        /// Enables btnYes only while the name box holds at least one character.
        /// </summary>
        private void tbZipName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ((sender as TextBox).Text.Length > 0)
                btnYes.IsEnabled = true;
            else
                btnYes.IsEnabled = false;
        }
        #endregion Methods
    }
}
