/*
 * Lets the user read and accept the server's terms of use. The owning inspector and the terms date
 * come from the caller. The constructor works out once which account is the current user's, and
 * both buttons use that account. When the window closes, it removes itself from the shared list of
 * open terms windows.
 */
using System;
using System.Linq;
using System.Windows;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.transferdialog;
using com.milato.cs4outlook.Utils;
using Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Over a compose window: the server's terms of use must be accepted before the mail goes as
    /// a transfer. Accepting records the terms' date for every account on the same server;
    /// DialogResult tells the caller the answer.
    /// </summary>
    public partial class WindowTermsOfUseOverlay : Window
    {
        private readonly IUserSettingsService _userSettingsService;
        private readonly DateTime _termsOfUseDate;
        private readonly AccountSettingsObj _account;

        public Inspector ResponsibleInspector { get; }

        public WindowTermsOfUseOverlay(Inspector inspector, IUserSettingsService userSettingsService, DateTime termsOfUseDate)
        {
            InitializeComponent();
            ResponsibleInspector = inspector;
            _userSettingsService = userSettingsService;
            _termsOfUseDate = termsOfUseDate;
            string email = EmailDataHelper.GetCurrentUserSmtpAddress(false);
            // Addresses are compared ignoring case. If no account has the current SMTP address,
            // _account stays null: ShowTerms then passes null to GenerateClient, and Accept
            // matches only accounts whose ServerUrl is null.
            _account = userSettingsService.UserAccounts.FirstOrDefault(x => x.EMailAddress.Equals(email, StringComparison.OrdinalIgnoreCase));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the overlay on the inspector and then scales by the DPI factor. Example:
            // inspector Left 100, Width 800 and window Width 400 give 100 + 400 - 200 = 300 before
            // scaling. Top uses ActualHeight, which is measured once the window has loaded.
            Left = (ResponsibleInspector.Left + (ResponsibleInspector.Width / 2) - (Width / 2)) * UIHelper.CalculateDpiScaleFactor();
            Top = (ResponsibleInspector.Top + (ResponsibleInspector.Height / 2) - (ActualHeight / 2)) * UIHelper.CalculateDpiScaleFactor();
        }

        private void ShowTerms_Click(object sender, RoutedEventArgs e)
        {
            string terms = ControllerServerIOStatic.GetTermsOfUseFromServer(ControllerServerIOStatic.GenerateClient(_account),
                PersistentDataModelUserSettings.Instance.UILanguage);
            var browser = new WindowTermsOfUseBrowser(new ProcessStarter()) { Owner = this };
            // When the server returns no terms, a single space is shown instead of an empty or
            // null string.
            browser.wbTermsOfUse.NavigateToString(string.IsNullOrEmpty(terms) ? " " : terms);
            browser.ShowDialog();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            foreach (var account in _userSettingsService.UserAccounts.Where(x => x.ServerUrl == _account?.ServerUrl))
                account.LastAcceptedTermsOfUse = _termsOfUseDate;
            // The dates are saved before DialogResult is set, because setting it closes the modal
            // window.
            ControllerSystemIOStatic.SaveSettings();
            DialogResult = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            DynamicModelInspectorAssignement.Instance.TermsOfUseWindowList.Remove(this);
            base.OnClosed(e);
        }
    }
}
