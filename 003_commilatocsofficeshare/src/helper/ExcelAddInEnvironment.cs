/*
 * Excel implementation of AddInEnvironment: it copies the active workbook into a caller-given
 * folder and reports Excel's UI language id. SaveCopyOfCurrentDocument appends the workbook name
 * to the folder path and adds .xlsx when the name has no extension. It then writes the copy with
 * SaveCopyAs and mirrors the original file's read-only flag onto the copy through FileHelper.
 */
using Microsoft.Office.Core;
using System;
using System.IO;
using NLog;

namespace com.milato.csofficeshare.helper
{
    class ExcelAddInEnvironment : AddInEnvironment
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /* The file extension that determines files of this type. */
        private const string FILE_SUFFIX = "xlsx";

        internal override string GetPreferredSuffix()
        {
            log.Info("Return file suffix: {0}", FILE_SUFFIX);
            return FILE_SUFFIX;
        }

        /// <summary>
        /// filePath must be a folder path ending in a separator. On success it holds the full copy
        /// path; for example, folder C:\T\ with workbook Sales becomes C:\T\Sales.xlsx.
        /// </summary>
        internal override bool SaveCopyOfCurrentDocument(ref string filePath)
        {
            try
            {
                log.Info("Start to save copy of current document...");

                //1. add filename to path
                filePath += AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.Name;

                //check if FileName includes Suffix, otherwise add Suffix
                if (String.IsNullOrEmpty(System.IO.Path.GetExtension(filePath)))
                    filePath = filePath + ".xlsx";

                log.Trace("Save path: {0}", filePath);
                //2. Get Original path
                string toCopyFromFilePath = helper.FileHelper.GetOriginalDocumentPath(AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.Path, AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.Name, FILE_SUFFIX);
                log.Trace("Original path: {0}", toCopyFromFilePath);

                //3. Save copy
                AddinModule.CurrentInstance.ExcelApp.ActiveWorkbook.SaveCopyAs(filePath);
                // FileHelper logs and swallows its own failures, so a workbook with no file on
                // disk still yields true here.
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
            return AddinModule.CurrentInstance.ExcelApp.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
        }
    }
}
