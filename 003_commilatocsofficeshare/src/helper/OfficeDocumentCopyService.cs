/*
 * Copies the document open in the host application into a folder and returns the copy's full path,
 * or an empty string if saving fails. Without a target path it uses a fresh subfolder under the
 * temp directory stored in DynamicModel. The host-specific AddInEnvironment then appends the
 * document name and writes the file.
 */
using com.milato.csofficeshare.helper;
using NLog;
using System;

namespace com.milato.csofficeshare.helper
{
    class OfficeDocumentCopyService
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        internal static string CopyOfficeDocument(String targetPath = null)
        {
            log.Trace("CopyOfficeDocument START");
            AddInEnvironment env = AddInEnvironment.CurrentEnvironment;
            log.Info("Current environment: {0}", env.GetType().ToString());
            String filePath = "";
            // The default subfolder name is the GUID string's hash code, which may be negative,
            // such as -1234567. A given targetPath must end with a separator, because the document
            // name is appended to it directly.
            if (String.IsNullOrEmpty(targetPath))
                //no filePath defined, write file to TEMP directory
                filePath = model.DynamicModel.TempDirectory + Guid.NewGuid().ToString().GetHashCode().ToString() + "\\";
            else
                //external path defined
                filePath = targetPath;

            log.Info("Absolut file pointer: {0}", filePath);

            //create folder in temp directory
            controllers.ControllerSystemIOStatic.CreateFolderStructure(filePath);

            log.Trace("CopyOfficeDocument STOP");

            return env.SaveCopyOfCurrentDocument(ref filePath) ? filePath : "";

        }
    }
}
