/*
 * Parses command-line arguments into a cleanup flag and a list of file paths, then drives Outlook
 * through COM to build a mail for those paths. The flag lives in a static field that
 * ProcessArguments writes and CreateMail reads, so parsing must come first. CreateMail either
 * attaches to a running Outlook or starts one hidden and logs on. It then saves a new mail item to
 * get its EntryID, optionally drops a hidden marker file, stores the paths in a user property and
 * displays the mail. COM references are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;
using Microsoft.Office.Interop.Outlook;

namespace com.milato.csshareexe.controllers
{
    public class Controller
    {
        #region PRIVATE MEMBERS

        private static Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by ProcessArguments and read by CreateMail to decide whether the marker file is
        /// written.
        /// </summary>
        private static bool _cleanUp = false;
        /// <summary>
        /// The marker file name is this prefix followed directly by the mail's EntryID.
        /// </summary>
        internal const string ENTRYID_MAPPING_PREFIX = "#CS4O#";

        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// pathList[0] is read only when _cleanUp is true, and that happens only on the
        /// multi-argument path of ProcessArguments, which also throws when no path was collected.
        /// </summary>
        internal static void CreateMail(List<String> pathList)
        {
            log.Trace("CreateMail START");

            Microsoft.Office.Interop.Outlook.Application outlookApplicationObject = null;
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;
            Microsoft.Office.Interop.Outlook.UserProperty customProps = null;

            try
            {
                outlookApplicationObject = GetOutlookApplicationObject();

                if (outlookApplicationObject != null)
                {
                    mailItem = outlookApplicationObject.CreateItem(OlItemType.olMailItem) as MailItem;

                    if (mailItem != null)
                    { 
                        // The save has to come before the marker file, because the marker's file
                        // name embeds the EntryID.
                        mailItem.Save(); // get entry id

                        // Example: a first path of C:\tmp\a.txt gives the folder C:\tmp\ and the
                        // marker C:\tmp\#CS4O#<EntryID>.
                        if (_cleanUp)
                            SaveMappingIdIntoTmpFolder(Path.GetDirectoryName(pathList[0]) + "\\", mailItem.EntryID);

                        customProps = mailItem.UserProperties.Add("CS4OPROPS", OlUserPropertyType.olText, false, 1);
                        foreach (string path in pathList)
                        {
                            // Each path is appended followed by a semicolon, so the paths a and b
                            // end up as a;b; with a trailing separator.
                            customProps.Value += path + ";";
                        }
                        log.Info("Added USERPROPS to mail item: {0}", customProps.Value.ToString());
                        mailItem.Display();
                    }
                }
                else
                    throw new System.Exception("Outlook application was not found.");
            }
            finally
            {
                // These run even when an exception escapes, and they release in the reverse order
                // of acquisition.
                if (customProps != null) // must clean up
                    Marshal.ReleaseComObject(customProps);

                if (mailItem != null)
                    Marshal.ReleaseComObject(mailItem);

                if (outlookApplicationObject != null)
                    Marshal.ReleaseComObject(outlookApplicationObject);
            }

            log.Trace("CreateMail STOP");
        }

        /// <summary>
        /// Any argument that Convert.ToBoolean accepts, such as true or FALSE, sets the flag, and
        /// every other non-empty argument is treated as a file or folder path. For example,
        /// {"true", "C:\docs"} gives true plus the files in C:\docs. With several arguments the
        /// last boolean wins.
        /// </summary>
        internal static Tuple<bool, List<String>> ProcessArguments(string[] args)
        {
            log.Trace("ProcessArguments START");
            List<String> pathList = new List<string>();
            if (args.Length == 0)
                throw new ArgumentException("No arguments were found.");
            if (args.Length > 1)
            {
                foreach (String arg in args)
                {
                    try
                    {
                        // The exception thrown by a failed conversion is what routes an argument
                        // into the path branch.
                        _cleanUp = Convert.ToBoolean(arg);
                    }
                    catch
                    {
                        if (!String.IsNullOrEmpty(arg))
                        {
                            pathList.AddRange(AddFilePathOrFolderContent(arg));
                            log.Info("Result list add item: {0}", arg);
                        }
                    }
                }
                // Paths that did not resolve add nothing, so arguments made up only of booleans or
                // of unreadable paths end here.
                if (pathList.Count <= 0)
                    throw new ArgumentException("Empty strings will are no valid arguments.");
            }
            else
            {
                try
                {
                    // A single argument that parses as a boolean falls through to the throw below,
                    // because no path was given.
                    _cleanUp = Convert.ToBoolean(args[0]);
                }
                catch (System.Exception)
                {
                    _cleanUp = false;
                    if (!String.IsNullOrEmpty(args[0]))
                    {
                        pathList.AddRange(AddFilePathOrFolderContent(args[0]));
                        log.Info("Result list add item: {0}", args[0]);
                    }
                    // This returns even when the path resolved to no files, so the list can be
                    // empty here.
                    return new Tuple<bool, List<string>>(_cleanUp, pathList);
                }
                throw new ArgumentException("Path argument or overwrite argument is missing.");
            }
            log.Info("Cleanup result: {0}", _cleanUp);
            log.Trace("ProcessArguments STOP");
            return new Tuple<bool, List<string>>(_cleanUp, pathList);
        }


        /// <summary>
        /// If an OUTLOOK process exists but the running instance cannot be fetched, the code still
        /// launches Outlook again and creates a new Application object.
        /// </summary>
        internal static Microsoft.Office.Interop.Outlook.Application GetOutlookApplicationObject()
        {
            log.Trace("GetOutlookApplicationObject START");

            Application outlookApplicationObject = null;
            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace;

            if (Process.GetProcessesByName("OUTLOOK").Any())
            {
                try
                {// try to get the object of the already running outlook application
                    outlookApplicationObject = Marshal.GetActiveObject("Outlook.Application") as Application;

                    return outlookApplicationObject;
                }
                catch (System.Exception) { } // nothing to do
            }

            StartOutlook();

            // create the object if it could not be gotten before 
            outlookApplicationObject = new Application();
            outlookNamespace = outlookApplicationObject.GetNamespace("MAPI");
            // Logs on with an empty profile and password, leaving the remaining options at their
            // defaults.
            outlookNamespace.Logon(string.Empty, string.Empty, Type.Missing, Type.Missing);
            outlookNamespace = null;

            log.Trace("GetOutlookApplicationObject STOP");

            return outlookApplicationObject;
        }

        /// <summary>
        /// tempPath is concatenated directly with the file name, so it must already end with a
        /// separator. The existing file is left untouched, and the path is returned either way.
        /// </summary>
        internal static string SaveMappingIdIntoTmpFolder(string tempPath, string entryId)
        {
            log.Trace("SaveMappingIdIntoTmpFolder START");

            string filePath = tempPath + ENTRYID_MAPPING_PREFIX + entryId;
            string foldderPath = tempPath;
            if (!Directory.Exists(foldderPath))
            {
                Directory.CreateDirectory(foldderPath);
                log.Info("Create directory: {0}", foldderPath);
            }
            if (!File.Exists(filePath))
            {
                log.Info("Create file START: {0}", filePath);
                // The file stays empty, because only its name carries the EntryID.
                FileStream fs = File.Create(filePath);
                File.SetAttributes(filePath, FileAttributes.Hidden);
                fs.Close();
                log.Info("Create file STOP");   
            }

            log.Trace("SaveMappingIdIntoTmpFolder STOP");

            return filePath;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// A folder expands to its top-level files only. A missing or inaccessible path is logged
        /// as a warning and yields an empty list.
        /// </summary>
        private static List<String> AddFilePathOrFolderContent(string input)
        {
            List<String> filePathList = new List<String>();
            try
            {
                FileAttributes attr = File.GetAttributes(input);

                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    string[] fileList = Directory.GetFiles(input);
                    filePathList.AddRange(fileList);
                }
                else
                {
                    filePathList.Add(input);
                }
            }
            catch (System.Exception e)
            {
                log.Warn(e, "Add File Path Or Folder Content Exception");
                // something went wrong do nothing
            }

            return filePathList;
        }

        /// <summary>
        /// Polls every 500 ms until a process named OUTLOOK appears, with no upper bound on the
        /// wait.
        /// </summary>
        private static void StartOutlook()
        {
            log.Trace("StartOutlook START");

            // create the process by which outlook is started
            var startInfo = new ProcessStartInfo("Outlook.exe")
            {
                WindowStyle = ProcessWindowStyle.Hidden
            };
            Process.Start(startInfo);

            // wait until outlook has started
            while (!Process.GetProcessesByName("OUTLOOK").Any())
                Thread.Sleep(500);

            log.Trace("StartOutlook STOP");
        }

        #endregion
    }
}
