using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using com.milato.cs4outlook.custom.helpers;
using com.milato.cs4outlook.controllers.main;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.controllers
{
    public static class LanguageController
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        static private readonly string DEFAULT_UI_LANGUAGE = "en-GB";

        /// <summary>
        /// Tries to determine currently used Outlook UI language, falling back to Windows UI language or to default (English).
        /// </summary>
        /// <returns>The language code of the UI language to be used. Will fall back to "en-GB".</returns>
        public static string GetSupportedUILanguage()
        {
            _logger.Info("Trying to get UI language from Outlook - fallback operating system language...");

            string outlookLanguageCode;

            // Any failure reading Outlook's UI language, including an ID that cannot be mapped,
            // falls back to the installed Windows UI culture.
            try
            {
                var app = AddinModule.CurrentInstance.HostApplication as Outlook.Application;
                int languageIdOutlook = app.LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI);
                outlookLanguageCode = GetLanguageFromMsoLanguageID(languageIdOutlook);
            }
            catch (Exception exception)
            {
                outlookLanguageCode = CultureInfo.InstalledUICulture.Name;
                _logger.Warn(exception, "Failed to determine Outlook UI language; falling back to Windows UI language '"
                                   + outlookLanguageCode + "'.");
            }

            // Only a language that has an XML file in the AppData languages folder is accepted;
            // anything else falls back to "en-GB".
            if (IsSupportedUILanguage(outlookLanguageCode))
                return outlookLanguageCode;

            _logger.Warn("'" + outlookLanguageCode + "' is not a supported UI language; falling back to '" + DEFAULT_UI_LANGUAGE + "'");
            outlookLanguageCode = DEFAULT_UI_LANGUAGE;
            return outlookLanguageCode;
        }

        private static string GetLanguageFromMsoLanguageID(int id)
        {
            _logger.Info($"Getting culture info from MSO language ID ({id})...");

            Hashtable LanguageIDs = LoadLanguageIDs();

            //Get Standard Win32 culture string from MsoLanguagID
            // ReSharper disable CommentTypo
            object windowsLanguageIdString = LanguageIDs[id];
            if (windowsLanguageIdString != null)
                return windowsLanguageIdString.ToString();

            // Regional variants are folded into the one culture that ships a language file, for
            // example 3079 (German, Austria) gives "de-DE".
            switch (id)
            {
                case 1031:  //German (Germany)
                case 2055:  //German (Switzerland)
                case 3079:  //German (Austria)
                case 4103:  //German (Luxembourg)
                case 5127:  //German (Liechtenstein)
                    return "de-DE";
                case 1033:  //English (United States)
                case 2057:  //English (United Kingdom)
                case 3081:  //English (Australia)
                case 4105:  //English (Canada)
                case 5129:  //English (New Zealand)
                case 6153:  //English (Ireland)
                case 7177:  //English (South Africa)
                case 8201:  //English (Jamaica)
                case 9225:  //English (Caribbean)
                case 10249: //English (Belize)
                case 11273: //English (Trinidad)
                case 12297: //English (Zimbabwe)
                case 13321: //English (Philippines)
                case 14345: //English (Singapore)
                    return "en-GB";
                case 1034:  //Spanish (Traditional Sort)
                case 2058:  //Spanish (Mexico)
                case 3082:  //Spanish (Modern Sort)
                case 4106:  //Spanish (Guatemala)
                case 5130:  //Spanish (Costa Rica)
                case 6154:  //Spanish (Panama)
                case 7178:  //Spanish (Dominican Republic)
                case 8202:  //Spanish (Venezuela)
                case 9226:  //Spanish (Colombia)
                case 10250: //Spanish (Peru)
                case 11274: //Spanish (Argentina)
                case 12298: //Spanish (Ecuador)
                case 13322: //Spanish (Chile)
                case 14346: //Spanish (Uruguay)
                case 15370: //Spanish (Paraguay)
                case 16394: //Spanish (Bolivia)
                case 17418: //Spanish (El Salvador)
                case 18442: //Spanish (Honduras)
                case 19466: //Spanish (Nicaragua)
                case 20490: //Spanish (Puerto Rico)
                    return "es-ES";
                case 1036:  //French (France)
                case 2060:  //French (Belgium)
                case 3084:  //French (Canada)
                case 4108:  //French (Switzerland)
                case 5132:  //French (Luxembourg)
                case 6156:  //French (Monaco)
                case 7180:  //French (West Indies)
                case 8204:  //French (Reunion)
                case 9228:  //French (Congo)
                case 10252: //French (Senegal)
                case 11276: //French (Cameroon)
                case 12300: //French (Cote d'Ivoire)
                case 13324: //French (Mali)
                case 14348: //French (Morocco)
                case 15372: //French (Haiti)
                    return "fr-FR";
                case 1040:  //Italian (Italy)
                case 2064:  //Italian (Switzerland)
                    return "it-IT";
                case 1043:  //Dutch (Netherlands)
                case 2067:  //Dutch (Belgium)
                    return "nl-NL";
                case 1046:  //Portuguese (Brazil)
                case 2070:  //Portuguese (Portugal)
                    return "pt-BR";
                case 1053:  //Swedish (Sweden)
                case 2077:  //Swedish (Finland)
                    return "sv-SE";
                case 1058:  //Ukrainian (Ukraine)
                    return "uk-UA";
                default:
                    // An unmapped ID throws so the caller takes its Windows-language fallback.
                    throw new CultureNotFoundException($"Could not match MSO language ID '{id}' to any ISO code.");
            }
        }

        public static bool IsSupportedUILanguage(string language)
        {
            _logger.Info("Determining if language '" + language + "' is supported by the add-in...");

            try
            {
                // GetCultureInfo throws CultureNotFoundException for invalid names; those count as
                // unsupported.
                return GetUILanguageFiles().ContainsKey(CultureInfo.GetCultureInfo(language));
            }
            catch (CultureNotFoundException)
            {
                _logger.Warn("Invalid culture '" + language + "', assuming unsupported...");
                return false;
            }
        }

        public static Dictionary<CultureInfo, string> GetUILanguageFiles()
        {
            _logger.Info("Getting UI language files...");

            //If the language AppData folder doesn't exist or if it's empty, copy all the language files from the language installation folder to AppData
            if (!Directory.Exists(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages")) ||
                !Directory.EnumerateFileSystemEntries(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages")).Any())
            {
                CopyLanguageResourcesToAppData(Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages"));
            }

            // Store all of the existing languages in connection with the corresponding language file path           
            var languageFiles = new Dictionary<CultureInfo, string>();
            string translationDirectory = Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages");
            DirectoryInfo dirInfo = new DirectoryInfo(translationDirectory);
            FileInfo[] fileInfoArray = dirInfo.GetFiles("*.xml");
            foreach (var fileInfo in fileInfoArray)
            {
                // The file name without ".xml" must be a valid culture name such as "de-DE"; any
                // other XML file throws, and two files mapping to the same culture throw on Add.
                CultureInfo cultureInfo = CultureInfo.GetCultureInfo(fileInfo.Name.Replace(".xml", ""));
                string path = Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages", fileInfo.Name);
                languageFiles.Add(cultureInfo, path);
            }
            return languageFiles;
        }

        private static void CopyLanguageResourcesToAppData(string targetPath)
        {
            try
            {
                _logger.Debug("Copying language resources to app-data folder...");

                if (!Directory.Exists(targetPath))
                    Directory.CreateDirectory(targetPath);

                // Only *.xml files are copied; File.Copy throws if a target already exists, which
                // the catch only logs.
                FileInfo[] fileInfoArray = new DirectoryInfo(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), "languages/")).GetFiles("*.xml");

                foreach (FileInfo fileInfo in fileInfoArray)
                {
                    File.Copy(Path.Combine(ControllerSystemIOStatic.GetApplicationLocation(), "languages/") + fileInfo.Name,
                              Path.Combine(ControllerSystemIOStatic.GetAppDataFolder(), "languages/") + fileInfo.Name);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "An error occurred while copying the language resources to the app-data folder.");
            }
        }

        private static Hashtable LoadLanguageIDs()
        {
            _logger.Trace("Start to load language ids ...");

            Hashtable LanguageIDs = new Hashtable();
            try
            {
                var filepath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "configurationfiles\\LanguageIDs.txt");
                if (File.Exists(filepath))
                {
                    // The file format is "id:name" entries separated by semicolons, for example
                    // "1031:de-DE;".
                    string[] languages = File.ReadAllText(filepath).Split(';');
                    _logger.Trace("-----------------------");
                    // Adding all entries
                    foreach (var row in languages)
                    {
                        if (string.IsNullOrEmpty(row))
                        {
                            continue;
                        }

                        // Split row into id and language name
                        string dataRow = row.Trim();
                        string[] data = dataRow.Split(':');

                        // A malformed or duplicate entry throws and ends loading; entries added
                        // before it are kept because the catch still returns the partial table.
                        LanguageIDs.Add(int.Parse(data[0]), data[1].ToString());
                        _logger.Trace("ID: {0}:{1}", data[0].ToString(), data[1].ToString());
                    }
                    _logger.Trace("-----------------------");
                }
                else
                {
                    _logger.Error(filepath + " can not be found on your system.", "WARNING");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to load language ids!");
            }
            return LanguageIDs;
        }
    }
}
