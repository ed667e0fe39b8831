using System.Net;
using System.Text.RegularExpressions;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Turns the shipped HTML snippets into text for plain-text mails.
    /// </summary>
    public static class HtmlParser
    {
        /// <summary>
        /// Line breaks for br and the ends of block elements, no tags, entities decoded, runs of
        /// blanks folded into one.
        /// </summary>
        public static string HtmlToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            string text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"[\r\n]+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|li|tr|h[1-6])>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]+>", "");
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t\u00A0]+", " ");
            text = Regex.Replace(text, @" *\r\n *", "\r\n");
            return text.Trim();
        }
    }
}
