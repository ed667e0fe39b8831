/*
 * A WPF dialog that lets the user shorten a file name so that folder path, base name and extension
 * fit within a maximum length. The constructor splits the given name into base and extension and
 * fills the controls, while the text-change handler recomputes the overflow on each edit and
 * enables Use only when it fits. Each of the three buttons closes the dialog with its own result
 * (true, false or null), copied into NullableResult.
 */
using com.milato.cs4outlook.controllers.main;
using NLog;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace com.milato.cs4outlook.windows
{
    public partial class WindowRenameFile : Window
    {
        /// <summary>
        /// The base name and extension are kept apart so the user edits only the base name while
        /// the extension stays fixed.
        /// </summary>
        internal string FileName;
        internal string FileExtension;
        internal string FolderPath;
        internal int SizeToShorten = 0; // in case of Path to long
        internal int MaxLength; // maximum Length of FolderAndFile (Path)
        /// <summary>
        /// Holds the same value each button assigns to DialogResult: true for Use, false for step
        /// over, null for cancel.
        /// </summary>
        internal bool? NullableResult; // for DialogResult
        public WindowRenameFile(string filePath, string fileName, int sizeToShorten, int maxLength)
        {
            this.InitializeComponent();

            this.SizeToShorten = sizeToShorten;
            this.MaxLength = maxLength;
            this.FolderPath = filePath;
            // GetExtension keeps the leading dot, so "report.pdf" gives "report" and ".pdf".
            this.FileName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            this.FileExtension = System.IO.Path.GetExtension(fileName);

            this.tbOriginalName.Text = this.FileName + this.FileExtension;
            this.tbChangeName.ToolTip = this.FileName + this.FileExtension;
            this.tbChangeName.Text = this.FileName;
            this.lbExtension.Content = this.FileExtension;
            // The label starts from the caller's sizeToShorten value.
            this.lbCount.Content = System.String.Format(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("PleaseShortenByLabel", "Text"), this.SizeToShorten);

            // LanguageDictionary auslesen
            this.Title = Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text");
        }

        /// <summary>
        /// Closes the form and sets the result to new file name.
        /// If the file name contains invalid characters the form remains open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUse_Click(object sender, RoutedEventArgs e)
        {
            // Only the characters are checked here; the length limit is enforced by the text
            // handler disabling this button.
            if (ControllerSystemIOStatic.IsValidFilename(this.tbChangeName.Text))
            {
                this.DialogResult = true;
                this.NullableResult = true;
                this.Close();
            }
            else 
            {
                MessageBox.Show(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("ForbiddenCharactersMsg", "Text"),
                    Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("WarningMsgBox", "Text"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ButtonStepOver_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.NullableResult = false;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = null;
            this.NullableResult = null;
            this.Close();
        }

        private void tbChangeName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Free room left; with MaxLength 260, folder 200, extension 4 and name 60, count is -4
            // and the label asks to shorten by 4.
            int count = MaxLength - (this.tbChangeName.Text.Length + this.FolderPath.Length + this.FileExtension.Length);
            lbCount.Content = System.String.Format(Tomers.WPF.Localization.LanguageDictionary.Current.Translate<string>("PleaseShortenByLabel", "Text"), count*-1);
            // Zero counts as fitting, so a name of exactly the maximum length is accepted.
            if (count >= 0)
            {
                this.btnUse.IsEnabled = true;
                this.lbCount.Visibility = Visibility.Hidden;
            }
            else
            {
                this.btnUse.IsEnabled = false;
                this.lbCount.Visibility = Visibility.Visible;
            }
        }
       
    }
}
