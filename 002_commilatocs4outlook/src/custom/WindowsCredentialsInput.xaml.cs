/*
 * Checks the typed Windows password of the current user. On success it sets WindowsLoginCorrect,
 * starts HoldWindowsLogonTimer and asks the transfer manager to show the credentials dialog for
 * this control. The entry's stored transfer password then appears decrypted on the password plane.
 * Copying it puts the text on the clipboard, records it as CopiedPassword and starts
 * DeleteClipboardTimer.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.models;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Over an upload entry: asks for the Windows logon password, then shows the stored transfer
    /// password of the entry (passwordPlane). A correct logon is kept for the logon timer's span.
    /// </summary>
    public partial class WindowsCredentialsInput : UserControl
    {
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public WindowsCredentialsInput()
        {
            InitializeComponent();
        }

        private void ProveCredentials_Click(object sender, RoutedEventArgs e)
        {
            bool correct = false;
            // Any exception from the check is logged and leaves correct false, so it counts as a
            // wrong password.
            try
            {
                // A local account is checked against this machine, a domain account against its domain.
                bool local = string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
                using (var context = local ? new PrincipalContext(ContextType.Machine) : new PrincipalContext(ContextType.Domain, Environment.UserDomainName))
                    correct = context.ValidateCredentials(Environment.UserName, pbWindowsPassword.Password);
            }
            catch (Exception exc)
            {
                log.Warn(exc, "Failed to check the Windows credentials!");
            }
            // The box is emptied whatever the result, so the typed password does not stay in the
            // control after the check.
            pbWindowsPassword.Clear();
            lbWrongPassword.Visibility = correct ? Visibility.Collapsed : Visibility.Visible;
            // The error label shows only on failure, and nothing further happens then.
            if (!correct) return;

            DynamicDataModelTransferManagerList.Instance.WindowsLoginCorrect = true;
            ControllerTransferManagerStatic.HoldWindowsLogonTimer.Start();
            ControllerTransferManagerStatic.ShowCredentialsDialog(this);
        }

        private void PasswordPlane_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Cleared first, so a hidden plane, a missing entry or an entry without a stored
            // password shows no text left from an earlier entry.
            tbTransferPassword.Text = "";
            var transfer = DataContext as TransferUploadInfoObj;
            // The decryption key is the salted hash of AlphaNumericSequence.
            if (passwordPlane.IsVisible && !string.IsNullOrEmpty(transfer?.TransferPassword))
                tbTransferPassword.Text = EncryptionHelper.DecryptMessage(transfer.TransferPassword,
                    EncryptionHelper.GenerateHashWithSalt(DynamicDataModelTransferManagerList.Instance.AlphaNumericSequence, "SALT_PLACEHOLDER"));
        }

        private void CopyPassword_Click(object sender, RoutedEventArgs e)
        {
            // The same text is kept in CopiedPassword before DeleteClipboardTimer starts.
            Clipboard.SetText(tbTransferPassword.Text);
            DynamicDataModelTransferManagerList.Instance.CopiedPassword = tbTransferPassword.Text;
            ControllerTransferManagerStatic.DeleteClipboardTimer.Start();
        }
    }
}
