using System;
using System.Globalization;
using System.IO;
using System.Threading;
using AddinExpress.MSO;
using com.milato.cs4outlook;
using com.milato.cs4outlook.models.main;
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

        /// <summary>Writes the user settings file the add-in reads at start-up (elements of PersistentDataModelUserSettings).</summary>
        private void UserConfig(string elements)
        {
            Directory.CreateDirectory(AppData);
            File.WriteAllText(Path.Combine(AppData, "CS4OutlookUserConfig.xml"),
                "<?xml version=\"1.0\"?><PersistentDataModelUserSettings><LastTransferManagerView>-1</LastTransferManagerView>" + elements + "</PersistentDataModelUserSettings>");
        }

        /// <summary>
        /// Loads the add-in into the Outlook stand-in and raises Outlook's start-up, until the add-in says it is done.
        /// Under Mono the module's constructor stops after InitializeComponent, at the list of VerificationService
        /// (a class with a WPF field: no PresentationCore here); the module object it made, with all its controls and
        /// events, is carried on with, as the host would have.
        /// </summary>
        private static AddinModule Start()
        {
            var outlook = new Outlook.Application();
            // With a main window the start-up's worker ends by releasing the explorer, which refuses the
            // stand-in's object (no COM object) on a pool thread: that would end the test process.
            Outlook.ApplicationClass.Windowless = true;
            var stop = Assert.ThrowsAny<Exception>(() => ADXAddinModule.Load(typeof(AddinModule).Assembly.Location, outlook, ADXOfficeHostApp.ohaOutlook, 16));
            Assert.Contains("PresentationCore", stop.ToString());
            var module = AddinModule.CurrentInstance;
            typeof(ADXAddinModule).GetProperty("HostApplication").SetValue(module, outlook);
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
        public void J28_LanguageFilesAreCopiedRenewedByTimestampAndRegistered()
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
        public void J30_RibbonShowsTheFullGroupAndHidesWhatTheSettingsHide()
        {
            UserConfig("<UseDefaultEmailAccountOnly>true</UseDefaultEmailAccountOnly><UseSimplifiedRibbonButtons>false</UseSimplifiedRibbonButtons><HideMakeAWishButton>true</HideMakeAWishButton>");
            AddinModule module = Start();

            Assert.True(module.adxRibbonButton_CryptshareSettings.Enabled);
            Assert.True(module.adxRibbonButton_CryptshareTransferManager.Enabled);
            Assert.False(module.adxRibbonButton_MakeAWish.Visible);
            Assert.False(module.adxRibbonButton_MakeAWish.Enabled);
        }
    }
}
