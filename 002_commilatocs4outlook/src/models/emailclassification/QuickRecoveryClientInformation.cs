/*
 * Turns the server's client records into display-ready objects for a quick-recovery view and picks
 * the admin contact text for the current UI language. The QuickRecoveryInformation constructor
 * copies each ClientInformation into a QuickRecoveryClientInformation, reads the UI language from
 * the shared PersistentDataModelUserSettings.Instance and stores the recovery code length.
 * QuickRecoveryClientInformation only holds the copied values and formats them for display, taking
 * its summary pattern from the current localization dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cryptshare.API;
using System.Collections.ObjectModel;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.models.main;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.models.emailclassification
{
    public class QuickRecoveryInformation
    {
        public QuickRecoveryInformation(ICollection<ClientInformation> clientInformation, IDictionary<CultureInfo, string> adminContactDetails, int recoveryCodeLength)
        {
            // The collection is created only when there is at least one client, so a null or empty
            // input leaves QuickEnabledClients null rather than empty, and readers must allow for
            // that.
            if (clientInformation != null && clientInformation.Count > 0 && QuickEnabledClients == null)
                QuickEnabledClients = new ObservableCollection<QuickRecoveryClientInformation>();

            if (clientInformation != null)
            {
                foreach (ClientInformation info in clientInformation)
                {
                    QuickRecoveryClientInformation qrInfo =
                        new QuickRecoveryClientInformation(info.Name, info.Version, info.LastIpAddress, info.Platform, info.LastUse);

                    QuickEnabledClients.Add(qrInfo);
                }
            }

            // The culture comes from the shared settings singleton, so Instance must be assigned
            // before this constructor runs; a null contact dictionary yields an empty string.
            CultureInfo ci = CultureInfo.GetCultureInfo(PersistentDataModelUserSettings.Instance.UILanguage);
            AdminContactDetails = adminContactDetails?.GetClosestMatch(ci) ?? string.Empty;

            RecoveryCodeLength = recoveryCodeLength;
        }

        public ObservableCollection<QuickRecoveryClientInformation> QuickEnabledClients { get; private set; }

        private string _adminContactDetails;

        public string AdminContactDetails
        {
            // Wraps the stored text in a small HTML document that declares UTF-8 and a font
            // family, so even an empty contact text returns markup rather than an empty string.
            get => "<head><meta charset=\"utf-8\"/><style>*{font-family:Calibri,'Segoe UI',sans-serif;}</style><body>" + _adminContactDetails + "</body></head>";
            private set => _adminContactDetails = value;
        }

        public int RecoveryCodeLength { get; private set; }
    }

    public class QuickRecoveryClientInformation
    {
        public QuickRecoveryClientInformation(string clientName, string clientVersion, string lastUsedIp, string platform, DateTime lastUse)
        {
            ClientName = clientName;
            ClientVersion = clientVersion;
            LastUsedIp = lastUsedIp;
            Platform = platform;
            LastUse = lastUse;
        }

        public string ClientName { get; private set; }
        public string ClientVersion { get; private set; }
        public string LastUsedIp { get; private set; }
        public string Platform { get; private set; }
        public DateTime LastUse { get; private set; }
        /// <summary>
        /// Both the date part and the time part use the current thread culture's short patterns,
        /// joined by one space.
        /// </summary>
        public string LastUseString => LastUse.ToShortDateString() + " " + LastUse.ToShortTimeString();

        /// <summary>
        /// The translated pattern receives name as {0}, version as {1} and platform as {2}, and it
        /// is looked up again on every read.
        /// </summary>
        public string ClientSummary =>
            String.Format(LanguageDictionary.Current.Translate<string>("QuickRecoveryClientSummary", "Text"), ClientName, ClientVersion, Platform);
    }
}
