/*
 * A WPF user control that shows a single transfer entry, with its DataContext expected to be a
 * TransferUploadInfoObj. On load it has ControllerTransferManagerStatic fill the per-file progress
 * bar, shows the classification label and its colour, and hides the password button when
 * TransferPasswordIsNotLogged is set. The constructor binds two CustomCommands routed commands to
 * the control. The close button stops a running upload or hides overlays, and mouse enter and
 * leave toggle a highlight border.
 */
using com.milato.cs4outlook.commands.transfermanager;
using com.milato.cs4outlook.models;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.controllers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace com.milato.cs4outlook.custom
{
    public partial class TransferProgressItem : UserControl
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public TransferProgressItem()
        {
            this.InitializeComponent();
            if (this != null)
                this.BindCommands(this);
        }

        /// <summary>
        /// Commands raised inside this control's element tree reach CustomCommands' static
        /// handlers. The CanExecute handlers decide whether their sources are enabled.
        /// </summary>
        public void BindCommands(UserControl userControl)
        {
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding((System.Windows.Input.ICommand)CustomCommands.ShowEmailCommand, new System.Windows.Input.ExecutedRoutedEventHandler(CustomCommands.ExecuteShowEmailCommand), new System.Windows.Input.CanExecuteRoutedEventHandler(CustomCommands.CanExecuteShowEmailCommand)));
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding((System.Windows.Input.ICommand)CustomCommands.ProvePasswordCommand, new System.Windows.Input.ExecutedRoutedEventHandler(CustomCommands.ExecuteProvePasswordCommand), new System.Windows.Input.CanExecuteRoutedEventHandler(CustomCommands.CanExecuteProvePasswordCommand)));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure is logged and stops the remaining setup. This includes a DataContext
            // that is not a TransferUploadInfoObj (the as-cast gives null) or a colour ID outside
            // the table.
            try
            {
                ControllerTransferManagerStatic.FillProgressBarPerFile(this);
                if (!string.IsNullOrEmpty((this.DataContext as TransferUploadInfoObj).ClassificationLabel))
                {
                    var bc = new BrushConverter();
                    // ClassificationColorID counts from 1, so ID 1 reads element 0 of
                    // CLASSIFICATION_COLOR_VALUES, and BrushConverter parses that string into a
                    // brush.
                    rectClassificationColor.Fill = (Brush)bc.ConvertFromString(ConstantsModel.CLASSIFICATION_COLOR_VALUES[(this.DataContext as TransferUploadInfoObj).ClassificationColorID - 1]);
                    lbClassificationName.Content = (this.DataContext as TransferUploadInfoObj).ClassificationLabel;
                    lbClassificationName.Visibility = Visibility.Visible;
                }
                if ((this.DataContext as TransferUploadInfoObj).TransferPasswordIsNotLogged)
                {
                    // Collapsed also releases the button's layout space.
                    btnShowDownloadPassword.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc, "Error during loading TransferProgressItem");
            }
        }

        private void CloseToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Guarding the type lets the as-casts below assume a non-null object.
            if (!(this.DataContext is TransferUploadInfoObj))
                return;
            // The checks run in priority order: first stop a running upload, then dismiss an open
            // credentials input, and only then show closeDialiog.
            if ((this.DataContext as TransferUploadInfoObj).InProgress)
                ControllerUploadManagerStatic.StopUpload(this.DataContext as TransferUploadInfoObj);
            else if (windowsCredentialsInput.IsVisible)
                windowsCredentialsInput.Visibility = Visibility.Hidden;
            else
                closeDialiog.Visibility = Visibility.Visible;
        }

        private void btnShowDownloadPassword_Click(object sender, RoutedEventArgs e)
        {
            ControllerTransferManagerStatic.ShowCredentialsDialog(windowsCredentialsInput);
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hidden keeps the border's layout slot, so toggling it does not shift the item.
            borderHighlight.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            borderHighlight.Visibility = Visibility.Hidden;
        }
    }
}
