/*
 * Is the Office add-in for Word, Excel and PowerPoint. Its backstage holds a Share button and two
 * groups, each with two label lines and a Send securely button. Both send buttons are wired to one
 * handler. Start-up work is handed to the shared controller once the host reports startup
 * complete. COM registration and unregistration are passed straight to the framework.
 */
using AddinExpress.MSO;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace com.milato.csofficeshare
{
    /// <summary>
    /// This class represents the Word, Excel and PowerPoint add-in.
    /// </summary>
    [Guid("4C121839-E045-40F6-A1A7-BC3A3E7DE4CC"),
    ProgId("com.milato.csofficeshare.AddinModule")]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>Part 004, started from the add-in's folder with the copy and the clean-up flag.</summary>
        private const string SHARE_EXE = "com.milato.csshareexe.exe";

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This container owns every backstage control created in InitializeComponent. GetContainer
        /// creates it on demand if it is still null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Backstage
        internal ADXBackstageButton adxBackstageTaskFormGroup_Button;
        internal ADXBackstageLabelControl adxBackstageLabelControl1_bulletPointOne;
        internal ADXBackstageLabelControl adxBackstageLabelControl1_bulletPointTwo;
        internal ADXBackstageRegularButton adxBackstageRegularButton1_sendWithSyvario;
        internal ADXBackstageLabelControl adxBackstageLabelControl2_bulletPointOne;
        internal ADXBackstageLabelControl adxBackstageLabelControl2_bulletPointTwo;
        internal ADXBackstageRegularButton adxBackstageRegularButton2_sendWithSyvario;
        #endregion

        public AddinModule()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the instance of the add-in itself.
        /// </summary>
        public static new AddinModule CurrentInstance
        {
            // Null when the framework's current module is not this class.
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        /// <summary>
        /// The hosting application; null under the other hosts.
        /// </summary>
        public Microsoft.Office.Interop.Word._Application WordApp
        {
            get { return HostApplication as Microsoft.Office.Interop.Word._Application; }
        }

        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            get { return HostApplication as Microsoft.Office.Interop.Excel._Application; }
        }

        public Microsoft.Office.Interop.PowerPoint._Application PowerPointApp
        {
            get { return HostApplication as Microsoft.Office.Interop.PowerPoint._Application; }
        }

        /// <summary>
        /// An in-process add-in has the bitness of its host.
        /// </summary>
        internal string HostBitness
        {
            get { return Environment.Is64BitProcess ? "64-bit" : "32-bit"; }
        }

        /// <summary>
        /// Intialize add-in elements. The captions are the English defaults; the start-up sets
        /// them in the host's language.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxBackstageTaskFormGroup_Button = new ADXBackstageButton(this.components);
            this.adxBackstageLabelControl1_bulletPointOne = new ADXBackstageLabelControl(this.components);
            this.adxBackstageLabelControl1_bulletPointTwo = new ADXBackstageLabelControl(this.components);
            this.adxBackstageRegularButton1_sendWithSyvario = new ADXBackstageRegularButton(this.components);
            this.adxBackstageLabelControl2_bulletPointOne = new ADXBackstageLabelControl(this.components);
            this.adxBackstageLabelControl2_bulletPointTwo = new ADXBackstageLabelControl(this.components);
            this.adxBackstageRegularButton2_sendWithSyvario = new ADXBackstageRegularButton(this.components);
            #region Backstage
            this.adxBackstageTaskFormGroup_Button.Caption = "Share";
            this.adxBackstageTaskFormGroup_Button.Id = "adxBackstageTaskFormGroup_Button";
            this.adxBackstageLabelControl1_bulletPointOne.Caption = "Sends a copy of this document as a secure transfer.";
            this.adxBackstageLabelControl1_bulletPointOne.Id = "adxBackstageLabelControl1_bulletPointOne";
            this.adxBackstageLabelControl1_bulletPointTwo.Caption = "The copy opens in a new mail in Outlook.";
            this.adxBackstageLabelControl1_bulletPointTwo.Id = "adxBackstageLabelControl1_bulletPointTwo";
            this.adxBackstageRegularButton1_sendWithSyvario.Caption = "Send securely";
            this.adxBackstageRegularButton1_sendWithSyvario.Id = "adxBackstageRegularButton1_sendWithSyvario";
            this.adxBackstageRegularButton1_sendWithSyvario.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxBackstageRegularButton_sendWithSyvario_OnClick);
            this.adxBackstageLabelControl2_bulletPointOne.Caption = "Sends a copy of this document as a secure transfer.";
            this.adxBackstageLabelControl2_bulletPointOne.Id = "adxBackstageLabelControl2_bulletPointOne";
            this.adxBackstageLabelControl2_bulletPointTwo.Caption = "The copy opens in a new mail in Outlook.";
            this.adxBackstageLabelControl2_bulletPointTwo.Id = "adxBackstageLabelControl2_bulletPointTwo";
            this.adxBackstageRegularButton2_sendWithSyvario.Caption = "Send securely";
            this.adxBackstageRegularButton2_sendWithSyvario.Id = "adxBackstageRegularButton2_sendWithSyvario";
            this.adxBackstageRegularButton2_sendWithSyvario.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxBackstageRegularButton_sendWithSyvario_OnClick);
            #endregion
            // 
            // AddinModule
            // 
            this.AddinName = "OfficeShare";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaWord | AddinExpress.MSO.ADXOfficeHostApp.ohaExcel | AddinExpress.MSO.ADXOfficeHostApp.ohaPowerPoint;
            this.AddinStartupComplete += new System.EventHandler(this.AddinModule_AddinStartupComplete);
        }

        /// <summary>
        /// Gives the framework the container of the add-in's controls, creating an empty one first
        /// if none exists yet.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// Runs when the assembly is registered for COM; all the registration work is left to
        /// ADXRegister, with the same pattern for unregistration below.
        /// </summary>
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Runs once the host has loaded the add-in and its controls exist.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            controllers.ControllerSystemIOStatic.AddInStatup();
        }

        /// <summary>
        /// Copies the open document into the temp folder and hands the copy to part 004, which
        /// opens the new mail; "true" lets it mark the folder for clean-up. 004 is not waited for:
        /// it may wait for Outlook to start.
        /// </summary>
        private void adxBackstageRegularButton_sendWithSyvario_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                string copy = helper.OfficeDocumentCopyService.CopyOfficeDocument();
                // An empty path means the copy failed; the reason is already logged.
                if (String.IsNullOrEmpty(copy))
                {
                    log.Warn("No copy of the document was saved, nothing is sent.");
                    return;
                }
                // The share executable is expected next to the add-in's own assembly.
                string shareExe = Path.Combine(controllers.ControllerSystemIOStatic.GetAssemblyDirectory, SHARE_EXE);
                log.Info("Start {0} with {1}", shareExe, copy);
                // The copy's path is quoted, so a path with spaces stays one argument; "true" is
                // passed as the second argument.
                Process.Start(shareExe, "\"" + copy + "\" true");
            }
            catch (Exception exc)
            {
                // Any failure, including a missing executable that makes Process.Start throw, is
                // only logged, so the exception never reaches the host.
                log.Error(exc, "Failed to send the document!");
            }
        }
    }
}
