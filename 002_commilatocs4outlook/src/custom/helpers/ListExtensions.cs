/*
 * Extension helpers for string lists and attachment collections: lowercasing, joining into a
 * delimiter-separated string and a null-or-empty test. Both join methods write the delimiter after
 * every element, the last one included.
 */
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace com.milato.cs4outlook.custom.helpers
{
    public static class ListExtensions
    {
        static private Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns a new list and leaves the source unchanged; a null entry throws when lowercased.
        /// </summary>
        public static List<string> ToLower(this List<string> list)
        {
            log.Trace("Converting list content to lower case...");
            return list.ConvertAll(entry => entry.ToLower());
        }

        public static String ToDelimitedString(this List<string> list, string delimiter)
        {
            log.Trace("Converting list to string with delimiter...");

            Args.AsRequired(list, nameof(list));
            Args.AsRequired(delimiter, nameof(delimiter));

            StringBuilder result = new StringBuilder();

            // Joining [a, b] with ',' yields 'a,b,', and an empty list yields an empty string.
            foreach (string element in list)
            {
                log.Trace($"Appending {element}{delimiter}...");
                result.Append(element);
                result.Append(delimiter);
            }

            return result.ToString();
        }

        public static String GetDelimitedList(this ObservableCollection<AttachmentObj> list, char delimited)
        {
            log.Trace("Converting list to string with delimiter...");

            StringBuilder result = new StringBuilder();

            foreach (var element in list)
            {
                log.Trace($"Appending {element}{delimited}...");
                // Each attachment contributes its FilePath, so two attachments joined with ';'
                // give 'path1;path2;'.
                result.Append(element.FilePath + delimited);
            }

            return result.ToString();
        }

        /// <summary>
        /// Because this is an extension method, it can be called on a null list reference, and it
        /// returns true for it.
        /// </summary>
        public static bool IsNullOrEmpty(this List<string> list)
        {
            if (list == null || !(list.Count > 0))
                return true;
            return false;
        }
    }
}
