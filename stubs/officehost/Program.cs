// Stand-in for an Office host program: plays Word, Excel or PowerPoint (by the extension of the
// document named on the command line) with that one document open and the UI language of the
// current culture. It loads the add-in module from the add-in assembly through the add-in
// framework stand-in, raises its start-up, and then takes typed commands on standard input:
//   list          shows the add-in's controls (Id, type, caption)
//   click <Id>    clicks the control with that Id
//   quit          ends the program (so does the end of the input)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Core;

namespace officehost
{
    internal static class Program
    {
        private const int OfficeMajorVersion = 16;

        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: officehost <document> <add-in assembly>");
                return 2;
            }
            string document = args[0];
            int languageId = CultureInfo.CurrentUICulture.LCID;
            OfficeApplication application;
            ADXOfficeHostApp host;
            switch (Path.GetExtension(document).ToLowerInvariant())
            {
                case ".doc": case ".docx": case ".docm": case ".rtf":
                    application = new Microsoft.Office.Interop.Word.ApplicationClass(document, languageId);
                    host = ADXOfficeHostApp.ohaWord;
                    break;
                case ".xls": case ".xlsx": case ".xlsm":
                    application = new Microsoft.Office.Interop.Excel.ApplicationClass(document, languageId);
                    host = ADXOfficeHostApp.ohaExcel;
                    break;
                case ".ppt": case ".pptx": case ".pptm":
                    application = new Microsoft.Office.Interop.PowerPoint.ApplicationClass(document, languageId);
                    host = ADXOfficeHostApp.ohaPowerPoint;
                    break;
                default:
                    Console.Error.WriteLine("not a Word, Excel or PowerPoint document: " + document);
                    return 2;
            }

            ADXAddinModule module = ADXAddinModule.Load(args[1], application, host, OfficeMajorVersion);
            ProgIdAttribute progId = (ProgIdAttribute)Attribute.GetCustomAttribute(module.GetType(), typeof(ProgIdAttribute));
            ((COMAddInsClass)application.COMAddIns).Add(new COMAddInClass(progId?.Value, module.AddinName, true));
            module.RaiseAddinStartupComplete();
            Console.WriteLine(host + " has opened " + document + ", add-in " + module.AddinName + " is started.");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                ADXControl[] controls = module.GetContainer().Components.OfType<ADXControl>().ToArray();
                switch (words[0])
                {
                    case "":
                        break;
                    case "list":
                        foreach (ADXControl control in controls)
                            Console.WriteLine(control.Id + "\t" + control.GetType().Name + "\t" + control.Caption);
                        break;
                    case "click":
                        ADXControl clicked = controls.FirstOrDefault(c => words.Length > 1 && c.Id == words[1].Trim());
                        if (clicked == null)
                            Console.WriteLine("no such control");
                        else
                        {
                            clicked.PerformClick();
                            Console.WriteLine("clicked " + clicked.Id);
                        }
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("commands: list, click <Id>, quit");
                        break;
                }
            }
            return 0;
        }
    }
}
