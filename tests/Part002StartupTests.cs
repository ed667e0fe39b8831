using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AddinExpress.MSO;
using com.milato.cs4outlook;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.controllers.main;
using com.milato.cs4outlook.models.emailclassification;
using com.milato.cs4outlook.models.main;
using com.milato.cs4outlook.models.transferdialog;
using Ionic.Zip;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using Tomers.WPF.Localization;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace tests
{
    /// <summary>Part 002 as Outlook starts it: the add-in module loaded into the Outlook stand-in, start-up raised.</summary>
    [Collection("Outlook stand-in process")]
    public class Part002StartupTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "t002home-" + Guid.NewGuid().ToString("N"));
        private readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public Part002StartupTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
            Outlook.ApplicationClass.Windowless = false;
            try { Directory.Delete(home, true); } catch (Exception) { }
        }

        private string AppData => Path.Combine(home, "config", "CS4Outlook");

        /// <summary>
        /// Writes the user settings file the add-in reads at start-up (elements of PersistentDataModelUserSettings).
        /// The start-up search for notification mails is off: it ends by counting the transfer list for the ribbon badge,
        /// a list whose records have WPF members (no PresentationCore here).
        /// </summary>
        private void UserConfig(string elements)
        {
            Directory.CreateDirectory(AppData);
            File.WriteAllText(Path.Combine(AppData, "CS4OutlookUserConfig.xml"),
                "<?xml version=\"1.0\"?><PersistentDataModelUserSettings><LastTransferManagerView>-1</LastTransferManagerView>"
                + "<SearchDelayTimerSecondsNewNotifications>-1</SearchDelayTimerSecondsNewNotifications>" + elements + "</PersistentDataModelUserSettings>");
        }

        /// <summary>
        /// Loads the add-in into the Outlook stand-in.
        /// Under Mono the module's constructor stops after InitializeComponent, at the list of VerificationService
        /// (a class with a WPF field: no PresentationCore here); the module object it made, with all its controls and
        /// events, is carried on with, as the host would have.
        /// </summary>
        internal static AddinModule Load(Outlook.Application outlook)
        {
            var stop = Assert.ThrowsAny<Exception>(() => ADXAddinModule.Load(typeof(AddinModule).Assembly.Location, outlook, ADXOfficeHostApp.ohaOutlook, 16));
            Assert.Contains("PresentationCore", stop.ToString());
            var module = AddinModule.CurrentInstance;
            typeof(ADXAddinModule).GetProperty("HostApplication").SetValue(module, outlook);
            return module;
        }

        /// <summary>Loads the add-in and raises Outlook's start-up, until the add-in says it is done.</summary>
        private static AddinModule Start()
        {
            var outlook = new Outlook.Application();
            // With a main window the start-up's worker ends by releasing the explorer, which refuses the
            // stand-in's object (no COM object): the report of that error is a WPF window, so start-up would not finish.
            Outlook.ApplicationClass.Windowless = true;
            var module = Load(outlook);
            AddinModuleEvents.Instance.adxOutlookEvents.RaiseStartup();
            for (int i = 0; i < 300 && !module.StartProcedureFinished; i++)
                Thread.Sleep(100);
            Assert.True(module.StartProcedureFinished);
            return module;
        }

        [Fact]
        public void StartupLoadsTheUserSettingsAndFinishes()
        {
            UserConfig("<UILanguage>de-DE</UILanguage><UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly>");
            AddinModule module = Start();

            Assert.Equal("de-DE", PersistentDataModelUserSettings.Instance.UILanguage);
            Assert.True(PersistentDataModelUserSettings.Instance.UseDefaultEmailAccountOnly);
            Assert.True(module.adxRibbonButton_SendWithCryptshare.Enabled);
            Assert.Equal("Sicher senden", module.adxRibbonButton_SendWithCryptshare.Caption);
        }

        [Fact]
        public void LanguageFilesAreCopiedRenewedByTimestampAndRegistered()
        {
            UserConfig("<UILanguage>en-GB</UILanguage><UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly>");
            string languages = Path.Combine(AppData, "languages");
            Directory.CreateDirectory(languages);
            // an older German file is renewed; a newer English one (say, from the server) is kept
            File.WriteAllText(Path.Combine(languages, "de-DE.xml"), "<Dictionary Culture=\"de-DE\" UNIXBuildTimeStamp=\"1\"><Value Id=\"SendWithCryptshareBtn\" Text=\"alt\" /></Dictionary>");
            File.WriteAllText(Path.Combine(languages, "en-GB.xml"), "<Dictionary Culture=\"en-GB\" UNIXBuildTimeStamp=\"9999999999\"><Value Id=\"SendWithCryptshareBtn\" Text=\"Send newer\" /></Dictionary>");
            AddinModule module = Start();

            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "languages", "de-DE.xml")), File.ReadAllText(Path.Combine(languages, "de-DE.xml")));
            Assert.Equal("Send newer", module.adxRibbonButton_SendWithCryptshare.Caption);
            LanguageContext.Instance.Culture = new CultureInfo("de-DE");
            Assert.Equal("Sicher senden", LanguageDictionary.Current.Translate<string>("SendWithCryptshareBtn", "Text"));
            LanguageContext.Instance.Culture = new CultureInfo("en-GB");
        }

        [Fact]
        public void RibbonShowsTheFullGroupAndHidesWhatTheSettingsHide()
        {
            UserConfig("<UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly><UseSimplifiedRibbonButtons>false</UseSimplifiedRibbonButtons><HideMakeAWishButton>true</HideMakeAWishButton>");
            AddinModule module = Start();

            Assert.True(module.adxRibbonButton_CryptshareSettings.Enabled);
            Assert.True(module.adxRibbonButton_CryptshareTransferManager.Enabled);
            Assert.False(module.adxRibbonButton_MakeAWish.Visible);
            Assert.False(module.adxRibbonButton_MakeAWish.Enabled);
        }

        /// <summary>
        /// The earlier version's add-in key is switched off by its name as written ("CS4Outlook.AddinModule", matched
        /// with its case); this add-in's own key (com.milato.cs4outlook.AddinModule) stays as it is. Mono's registry
        /// lower-cases key names, so there the earlier version's key no longer matches: its switch-off is asserted only
        /// where the key keeps its case. Without any add-in keys the switch-off fails (as a refused write does for a
        /// normal user under HKLM); the import runs before it and stays (saved with the settings at shut-down). An
        /// earlier version that kept no proxy port (an empty entry) is taken over all the same.
        /// </summary>
        [Theory]
        [InlineData(true, "3128")]
        [InlineData(false, "")]
        public void StartupTakesOverTheEarlierVersionAndSwitchesItOff(bool addinKeys, string proxyPort)
        {
            // the test process's machine registry is a folder beside the tests (MONO_REGISTRY_PATH, tests.csproj)
            Assert.NotNull(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"));
            UserConfig("<UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly>");
            // what the earlier version left: its uninstall entry, its add-in registration and its settings in app data
            string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + Guid.NewGuid() + "}";
            string addins = @"Software\Microsoft\Office\Outlook\Addins";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(uninstall))
                key.SetValue("DisplayName", "Cryptshare for Outlook");
            Registry.LocalMachine.DeleteSubKeyTree(addins, false);
            if (addinKeys)
                foreach (string name in new[] { "CS4Outlook.AddinModule", "com.milato.cs4outlook.AddinModule" })
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(addins + "\\" + name))
                        key.SetValue("LoadBehavior", 3);
            string v1 = Path.Combine(home, "config", "Cryptshare for Outlook");
            Directory.CreateDirectory(v1);
            File.WriteAllText(Path.Combine(v1, "CS4OutlookUserConfig.xml"), "<cs4outlook><configuration>"
                + "<entry id=\"url\" userenabled=\"false\">https://v1.example.org</entry><entry id=\"proxy_url\" userenabled=\"true\">proxy.example.org</entry>"
                + "<entry id=\"proxy_port\" userenabled=\"true\">" + proxyPort + "</entry><entry id=\"proxy_checked\" userenabled=\"true\">true</entry></configuration></cs4outlook>");
            File.WriteAllText(Path.Combine(v1, "CS4OutlookUserPref.xml"), "<cs4outlook><preferences><entry id=\"phone\">+49 170 1234567</entry></preferences></cs4outlook>");
            try
            {
                Start();

                var account = Assert.Single(PersistentDataModelUserSettings.Instance.UserAccounts);
                Assert.Equal("https://v1.example.org", account.ServerUrl);
                Assert.Equal("+49 170 1234567", account.SenderPhone);
                Assert.Equal(ProxyTypes.DefinedProxy, PersistentDataModelUserSettings.Instance.GlobalUserSettings.ProxyType);
                Assert.Equal(proxyPort == "" ? 0 : 3128, PersistentDataModelUserSettings.Instance.GlobalUserSettings.ProxyPort);
                // saved at shut-down, the taken-over settings load again
                ControllerSystemIOStatic.AddInShutDown();
                ControllerSystemIOStatic.LoadUserSettings(Path.Combine(AppData, "CS4OutlookUserConfig.xml"));
                Assert.Equal("https://v1.example.org", Assert.Single(PersistentDataModelUserSettings.Instance.UserAccounts).ServerUrl);
                if (addinKeys)
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(addins))
                    {
                        using (RegistryKey own = key.OpenSubKey("com.milato.cs4outlook.AddinModule"))
                            Assert.Equal(3, own.GetValue("LoadBehavior"));
                        if (key.GetSubKeyNames().Contains("CS4Outlook.AddinModule"))
                            using (RegistryKey earlier = key.OpenSubKey("CS4Outlook.AddinModule"))
                                Assert.Equal(0, earlier.GetValue("LoadBehavior"));
                    }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(uninstall, false);
                Registry.LocalMachine.DeleteSubKeyTree(addins, false);
            }
        }

        /// <summary>
        /// The support package takes the add-in's log as its shipped logging configuration writes it. Building the
        /// package runs without WPF; preparing its mail names WPF's MessageBox (Mono cannot compile it), and the report of
        /// that failure (ControllerExceptionsStatic, whose window is WPF) ends the run.
        /// </summary>
        [Fact]
        public void SupportPackageHoldsTheAddinsLog()
        {
            LoggingConfiguration old = LogManager.Configuration;
            LogManager.Configuration = new XmlLoggingConfiguration(Path.Combine(ServerProcess.Root, "002_commilatocs4outlook", "NLog.dll.nlog"));
            try
            {
                LogManager.GetLogger("support").Info("entry for the support package");
                var stop = Assert.Throws<TypeLoadException>(() => ControllerSupportData.CreateSupportDataMail());
                Assert.Contains("ControllerExceptionsStatic", stop.Message);

                string zip = Directory.GetFiles(Path.Combine(home, "data", "Temp", "CS4O-Temp", "SupportZip")).Single();
                using (ZipFile package = ZipFile.Read(zip))
                using (var reader = new StreamReader(package.Entries.Single(e => e.FileName.EndsWith("/CS4Outlook/CS4OutlookLog.log")).OpenReader()))
                    Assert.Contains("entry for the support package", reader.ReadToEnd());
            }
            finally
            {
                LogManager.Configuration = old;
            }
        }

        /// <summary>
        /// The compose window's mail is connected to the per-mail events as InspectorActivate connects it. Without the
        /// pane (no WPF here) an added attachment and a close leave the mail as the user made it: under Mono the size check
        /// stops where the sender's address is read (it releases the stand-in's objects), and the close finds no pane.
        /// </summary>
        [Fact]
        public void ComposeMailEventsLeaveTheMailAsItIsWithoutThePane()
        {
            UserConfig("<UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly>");
            AddinModule module = Start();
            var mail = (Outlook.MailItem)module.OutlookApp.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Display();
            AddinModuleEvents.Instance.adxOutlookEvents.RaiseInspectorActivate(module.OutlookApp.ActiveInspector(), "Drafts");
            string file = Path.Combine(home, "large.bin");
            File.WriteAllBytes(file, new byte[2 * 1024 * 1024]);

            mail.Attachments.Add(file);
            Assert.Equal(1, mail.Attachments.Count);
            mail.Close(Outlook.OlInspectorClose.olDiscard);
            Assert.False(module.OutlookApp.ActiveInspector()?.CurrentItem == mail, "the compose window stayed open");
        }

        /// <summary>
        /// The label menu comes from the classification file beside the add-in, chosen by the sender account's server.
        /// Picking a label stops at AddinModule.StartSendWithCryptshare, whose body names the compose pane's WPF types (Mono
        /// cannot compile it); the send-time rules (header, subject, lists, category) run only with that pane (SendButtonPressed).
        /// A preselection that names no label selects the first. The server is one on this machine that is not there.
        /// </summary>
        [Theory]
        [InlineData("internal", "Internal", 6)]
        [InlineData("withdrawn", "Public", 12)]
        public void ComposeMailGetsTheLabelsOfItsAccountsServerPreselected(string preselectionId, string label, int colorId)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(AddinModule).Assembly.Location), "CS4OutlookEmailClassifications.xml");
            var session = (Outlook.NameSpaceClass)new Outlook.Application().Session;
            string sender = session.Accounts.Count > 0 ? session.Accounts[1].SmtpAddress : session.AddAccount("Classifier", "classifier@example.com").SmtpAddress;
            UserConfig("<UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly><UserAccounts><AccountSettingsObj><EMailAddress>" + sender
                + "</EMailAddress><ServerUrl>http://127.0.0.1:9</ServerUrl></AccountSettingsObj></UserAccounts>");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configurationfiles", "CS4OutlookEmailClassifications.xml"))
                .Replace("https://transfer.example.com/", "http://127.0.0.1:9/").Replace("<PreselectionId>internal<", "<PreselectionId>" + preselectionId + "<"));
            try
            {
                AddinModule module = Start();
                var mail = (Outlook.MailItem)module.OutlookApp.CreateItem(Outlook.OlItemType.olMailItem);
                mail.Display();
                // the new-inspector handler ends by releasing the mail (no COM object here), after its work
                Assert.Throws<ArgumentException>(() => AddinModuleEvents.Instance.adxOutlookEvents.RaiseNewInspector(module.OutlookApp.ActiveInspector(), "Drafts"));

                var menu = module.adxRibbonMenu_EmailClassification;
                Assert.True(menu.Enabled);
                Assert.Equal(label, menu.ScreenTip);
                Assert.Equal(colorId, menu.Image);
                menu.PerformCreate();
                Assert.Equal(new[] { "Public", "Internal", "Confidential" }, menu.Controls.OfType<ADXRibbonButton>().Select(b => b.Caption));
                mail.Close(Outlook.OlInspectorClose.olDiscard);
            }
            finally
            {
                File.Delete(file);
                PersistentDataModelEmailClassification.Instance.IsClassificationFeatureActive = false;
            }
        }
    }
}
