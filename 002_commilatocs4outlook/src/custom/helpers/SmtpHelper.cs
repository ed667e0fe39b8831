/*
 * Pulls one header's value out of raw mail header text with a regular expression.
 */
using NLog;
using System;
using System.Text.RegularExpressions;

namespace com.milato.cs4outlook.custom.helpers
{
    public class SmtpHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The header name replaces {0} as regex text, and an optional x- prefix is allowed. Group
        /// 3 takes the value plus any folded lines that start with a space or tab.
        /// </summary>
        private const string SEARCH_HEADER_TAG_REGEX = @"^((x)-)?{0}:[ \t]*([^\n\f\r]*([\n\f\r]+[ \t][^\n\f\r]*)*)";

        /// <summary>
        /// Searches and catches all header tags out of the header string.        
        /// </summary>
        public static string SearchForHeaderTag(string headerName, string mailHeader)
        {
            _logger.Trace("Searching for header tag '" + headerName + "' in mail headers...");
            Match match = Regex.Match(mailHeader, string.Format(SEARCH_HEADER_TAG_REGEX, headerName), RegexOptions.IgnoreCase | RegexOptions.Multiline);
            // Multiline lets ^ match at any line start. With name Priority, 'X-Priority: 1' yields
            // '1', and no match yields an empty string.
            if (match.Success) return match.Groups[3].Value.Trim();
            else return "";
        }
    }
}
