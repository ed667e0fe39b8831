/*
 * Entry point that writes a diagnostic log header, turns the command-line arguments into a list of
 * file paths and opens a new Outlook mail carrying them. Any exception from parsing or from
 * Outlook automation is shown to the user in a message box with its stack trace and then logged,
 * so the process ends normally instead of crashing.
 */
using NLog;
using System;
using System.Windows.Forms;
using com.milato.csshareexe.controllers;
using com.milato.csshareexe.helper;

namespace com.milato.csshareexe
{
    class Program
    {
        #region PRIVATE MEMBERS

        private static Logger log = LogManager.GetCurrentClassLogger();
        
        #endregion
        
        #region PRIVATE METHODS

        static void Main(string[] args)
        {
            LogHelper.WriteLogHeader(log);
            
            log.Trace("Main START");
            try
            {
                // Only the path list is passed on, because CreateMail reads the cleanup flag from
                // the static field that ProcessArguments sets, so these two calls must stay in
                // this order.
                var outlookMailContent = Controller.ProcessArguments(args);
                Controller.CreateMail(outlookMailContent.Item2);
            }
            catch (ArgumentException ae)
            {
                // COMException and ArgumentException both derive from Exception, so these specific
                // handlers must stay ahead of the general one or they would never run.
                MessageBox.Show(ae.Message + "\n\n" +  ae.StackTrace, "ARGUMENT EXCEPTION");
                log.Error(ae, "Exe Argument Exception");
            }
            catch (System.Runtime.InteropServices.COMException coe)
            {
                MessageBox.Show(coe.Message + "\n\n" + coe.StackTrace, "COM EXCEPTION");
                log.Error(coe, "Exe Com Exception");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace, "EXCEPTION");
                log.Error(ex, "Exe Exception");
            }


            log.Trace("Main STOP");
        }

        #endregion
    }
}
