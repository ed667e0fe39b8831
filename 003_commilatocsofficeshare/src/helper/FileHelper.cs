using com.milato.csofficeshare.helper;
using NLog;
using System;
using System.IO;

namespace com.milato.csofficeshare.helper
{
    internal static class FileHelper
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies only the read-only flag from the original file to the copy. Every failure,
        /// including null or empty paths and missing files, is logged as a warning and swallowed,
        /// so a copy is never rejected because of this step.
        /// </summary>
        internal static void CopyReadOnlyFileAttribute(string fromFilePath, string toFilePath)
        {
            try
            {
                fromFilePath.AsRequiredAndNotEmpty("fromFilePath");
                toFilePath.AsRequiredAndNotEmpty("toFilePath");

                if (!File.Exists(fromFilePath)) throw new FileNotFoundException($"The path fromFilePath contains does not point to a existing file ({fromFilePath}).");
                if (!File.Exists(toFilePath)) throw new FileNotFoundException($"The path toFilePath contains does not point to a existing file ({toFilePath}).");

                FileAttributes attributes = File.GetAttributes(fromFilePath);

                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Replaces all attributes of the target with ReadOnly alone rather than adding
                    // the flag to the existing ones.
                    File.SetAttributes(toFilePath, FileAttributes.ReadOnly);
                    log.Trace("The original file {0} with filepath {1} is read only. Copied attribute to file {2}.", Path.GetFileName(fromFilePath), fromFilePath, toFilePath);
                }
            } catch (Exception e) {
                log.Warn(e, "Something went wrong when trying to reapply the 'Read only' flag.");
            }
        }

        /// <summary>
        /// Returns the absolut path to the original document by adding the file suffix if the file extension is missing.
        /// </summary>
        /// <param name="filePath">The folder of the original document</param>
        /// <param name="fileName">The name of the original document</param>
        /// <param name="fileSuffix">The file extension.</param>
        /// <returns>The absolut path including the file extension as string.</returns>
        internal static string GetOriginalDocumentPath(string filePath, string fileName, string fileSuffix)
        {
            // Example: "C:\Docs", "Report", "docx" gives "C:\Docs\Report.docx"; "Report.docx" is
            // kept unchanged. An empty filePath yields a path starting with the separator.
            string toOriginalFileWithExtension = filePath + Path.DirectorySeparatorChar + fileName;
            //check if FileName includes Suffix, otherwise add Suffix
            if (String.IsNullOrEmpty(Path.GetExtension(toOriginalFileWithExtension)))
                toOriginalFileWithExtension = toOriginalFileWithExtension + "." + fileSuffix;
            return toOriginalFileWithExtension;
        }
    }
}
