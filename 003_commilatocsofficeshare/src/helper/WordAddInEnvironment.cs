using Microsoft.Office.Core;
using NLog;
using System;
using System.Diagnostics;
using System.IO;

namespace com.milato.csofficeshare.helper
{
    class WordAddInEnvironment : AddInEnvironment
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /* The file extension that determines files of this type. */
        private const string FILE_SUFFIX = "docx";

        internal override string GetPreferredSuffix()
        {
            log.Info("Return file suffix: {0}", FILE_SUFFIX);
            return FILE_SUFFIX;
        }

        /* Save a copy of the curent open document. */
        internal override bool SaveCopyOfCurrentDocument(ref String filePath)
        {
            try
            {
                log.Info("Start to save copy of current document...");

                // If document is not saved, we need to ask to save it first.
                bool saved = AddinModule.CurrentInstance.WordApp.ActiveDocument.Saved;

                if (!saved)
                {
                    ShowSaveAsDialog();

                }

                //1. add filename to path
                filePath += AddinModule.CurrentInstance.WordApp.ActiveDocument.Name;

                //check if FileName includes Suffix, otherwise add Suffix
                if (String.IsNullOrEmpty(System.IO.Path.GetExtension(filePath)))
                    filePath = filePath + ".docx";

                // Example: folder "C:\T\" plus name "Doc1" gives "C:\T\Doc1.docx".
                log.Trace("Save path: {0}", filePath);
                //2. Get Original path
                string toCopyFromFilePath = helper.FileHelper.GetOriginalDocumentPath(AddinModule.CurrentInstance.WordApp.ActiveDocument.Path, AddinModule.CurrentInstance.WordApp.ActiveDocument.Name, FILE_SUFFIX);
                log.Trace("Original path: {0}", toCopyFromFilePath);


                /* try by using 'saveas' functionality. This works also proper with encrypted documents,
                 * because Word did not try to encrypt the document again 
                 */
                AddinModule.CurrentInstance.WordApp.ActiveDocument.SaveAs2(filePath);
                // SaveAs2 rebinds the open document to the copy's path, so later edits go to the
                // copy, not the original. The original path was captured before this call for that
                // reason.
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

        /// <summary>
        /// Shows Word's built-in Save As dialog. Display only shows the dialog, so saving under the
        /// chosen name is done explicitly here. Errors are reported to the user in a message box
        /// and not rethrown.
        /// </summary>
        internal void ShowSaveAsDialog()
        {
            try
            {
                Microsoft.Office.Interop.Word.Dialog dialog = AddinModule.CurrentInstance.WordApp.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogFileSaveAs];

                object zeroDialogBox = Type.Missing;
                // Display returns -1 for the Save button and 0 for Cancel; other values are
                // ignored.
                int status = dialog.Display(ref zeroDialogBox);
                object dialogObject = dialog;

                switch (status)
                {
                    case -1:
                        //if user clicks SAVE button
                        object name = dialogObject.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, dialogObject, null);
                        AddinModule.CurrentInstance.WordApp.ActiveDocument.SaveAs2(name);
                        break;
                    case 0:
                        //if user clicks CANCEL button
                        break;
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("WordApp or the document is not accessible.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        internal override int ApplicationLanguageId()
        {
            return AddinModule.CurrentInstance.WordApp.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
        }

    }
}
