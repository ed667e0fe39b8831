// Stand-in for the localization library Tomers.WPF.Localization, with only the members the add-ins
// call and no WPF type, so it runs under Mono. Dictionaries are registered per culture; Current is
// the one registered for LanguageContext.Instance.Culture (null when none is). A subclass supplies
// the texts by overriding Translate(uid, vid); Translate<T> hands them on as T.
using System.Collections.Generic;
using System.Globalization;

namespace Tomers.WPF.Localization
{
    public abstract class LanguageDictionary
    {
        private static readonly Dictionary<string, LanguageDictionary> dictionaries = new Dictionary<string, LanguageDictionary>();

        public static void RegisterDictionary(CultureInfo culture, LanguageDictionary dictionary)
        {
            lock (dictionaries)
                dictionaries[culture.Name] = dictionary;
        }

        public static LanguageDictionary Current
        {
            get
            {
                LanguageDictionary dictionary;
                lock (dictionaries)
                    return dictionaries.TryGetValue(LanguageContext.Instance.Culture.Name, out dictionary) ? dictionary : null;
            }
        }

        public T Translate<T>(string uid, string vid)
        {
            object value = Translate(uid, vid);
            return value == null ? default(T) : (T)value;
        }

        /// <summary>The value of attribute vid of the entry uid, or null.</summary>
        protected abstract object Translate(string uid, string vid);
    }

    public sealed class LanguageContext
    {
        public static LanguageContext Instance { get; } = new LanguageContext();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
