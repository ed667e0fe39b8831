/*
 * Keeps one shared instance, created when the class is first used and reached through Instance,
 * carrying a table of string-to-string dictionaries keyed by string. The setter replaces the whole
 * table, so references taken to the old table no longer see later changes.
 */
using System.Collections.Generic;

namespace com.milato.cs4outlook.models.transferdialog
{
    class DynamicDataModelTemplateFactory
    {
        public static DynamicDataModelTemplateFactory Instance
        {
            get
            {
                return instance;
            }
        }
        private static DynamicDataModelTemplateFactory instance = new DynamicDataModelTemplateFactory();

        private Dictionary<string, Dictionary<string, string>> _templateLanguageDictionarys = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, Dictionary<string, string>> TemplateLanguageDictionarys
        {
            get
            {
                return _templateLanguageDictionarys;
            }
            set
            {
                _templateLanguageDictionarys = value;
            }
        }
    }
}
