// Stand-in for the Outlook host program of part 002: an in-memory Outlook (the Outlook stand-in)
// with an optional mail account and the UI language of the current culture. It loads the add-in
// module com.milato.cs4outlook.AddinModule through the add-in framework stand-in, hands the
// framework's part of Outlook's events on to the module's ADXOutlookAppEvents and
// ADXOutlookItemsEvents, and starts it the way the framework does: ribbon load, Outlook's Startup,
// AddinStartupComplete. The commands typed on standard input then run on the UI thread (a Windows
// Forms message loop, as in Outlook):
//   list                  shows the add-in's controls (Id, type, caption, visible, enabled)
//   new [<address>...]    opens a compose window on a new mail to these recipients
//   props <value>         opens a compose window on a saved mail carrying CS4OPROPS <value>
//                         (paths, each followed by ';', as part 004 makes it)
//   click <name>          clicks the ribbon control with that Id or caption (a built-in command
//                         by its IdMso; a menu is opened); else the entry of that Id or caption
//                         of a dynamic menu (the classification menu), opening the menu first
//   send                  sends the mail of the active compose window
//   attach <file>         adds the file to the mail of the active compose window
//   forward               forwards the mail of the active compose window and shows the forward
//   close                 closes the active compose window (the add-in may keep it open)
//   deliver <file.eml>    delivers the mail in the file (e.g. from the server stand-in's outbox)
//                         to the Inbox of its To address
//   quit                  raises Outlook's Quit and ends (so does the end of the input)
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using com.milato.cs4outlook;
using Application = System.Windows.Forms.Application;

namespace outlookhost
{
    internal static class Program
    {
        private const int OutlookMajorVersion = 16;
        private static readonly XNamespace CustomUi = "http://schemas.microsoft.com/office/2009/07/customui";

        private static ApplicationClass outlook;
        private static ADXAddinModule module;

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length > 2)
            {
                Console.Error.WriteLine("usage: outlookhost [<account address> [<account name>]]");
                return 2;
            }
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => Console.WriteLine("exception: " + e.Exception);

            ApplicationClass.UiLanguageId = CultureInfo.CurrentUICulture.LCID;
            outlook = new ApplicationClass();
            if (args.Length > 0)
                ((NameSpaceClass)outlook.Session).AddAccount(args.Length > 1 ? args[1] : args[0], args[0]);

            Run("load", () => module = ADXAddinModule.Load(typeof(AddinModule).Assembly.Location, outlook, ADXOfficeHostApp.ohaOutlook, OutlookMajorVersion));
            if (module == null)
                return 1;
            ADXOutlookAppEvents appEvents = Components().OfType<ADXOutlookAppEvents>().Single();
            ConnectEvents(appEvents);
            Run("ribbon load", () => module.RaiseRibbonBeforeLoad(RibbonXml().ToString()));
            Run("Startup", appEvents.RaiseStartup);
            Run("AddinStartupComplete", module.RaiseAddinStartupComplete);
            Console.WriteLine("Outlook is started, add-in " + module.AddinName + " is loaded.");

