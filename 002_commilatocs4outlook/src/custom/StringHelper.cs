/*
 * Small string helpers for version numbers, URLs, mail addresses, random ids and list prefixes.
 * RandomString shares one Random and locks it during each call, because Random is not safe for
 * concurrent use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace com.milato.cs4outlook.custom
{
    public static class StringHelper
    {
        private static readonly Random Random = new Random();

        /// <summary>"16.0.11126.20032" gives 16; a version without a number before the first dot gives 0.</summary>
        public static int ExtractMajorOutlookVersion(string version)
        {
            // A null version becomes "", so Split still yields one element, and a failed parse
            // leaves major at 0.
            int.TryParse((version ?? "").Split('.')[0], out int major);
            return major;
        }

        /// <summary>The URL without surrounding blanks and trailing slashes.</summary>
        public static string TrimURL(string url)
        {
            return url?.Trim().TrimEnd('/');
        }

        public static bool IsValidSmtpAddress(this string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                return false;
            try
            {
                return new MailAddress(address).Address == address.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static bool IsValidUri(string uri)
        {
            // Relative URIs and schemes other than http or https, such as ftp or file, give false.
            return Uri.TryCreate(uri, UriKind.Absolute, out Uri result)
                   && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>Letters and digits, as used in content ids.</summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var text = new StringBuilder(length);
            lock (Random)
                for (int i = 0; i < length; i++)
                    text.Append(chars[Random.Next(chars.Length)]);
            return text.ToString();
        }

        public static List<string> PrependToListOfStrings(List<string> list, string prefix)
        {
            // A null list throws, while a null prefix is concatenated as an empty string.
            return list.Select(x => prefix + x).ToList();
        }
    }
}
