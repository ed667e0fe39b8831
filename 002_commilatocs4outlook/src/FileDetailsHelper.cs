/*
 * Sums file sizes on disk, either for every file under a directory tree or for a given list of
 * paths, and turns a byte count into text with a unit. Both summing methods catch any exception,
 * log it, and return the total reached before the failure, which is 0 if it failed before the
 * first file.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace com.milato.cs4outlook
{
    internal class FileDetailsHelper
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        public static long GetDirectorySize(string path)
        {
            // 1. Get Directory size
            long size = 0;

            log.Trace("Get directory size for " + path);
            try
            {
                // "*.*" with AllDirectories returns every file in the whole subtree, so nested
                // folders count toward the total.
                string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);

                foreach (var filePath in files)
                {
                    FileInfo f = new FileInfo(filePath);
                    size += f.Length;
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to get directory size!");
            }

            return size;
        }

        public static long GetFileSize(List<string> filePaths)
        {
            // 1. Get file size
            long size = 0;

            log.Trace("Get file size...");
            try
            {
                // A null list makes the foreach throw; the catch below logs it and the method
                // returns 0.
                foreach (var filePath in filePaths)
                {
                    FileInfo f = new FileInfo(filePath);
                    size += f.Length;
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed to get file size!");
            }

            return size;
        }

        public static string GetFileSizeAsStringWithUnit(double size)
        {
            // Example: 512 gives "0.50 KB" and 5,242,880 gives "5.00 MB". The MB limit, 999 * 1024
            // * 1024 = 1,047,527,424, still fits in int arithmetic. Anything larger is shown in
            // GB.
            if (size <= 1024)
                return string.Format("{0} KB", (size / 1024.0).ToString("0.00"));
            else if (size <= (999 * 1024 * 1024))
                return string.Format("{0} MB", (size / 1024.0 / 1024.0).ToString("0.00"));
            else
                return string.Format("{0} GB", (size / 1024.0 / 1024.0 / 1024.0).ToString("0.00"));
        }

    }
}
