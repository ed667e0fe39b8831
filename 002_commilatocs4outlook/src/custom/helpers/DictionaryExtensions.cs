/*
 * Chooses the value of a culture-keyed dictionary that best fits a requested culture. It falls
 * back from an exact key to the neutral language, then to neutral English, then to the first
 * enumerated entry.
 */
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace com.milato.cs4outlook.custom.helpers
{
    public static class DictionaryExtensions
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public static string GetClosestMatch(this IDictionary<System.Globalization.CultureInfo, string> dictionary, System.Globalization.CultureInfo key)
        {
            log.Trace($"Trying to get closest match of the available cultures ({key})...");

            // Empty input throws, since no fallback entry exists.
            if (dictionary.Count == 0)
                throw new KeyNotFoundException();

            // A null key is retried as neutral English, and that retry cannot recurse again.
            if (key == null)
                return GetClosestMatch(dictionary, System.Globalization.CultureInfo.GetCultureInfo("en"));

            if (dictionary.ContainsKey(key))
                return dictionary[key];

            // With keys de and en-GB, a request for de-AT returns the de value.
            if (dictionary.ContainsKey(System.Globalization.CultureInfo.GetCultureInfo(key.TwoLetterISOLanguageName)))
                return dictionary[System.Globalization.CultureInfo.GetCultureInfo(key.TwoLetterISOLanguageName)];

            if (dictionary.ContainsKey(System.Globalization.CultureInfo.GetCultureInfo("en")))
            {
                log.Warn($"Failed to find '{key}' key in the given dictionary, falling back to 'en'...");
                return dictionary[System.Globalization.CultureInfo.GetCultureInfo("en")];
            }

            // Only an exact en key counts in the step above, so keys de-DE and en-GB with a
            // request for fr-FR end here on whichever entry enumerates first.
            log.Warn($"Failed to find '{key}' or another suitable key in the given dictionary, returning a random entry....");
            return dictionary.First().Value;
        }
    }
}
