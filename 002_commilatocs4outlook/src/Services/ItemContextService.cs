using System;
using System.Globalization;
using System.Linq;
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.Utils;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.Services
{
    /// <summary>
    /// What the add-in knows about the mail selected last (explorer selection or opened mail):
    /// its sender, the own address it came to, the server of that account and the UI culture.
    /// </summary>
    internal class ItemContextService
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly IUserSettingsService _userSettingsService;
        private MailItem _lastSelectedMailItem;
        private bool _isSingleSelection;

        public ItemContextService(IUserSettingsService userSettingsService)
        {
            _userSettingsService = userSettingsService.AsRequired(nameof(userSettingsService));
        }

        public Uri ServerUri { get; private set; }
        public string FullName { get; private set; }
        public string RecipientSmtpAddress { get; private set; }
        public string SenderSmtpAddress { get; private set; }
        public CultureInfo CultureInfo { get; private set; }

        public void SetLastSelectedMailItem(MailItem mailItem)
        {
            _lastSelectedMailItem = mailItem;
        }

        public void SetIsSingleSelection(bool isSingleSelection)
        {
            _isSingleSelection = isSingleSelection;
        }

        /// <summary>
        /// Reads the context from the mail selected last; throws when no single mail is selected.
        /// The server is the one of the account the mail came to, else of the active or first account.
        /// </summary>
        public void UpdateInformation()
        {
            if (!_isSingleSelection || _lastSelectedMailItem == null)
                throw new InvalidOperationException("No single mail is selected.");

            var mail = _lastSelectedMailItem;
            FullName = mail.SenderName;
            SenderSmtpAddress = RedemptionHelper.GetSmtpSenderAddressFromOutlookItemViaExchangeServer(mail);
            var ownAddress = mail.SendUsingAccount?.SmtpAddress;
            var account = _userSettingsService.UserAccounts.FirstOrDefault(a =>
                              string.Equals(a.SenderEmailAddress, ownAddress, StringComparison.OrdinalIgnoreCase)
                              || string.Equals(a.EMailAddress, ownAddress, StringComparison.OrdinalIgnoreCase))
                          ?? _userSettingsService.ActiveUserAccount ?? _userSettingsService.UserAccounts.FirstOrDefault();
            RecipientSmtpAddress = ownAddress ?? account?.SenderEmailAddress;
            ServerUri = string.IsNullOrEmpty(account?.ServerUrl) ? null : new Uri(account.ServerUrl);
            CultureInfo = LanguageContext.Instance.Culture;
            log.Trace("Item context: sender {0}, own address {1}, server {2}.", SenderSmtpAddress, RecipientSmtpAddress, ServerUri);
        }
    }
}
