/*
 * Prepares the add-in at startup and resolves its interface language. AddInStatup writes the log
 * header, stores a per-user temp folder path in DynamicModel and creates that folder, then calls
 * InitiateLanguage. InitiateLanguage registers the XML dictionaries in the languages folder, picks
 * a culture through GetOutlookLanguage and writes translated captions onto backstage controls of
 * AddinModule.CurrentInstance. GetOutlookLanguage maps the host's UI language id to a culture name
 * through LanguageIdHash, a table loaded once from a semicolon-separated file and then kept in a
 * static field.
 */
using Tomers.WPF.Localization;
using NLog;
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using com.milato.cs4outlook.languages;

namespace com.milato.csofficeshare.controllers
{
    public class ControllerSystemIOStatic
    {
        static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Cache behind LanguageIdHash: null until the first read, after which the same table,
        /// possibly empty, is returned for the rest of the process.
        /// </summary>
        private static Hashtable _languageMapping = null;

        /* Will be triggerd after successful start of the AddIn. */
        internal static void AddInStatup()
        {
            // All steps share one try, so a failure in any step skips the later ones and is only
            // logged. The temp path keeps its trailing backslash because OfficeDocumentCopyService
            // appends a subfolder name directly onto it.
            try
            {
                helper.LogHelper.WriteLogHeader(log);//we want to know the system specifications of the users, regardless if log level is set to trace
                //create temp folder in LocalApplicationData (for example: C:\Users\%USERNAME%\AppData\Local
                string tempDirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\CS4O-Temp\";

                //save path in the dynamic model for future use
                model.DynamicModel.TempDirectory = tempDirPath;
                
                //create folder structure
                ControllerSystemIOStatic.CreateFolderStructure(tempDirPath);

                InitiateLanguage();  //loading the language files to guarantee that in the first instance everything is in the correct language.
            }
            catch (Exception ee)
            {
                log.Error(ee, "Add In Startup Exception");
            }
        }


        /// <summary>
        /// Creates the folder structure in Appdata which will 
        /// contain the changed files.
        /// </summary>
        /// <param name="path">Path to be created.</param>
        internal static void CreateFolderStructure(String path)
        {
            log.Trace("CreateFolderStructure START");

            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders, so a nested path is
                // made in one call.
                Directory.CreateDirectory(path);
                log.Info("Folder created: {0}", path);
            }
            else
                log.Debug("Folder already exists: {0}", path);
            log.Trace("CreateFolderStructure STOP");
        }


        /// <summary>
        /// Provides the current directory of the addin
        /// </summary>
        public static String GetAssemblyDirectory
        {
            get
            {
                log.Trace("GetAssemblyDirectory START");
                // CodeBase is a file URI. UriBuilder.Path gives its escaped path part, and
                // UnescapeDataString turns sequences such as %20 back into spaces before the file
                // name is stripped.
                String codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                String path = Uri.UnescapeDataString(uri.Path);
                log.Debug(path);
                log.Trace("GetAssemblyDirectory STOP");
                return Path.GetDirectoryName(path);
            }
        }

        internal static void InitiateLanguage()
        {
            try
            {
                // We Assume we are in the right directory
                DirectoryInfo langFolder = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "languages/"));
                // Only .xml files are picked up, and each file name without the extension must be
                // a culture name; for example, en-GB.xml registers the culture en-GB.
                FileInfo[] files = langFolder.GetFiles("*.xml");

                foreach (FileInfo langFile in files)
                {
                    log.Trace("Register language dictionary {0} START", langFile.Name);
                    // Replace removes every ".xml" in the name. GetCultureInfo throws for an
                    // unknown culture name, and that exception leaves the loop, so later files and
                    // all caption updates below are skipped.
                    LanguageDictionary.RegisterDictionary(CultureInfo.GetCultureInfo(langFile.Name.Replace(".xml", "")), new XmlLanguageDictionary(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "languages/" + langFile.Name)));
                    log.Trace("Register language dictionary STOP");
                }

                LanguageContext.Instance.Culture = CultureInfo.GetCultureInfo(GetOutlookLanguage());

                string text;
                AddinModule.CurrentInstance.adxBackstageLabelControl1_bulletPointOne.Caption
                    = AddinModule.CurrentInstance.adxBackstageLabelControl2_bulletPointOne.Caption
                    = text= LanguageDictionary.Current.Translate<string>("DescriptionBulletPointOne", "Text");
                AddinModule.CurrentInstance.adxBackstageLabelControl1_bulletPointTwo.Caption
                    = AddinModule.CurrentInstance.adxBackstageLabelControl2_bulletPointTwo.Caption
                    = text= LanguageDictionary.Current.Translate<string>("DescriptionBulletPointTwo", "Text");
                AddinModule.CurrentInstance.adxBackstageRegularButton1_sendWithSyvario.Caption
                    = AddinModule.CurrentInstance.adxBackstageRegularButton2_sendWithSyvario.Caption
                    = LanguageDictionary.Current.Translate<string>("SendWithSyvarioBtn", "Text");
                AddinModule.CurrentInstance.adxBackstageTaskFormGroup_Button.Caption
                    = LanguageDictionary.Current.Translate<string>("SubMenuBtn", "Text");
            }
            catch (Exception ee)
            {
                log.Error(ee, "Initiate Language Exception ");
            }
        }


        internal static string GetOutlookLanguage()
        {
            String outlooklan = "en-GB";
            if (LanguageIdHash != null)
            {
                int id = helper.AddInEnvironment.CurrentEnvironment.ApplicationLanguageId();
                // Keys were added as boxed Int32 values, so the int id finds them. A missing id
                // yields null instead of throwing, which keeps the en-GB fallback.
                if (LanguageIdHash[id] != null)
                    outlooklan = LanguageIdHash[id].ToString();
            }

            return outlooklan;
        }

        /// <summary>
        /// Load LanguageMapping from file LanguageIDs.txt from hashtable.
        /// </summary>
        /// <returns></returns>
        internal static Hashtable LanguageIdHash
        {
            get
            {
                if (_languageMapping == null)
                {
                    log.Trace("Load LanguageMappingIDs START");
                    // The table is assigned before parsing, so if parsing throws, later reads
                    // return whatever entries were added so far and do not reload the file.
                    _languageMapping = new Hashtable();
                    String mappingFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "configurationfiles\\LanguageIDs.txt");
                    if (File.Exists(mappingFilePath))
                    {
                        // The whole file is read as one string and split only on ';'. Line breaks
                        // around an entry are removed by Trim.
                        String line = File.ReadAllText(mappingFilePath);
                        String[] items = line.Split(';');

                        foreach (String item in items)
                        {
                            if (!String.IsNullOrWhiteSpace(item))
                            {
                                String temp = item.Trim();
                                String[] id = temp.Split(':');
                                // For example, "5:aa-BB; 7:cc-DD;" yields keys 5 and 7 with values
                                // "aa-BB" and "cc-DD", and the empty tail is skipped. A
                                // non-numeric id, a duplicate id or an entry without a colon
                                // throws. Text after the colon is not trimmed, so "5: aa-BB" keeps
                                // the space.
                                _languageMapping.Add(Int32.Parse(id[0]), id[1]);
                                log.Trace("ID: {0}:{1}", id[0].ToString(), id[1].ToString());
                            }
                        }
                    }
                    else
                        log.Warn($"{mappingFilePath} can not be found on your system.", "WARNING");
                    log.Trace("Load LanguageMappingIDs STOP");
                }

                return _languageMapping;
            }
        }

    }
}
