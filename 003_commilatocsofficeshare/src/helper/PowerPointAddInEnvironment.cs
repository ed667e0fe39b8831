/*
 * PowerPoint implementation of AddInEnvironment, parallel to the Excel one. It appends the active
 * presentation's name to the given folder, adds .pptx when the name lacks an extension, saves a
 * copy in the default format and carries the original's read-only flag over to the copy. Failures
 * are logged and reported as false.
 */
using Microsoft.Office.Core;
using NLog;
using System;

namespace com.milato.csofficeshare.helper
{
    class PowerPointAddInEnvironment : AddInEnvironment
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /* The file extension that determines files of this type. */
        private const string FILE_SUFFIX = "pptx";

        internal override string GetPreferredSuffix()
        {
            log.Info("Return file suffix: {0}", FILE_SUFFIX);
            return FILE_SUFFIX;
        }

        /// <summary>
        /// On return, filePath holds the full path; for example, folder C:\T\ plus presentation
        /// Deck gives C:\T\Deck.pptx. The caller uses it only when true is returned.
        /// </summary>
        internal override bool SaveCopyOfCurrentDocument(ref string filePath)
        {
            try
            {
                log.Info("Start to save copy of current document...");

                //1. add filename to path
                filePath += AddinModule.CurrentInstance.PowerPointApp.ActivePresentation.Name;

                //check if FileName includes Suffix, otherwise add Suffix
                if (String.IsNullOrEmpty(System.IO.Path.GetExtension(filePath)))
                    filePath = filePath + ".pptx";

                log.Trace("Save path: {0}", filePath);
                //2. Get Original path
                string toCopyFromFilePath = helper.FileHelper.GetOriginalDocumentPath(AddinModule.CurrentInstance.PowerPointApp.ActivePresentation.Path, AddinModule.CurrentInstance.PowerPointApp.ActivePresentation.Name, FILE_SUFFIX);
                log.Trace("Original path: {0}", toCopyFromFilePath);

                AddinModule.CurrentInstance.PowerPointApp.ActivePresentation.SaveCopyAs(filePath, Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                FileHelper.CopyReadOnlyFileAttribute(toCopyFromFilePath, filePath);
                log.Trace("Save copy of current document is finished.");
                return true;

            }
            catch (Exception e)
            {
                log.Error(e, "Failed to save copy of current document!");
                return false;
            }
        }

        internal override int ApplicationLanguageId()
        {
            return AddinModule.CurrentInstance.PowerPointApp.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
        }
    }
}
