/*
 * String helpers that split delimited text into a list and turn empty strings into null.
 */
using com.milato.cs4outlook.custom.main;
using com.milato.cs4outlook.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.milato.cs4outlook.custom.helpers
{
    static class StringExtensions
    {
        static private Logger log = LogManager.GetCurrentClassLogger();

        internal static List<string> GetListFromDelimitedString(this string delimitedString, string delimiter)
        {
            log.Trace("Getting list from delimited string...");
            Args.AsRequiredAndNotEmpty(delimitedString, nameof(delimitedString));
            Args.AsRequiredAndNotEmpty(delimiter, nameof(delimiter));

            // Empty pieces are dropped, so 'a;;b;' split on ';' gives [a, b].
            return delimitedString.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        internal static String NullIfEmpty(this string s)
        {
            log.Trace("Checking if string is null or empty and returns null or the string...");
            // Only null and empty map to null; whitespace such as ' ' is returned unchanged.
            return String.IsNullOrEmpty(s) ? null : s;
        }
    }
}