            SynchronizationContext ui = SynchronizationContext.Current;
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                    ui.Send(_ => Run(line.Trim(), () => Execute(line.Trim())), null);
                ui.Send(_ => { outlook.DoQuit(); Application.ExitThread(); }, null);
            }) { IsBackground = true };
            input.Start();
            Application.Run();
            return 0;
        }

        private static IEnumerable<Component> Components()
        {
            return module.GetContainer().Components.Cast<Component>();
        }

        // The framework's part: Outlook's events reach the module as ADX events; an exception of the add-in is
        // reported and does not stop Outlook's own work.
        private static void ConnectEvents(ADXOutlookAppEvents appEvents)
        {
            outlook.ItemSend += (object item, ref bool cancel) =>
            {
                bool send = true;
                Run("ItemSend", () => send = appEvents.RaiseItemSend(item));
                cancel = !send;
            };
            outlook.NewMailEx += ids => Run("NewMailEx", () => appEvents.RaiseNewMailEx(ids));
            outlook.Quit += () => Run("Quit", appEvents.RaiseQuit);
            outlook.Inspectors.NewInspector += inspector =>
            {
                string folder = ((InspectorClass)inspector).Item.Folder?.Name ?? "";
                ((InspectorEvents_10_Event)inspector).Activate += () => Run("InspectorActivate", () => appEvents.RaiseInspectorActivate(inspector, folder));
                ((InspectorEvents_10_Event)inspector).Close += () => Run("InspectorClose", () => appEvents.RaiseInspectorClose(inspector, folder));
                Run("NewInspector", () => appEvents.RaiseNewInspector(inspector, folder));
            };
            foreach (Store store in outlook.Session.Stores)
                foreach (OlDefaultFolders kind in Enum.GetValues(typeof(OlDefaultFolders)))
                {
                    MAPIFolder folder = store.GetDefaultFolder(kind);
                    ((FolderClass)folder).ItemAdd += item => Run("ItemAdd", () => ADXOutlookItemsEvents.RaiseItemAdd(folder, item));
                }
        }

        // The ribbon XML the framework builds from the module's ribbon controls.
        private static XElement RibbonXml()
        {
            return new XElement(CustomUi + "customUI",
                new XElement(CustomUi + "commands", Components().OfType<ADXRibbonCommand>().Select(c =>
                    new XElement(CustomUi + "command", new XAttribute("idMso", c.IdMso ?? ""), new XAttribute("onAction", "onAction_Callback")))),
                new XElement(CustomUi + "ribbon", new XElement(CustomUi + "tabs",
                    Components().OfType<ADXRibbonTab>().Select(RibbonXml))));
        }

        private static XElement RibbonXml(Component control)
        {
            ADXControl c = (ADXControl)control;
            ADXRibbonControls children = (c as ADXRibbonTab)?.Controls ?? (c as ADXRibbonGroup)?.Controls ?? (c as ADXRibbonMenu)?.Controls;
            string tag = c is ADXRibbonTab ? "tab" : c is ADXRibbonGroup ? "group" : c is ADXRibbonMenu m ? (m.Dynamic ? "dynamicMenu" : "menu")
                : c is ADXRibbonMenuSeparator ? "menuSeparator" : "button";
            string idMso = (c as ADXRibbonTab)?.IdMso;
            XElement element = new XElement(CustomUi + tag, new XAttribute(idMso == null ? "id" : "idMso", idMso ?? c.Id ?? ""), new XAttribute("label", c.Caption ?? ""),
                new XAttribute("getVisible", "getVisible_Callback"), new XAttribute("getEnabled", "getEnabled_Callback"));
            if (c is ADXButtonControl)
                element.Add(new XAttribute("onAction", "onAction_Callback"));
            if (tag == "dynamicMenu")
                element.Add(new XAttribute("getContent", "getContent_Callback"));
            else if (children != null)
                element.Add(children.Select(RibbonXml));
            return element;
        }

        private static void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "":
                    break;
                case "list":
                    foreach (ADXControl control in Components().OfType<ADXControl>())
                        Console.WriteLine(control.Id + "\t" + control.GetType().Name + "\t" + control.Caption
                            + (control.Visible ? "" : "\thidden") + (control.Enabled ? "" : "\tdisabled"));
                    break;
                case "new":
                    MailItem mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
                    foreach (string address in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        mail.Recipients.Add(address);
                    mail.Display();
                    break;
                case "props":
                    MailItem draft = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
                    draft.Save();
                    draft.UserProperties.Add("CS4OPROPS", OlUserPropertyType.olText, false, 1).Value = rest;
                    draft.Display();
                    break;
                case "click":
                    Click(rest);
                    break;
                case "send":
                case "attach":
                case "forward":
                case "close":
                    InspectorClass inspector = (InspectorClass)outlook.ActiveInspector();
                    if (inspector == null)
                        Console.WriteLine("no compose window is open");
                    else if (words[0] == "attach")
                        inspector.Item.Attachments.Add(rest);
                    else if (words[0] == "forward")
                        inspector.Item.Forward()?.Display();
                    else if (words[0] == "close")
                        inspector.Item.Close(OlInspectorClose.olPromptForSave);
                    else
                    {
                        inspector.Item.Send();
                        Console.WriteLine(inspector.Item.Sent ? "sent " + inspector.Item.EntryID : "the add-in cancelled the send");
                    }
                    break;
                case "deliver":
                    Deliver(rest);
                    break;
                default:
                    Console.WriteLine("commands: list, new [<address>...], props <value>, click <name>, send, attach <file>, forward, close, deliver <file.eml>, quit");
                    break;
            }
        }

        private static void Click(string name)
        {
            Func<ADXControl, bool> named = c => c.Id == name || c.Caption == name || (c as ADXRibbonCommand)?.IdMso == name;
            ADXControl clicked = Components().OfType<ADXControl>().FirstOrDefault(named);
            if (clicked == null)
                foreach (ADXRibbonMenu menu in Components().OfType<ADXRibbonMenu>().Where(m => m.Dynamic && m.Visible && m.Enabled))
                {
                    menu.PerformCreate();
                    clicked = clicked ?? menu.Controls.OfType<ADXControl>().FirstOrDefault(named);
                }
            if (clicked == null)
                Console.WriteLine("no such control");
            else if (!clicked.Visible || !clicked.Enabled)
                Console.WriteLine(clicked.Id + " is " + (clicked.Visible ? "disabled" : "hidden"));
            else if (clicked is ADXRibbonCommand command)
                Console.WriteLine(command.PerformAction() ? "built-in " + command.IdMso + " runs" : "the add-in took over " + command.IdMso);
            else if (clicked is ADXRibbonMenu opened)
            {
                opened.PerformCreate();
                foreach (ADXControl entry in opened.Controls.OfType<ADXControl>())
                    Console.WriteLine(entry.Id + "\t" + entry.Caption);
            }
            else
            {
                clicked.PerformClick();
                Console.WriteLine("clicked " + clicked.Id);
            }
        }

        private static void Deliver(string file)
        {
            string[] parts = File.ReadAllText(file).Replace("\r\n", "\n").Split(new[] { "\n\n" }, 2, StringSplitOptions.None);
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string header in parts[0].Split('\n').Where(h => h.Contains(':')))
                headers[header.Substring(0, header.IndexOf(':')).Trim()] = header.Substring(header.IndexOf(':') + 1).Trim();
            string from, to, subject;
            headers.TryGetValue("From", out from);
            headers.TryGetValue("To", out to);
            headers.TryGetValue("Subject", out subject);
            MailAddress sender = new MailAddress(from ?? "unknown@localhost");
            MailItemClass mail = outlook.Deliver(sender.Address, sender.DisplayName == "" ? null : sender.DisplayName, to ?? "", subject, parts.Length > 1 ? parts[1] : "", headers);
            Console.WriteLine("delivered " + mail.EntryID);
        }

        private static void Run(string what, System.Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception e)
            {
                Console.WriteLine("exception in " + what + ": " + e);
            }
        }
    }
}
