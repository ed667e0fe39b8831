using Microsoft.Office.Core;
using NLog;
using System;

namespace com.milato.csofficeshare.helper
{
    abstract class AddInEnvironment
    {
        private static AddInEnvironment _currentEnvironment = null;
        private static Logger log = LogManager.GetCurrentClassLogger();

        /* Return the current enironment */
        internal static AddInEnvironment CurrentEnvironment
        {
            get
            {
                // Built lazily on first access and cached for the process; the host application is
                // fixed for the add-in's lifetime, so the environment is never rebuilt.
                if (_currentEnvironment == null)
                    _currentEnvironment = CreateAddInEnvironment(AddinModule.CurrentInstance.HostApplication);
                return _currentEnvironment;
            }
        }

        /* The factory method for add in environments. */
        internal static AddInEnvironment CreateAddInEnvironment(object hostApplication)
        {
            // Type patterns on the COM host object pick the concrete environment; any other host
            // throws, which reaches callers of CurrentEnvironment as an exception.
            switch (hostApplication)
            {
                case Microsoft.Office.Interop.Word.Application _:
                    log.Debug("Detected application WORD");
                    return new WordAddInEnvironment();
                case Microsoft.Office.Interop.Excel.Application _:
                    log.Debug("Detected application EXCEL");
                    return new ExcelAddInEnvironment();
                case Microsoft.Office.Interop.PowerPoint.Application _:
                        log.Debug("Detected application POWERPOINT");
                    return new PowerPointAddInEnvironment();
                default:
                    throw new NotImplementedException("Unknown host application.");
            }
        }

        /*  1. Get file extension for current document 
         *  2. Save a copy of current document 
         */
        /* Return the preferred suffix for the currently open file */
        internal abstract String GetPreferredSuffix();

        /*  Save a copy of the currently open document.-
         *  @param the path without the file suffix
         *  @return success 
         * 
         */
        internal abstract Boolean SaveCopyOfCurrentDocument(ref String filePath);

        /// <summary>
        /// Returns the host's UI language id, looked up in LanguageIdHash to choose a culture name.
        /// </summary>
        internal abstract int ApplicationLanguageId();
    }
}
