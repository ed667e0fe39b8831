// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): a small in-memory
// Outlook with only the types and members the add-in suite calls. Part 002's own declarations
// (AddressEntry, Attachment, Attachments, MAPIFolder, ItemEvents_10_*) are compiled into this
// assembly from 002's source folder; the classes here implement them.
//
// One Outlook per process: every Application object shares one session (NameSpace), one
// Inspectors collection and one main Explorer. The session starts with one store ("Outlook")
// holding the default folders (Inbox, Drafts, Sent Items, Outbox, Deleted Items, Contacts) and no
// account. Save gives an item an EntryID and puts it into Drafts; Send raises
// Application.ItemSend (Cancel keeps the item) and moves the item to Sent Items. Display opens
// (or activates) the item's inspector, prints the mail and, when the environment variable
// OUTLOOK_STANDIN_DISPLAY_DIR names a folder, writes it there as <EntryID>.txt.
//
// Host-side operations (plain public members, for a host program driving the stand-in):
//   ApplicationClass.Session / .Inspectors          the shared objects
//   ApplicationClass.UiLanguageId                    the UI language id LanguageSettings answers
//   ApplicationClass.Windowless                      Outlook runs without a main window: no active explorer
//   NameSpaceClass.AddAccount(name, smtpAddress)     adds an account (the first one owns the default store)
//   ApplicationClass.Deliver(from, fromName, to, subject, body, headers)
//                                                    puts a received mail into the Inbox, raising
//                                                    Items.ItemAdd and Application.NewMailEx; the
//                                                    headers also form its transport header block
//   MailItemClass.Display() / Send() / Close(..)     open a compose window, send, close it
//   MailItemClass.Forward()                          makes the forward of a mail (raising Forward)
//   InspectorClass.Activate()                        raises the inspector's Activate event
//   ApplicationClass.DoQuit()                        raises Application.Quit
// Events a host or add-in framework can subscribe: Application.ItemSend / NewMailEx / Quit (shared
// by all Application objects), Inspectors.NewInspector, Inspector Activate / Close
// (InspectorEvents_10_Event), Items.ItemAdd, MailItem Close / AttachmentAdd / Forward
// (ItemEvents_10_Event; Close and Forward can be cancelled). MailItem Reply / ReplyAll take
// handlers but are never raised: nothing here replies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

[assembly: InternalsVisibleTo("Redemption")]

namespace System.Runtime.InteropServices
{
    // 002's declarations carry [TypeIdentifier], which would make the compiler of every user of
    // this assembly look for the "real" interop type (CS1748). This attribute takes their place:
    // same name, but a signature no compiler reads as a type identifier.
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute(params string[] scopeAndIdentifier) { }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }
    public enum OlUserPropertyType { olText = 1, olYesNo = 6 }
    public enum OlAttachmentType { olByValue = 1, olEmbeddeditem = 5 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olSmtpAddressEntry = 30 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderContacts = 10, olFolderDrafts = 16 }
    public enum OlExchangeConnectionMode { olNoExchange = 0, olOffline = 100, olCachedOffline = 200, olDisconnected = 300, olCachedDisconnected = 400, olOnline = 800 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlCategoryColor { olCategoryColorNone = -1 }
    public enum OlTaskItemState { olTaskSimple = 0 }
    public enum OlUseWordMail { }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_NewMailExEventHandler(string EntryIDCollection);
    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);

    public interface _Application
    {
        _Application Application { get; }
        string Version { get; }
        NameSpace Session { get; }
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
        Inspector ActiveInspector();
        Explorer ActiveExplorer();
        Microsoft.Office.Core.LanguageSettings LanguageSettings { get; }
    }

    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    [ComImport, Guid("00063002-0000-0000-C000-000000000046")]
    public interface NameSpace
    {
        void Logon(object Profile, object Password, object ShowDialog, object NewSession);
        Stores Stores { get; }
        Accounts Accounts { get; }
        Recipient CurrentUser { get; }
        Recipient CreateRecipient(string RecipientName);
        Categories Categories { get; }
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
        void SendAndReceive(bool showProgressDialog);
        object MAPIOBJECT { get; }
    }

    public interface Stores : IEnumerable
    {
        int Count { get; }
        Store this[object Index] { get; }
    }

    public interface Store
    {
        string DisplayName { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface Folder : MAPIFolder { }

    public interface Folders : IEnumerable
    {
    }

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    public interface Items : IEnumerable, ItemsEvents_Event
    {
    }

    public interface _Accounts : IEnumerable
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    public interface Accounts : _Accounts { }

    public interface _Account
    {
        string SmtpAddress { get; }
        Recipient CurrentUser { get; }
        Store DeliveryStore { get; }
    }

    public interface Account : _Account { }

    public interface _MailItem
    {
        string EntryID { get; }
        DateTime ReceivedTime { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        string Categories { get; set; }
        object Parent { get; }
        bool Sent { get; }
        Account SendUsingAccount { get; set; }
        AddressEntry Sender { get; }
        string SenderEmailAddress { get; }
        string SenderName { get; }
        string SentOnBehalfOfName { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        void Save();
        void Send();
        void Display(object Modal = null);
        void Close(OlInspectorClose SaveMode);
        void Delete();
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_ReplyEventHandler Reply;
        event ItemEvents_10_ReplyAllEventHandler ReplyAll;
        event ItemEvents_10_ForwardEventHandler Forward;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
    }

    [ComImport, Guid("00063034-0000-0000-C000-000000000046")]
    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
        bool ResolveAll();
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        int Type { get; set; }
        AddressEntry AddressEntry { get; }
        bool Resolve();
        void Delete();
    }

    public interface AddressEntries : IEnumerable
    {
    }

    public interface ExchangeUser
    {
        string FirstName { get; }
        string LastName { get; }
        string BusinessTelephoneNumber { get; }
        string PrimarySmtpAddress { get; }
    }

    [ComImport, Guid("0006303D-0000-0000-C000-000000000046")]
    public interface UserProperties : IEnumerable
    {
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
        UserProperty Find(string Name, object Custom = null);
    }

    [ComImport, Guid("00063042-0000-0000-C000-000000000046")]
    public interface UserProperty
    {
        object Value { get; set; }
        void Delete();
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
    }

    public interface Categories : IEnumerable
    {
        Category this[object Index] { get; }
        Category Add(string Name, object Color = null, object ShortcutKey = null);
        void Remove(object Index);
    }

    public interface Category
    {
        string Name { get; }
        OlCategoryColor Color { get; set; }
    }

    public interface _Inspector
    {
        dynamic CurrentItem { get; }
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Inspectors : IEnumerable, InspectorsEvents_Event
    {
        int Count { get; }
        Inspector this[object Index] { get; }
    }

    public interface _Explorer
    {
        NameSpace Session { get; }
        Selection Selection { get; }
        void Activate();
    }

    public interface Explorer : _Explorer { }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    static class Ids
    {
        internal static string New()
        {
            return Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        // Outlook's collections count from 1; an index may also be a name.
        internal static T At<T>(IList<T> list, object index, Func<T, string> name = null)
        {
            if (index is string key && name != null)
                return list.FirstOrDefault(x => string.Equals(name(x), key, StringComparison.OrdinalIgnoreCase));
            int i = Convert.ToInt32(index);
            if (i < 1 || i > list.Count)
                throw new COMException("Array index out of bounds.");
            return list[i - 1];
        }
    }

    public class ApplicationClass : Application
    {
        private static readonly NameSpaceClass session = new NameSpaceClass();
        private static readonly InspectorsClass inspectors = new InspectorsClass();
        private static readonly ExplorerClass explorer = new ExplorerClass();
        private static ApplicationEvents_11_ItemSendEventHandler itemSend;
        private static ApplicationEvents_11_NewMailExEventHandler newMailEx;
        private static ApplicationEvents_11_QuitEventHandler quit;

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend { add { itemSend += value; } remove { itemSend -= value; } }
        public event ApplicationEvents_11_NewMailExEventHandler NewMailEx { add { newMailEx += value; } remove { newMailEx -= value; } }
        public event ApplicationEvents_11_QuitEventHandler Quit { add { quit += value; } remove { quit -= value; } }

        public _Application Application { get { return this; } }
        /// <summary>
        /// Version is a fixed string in this stub, while Outlook reports the version of the build
        /// that is installed.
        /// </summary>
        public string Version { get { return "16.0.0.0"; } }
        public NameSpace Session { get { return session; } }
        public Inspectors Inspectors { get { return inspectors; } }
        /// <summary>Host side: Outlook's UI language id (1033 = English (United States) unless set).</summary>
        public static int UiLanguageId = 1033;
        public Microsoft.Office.Core.LanguageSettings LanguageSettings { get { return new Microsoft.Office.Core.LanguageSettingsClass(UiLanguageId); } }

        /// <summary>
        /// Type is ignored here and the shared session always comes back, while Outlook accepts
        /// only "MAPI" as the namespace type.
        /// </summary>
        public NameSpace GetNamespace(string Type)
        {
            return session;
        }

        /// <summary>
        /// ItemType is ignored here and every call gives a new, unsaved mail, while Outlook creates
        /// an item of the requested type.
        /// </summary>
        public object CreateItem(OlItemType ItemType)
        {
            return new MailItemClass();
        }

        public Inspector ActiveInspector()
        {
            return inspectors.Active;
        }

        /// <summary>Host side: Outlook started without a main window (by another program); ActiveExplorer answers null.</summary>
        public static bool Windowless;

        public Explorer ActiveExplorer()
        {
            return Windowless ? null : explorer;
        }

        public MailItemClass Deliver(string from, string fromName, string to, string subject, string body, IDictionary<string, string> headers = null)
        {
            MailItemClass mail = new MailItemClass { Subject = subject, HTMLBody = body };
            mail.Recipients.Add(to);
            mail.Sender = new AddressEntryClass(fromName ?? from, from);
            mail.Sent = true;
            mail.SentOn = mail.ReceivedTime = DateTime.Now;
            mail.UnRead = true;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                    mail.Fields[MailItemClass.HeaderSchema + header.Key] = header.Value;
                // PR_TRANSPORT_MESSAGE_HEADERS: the header block as the transport received it.
                mail.Fields["http://schemas.microsoft.com/mapi/proptag/0x007D001F"] = string.Concat(headers.Select(h => h.Key + ": " + h.Value + "\r\n"));
            }
            StoreClass store = session.StoreOf(to);
            mail.MoveTo(store.Folder(OlDefaultFolders.olFolderInbox));
            newMailEx?.Invoke(mail.EntryID);
            return mail;
        }

        public void DoQuit()
        {
            quit?.Invoke();
        }

        internal static bool RaiseItemSend(MailItemClass mail)
        {
            bool cancel = false;
            itemSend?.Invoke(mail, ref cancel);
            return !cancel;
        }

        internal static NameSpaceClass SharedSession { get { return session; } }
        internal static InspectorsClass SharedInspectors { get { return inspectors; } }
    }

    public class NameSpaceClass : NameSpace
    {
        private readonly StoresClass storesObject = new StoresClass();
        private readonly AccountsClass accountsObject = new AccountsClass();
        private readonly List<StoreClass> stores;
        private readonly List<AccountClass> accounts;
        private readonly CategoriesClass categories = new CategoriesClass();

        internal NameSpaceClass()
        {
            stores = storesObject.List;
            accounts = accountsObject.List;
            stores.Add(new StoreClass("Outlook"));
        }

        public Stores Stores { get { return storesObject; } }
        public Accounts Accounts { get { return accountsObject; } }
        public Categories Categories { get { return categories; } }
        /// <summary>
        /// This stub always answers olNoExchange, while Outlook reports the current connection
        /// state of the Exchange account in the profile.
        /// </summary>
        public OlExchangeConnectionMode ExchangeConnectionMode { get { return OlExchangeConnectionMode.olNoExchange; } }
        /// <summary>
        /// This stub hands back the session object itself, while Outlook gives the underlying MAPI
        /// session as a COM object, so code that passes this value on to MAPI gets a different
        /// object here.
        /// </summary>
        public object MAPIOBJECT { get { return this; } }
        public Recipient CurrentUser { get { return accounts.Count == 0 ? null : accounts[0].CurrentUser; } }

        // A recipient of no mail, resolved like a mail's recipients.
        public Recipient CreateRecipient(string RecipientName)
        {
            return new RecipientClass(null, RecipientName, RecipientName);
        }
        internal IList<StoreClass> StoreList { get { return stores; } }
        internal IList<AccountClass> AccountList { get { return accounts; } }
        internal StoreClass DefaultStore { get { return stores[0]; } }

        /// <summary>
        /// The body is empty in this stub, while Outlook logs on to the given profile and can show
        /// the profile dialog when ShowDialog asks for it.
        /// </summary>
        public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
        {
        }

        public AccountClass AddAccount(string displayName, string smtpAddress)
        {
            StoreClass store = accounts.Count == 0 ? stores[0] : new StoreClass(smtpAddress);
            if (accounts.Count == 0)
                store.DisplayName = smtpAddress;
            else
                stores.Add(store);
            AccountClass account = new AccountClass(displayName, smtpAddress, store);
            accounts.Add(account);
            return account;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return DefaultStore.GetDefaultFolder(FolderType);
        }

        /// <summary>
        /// EntryIDStore is ignored in this stub, and every folder of every store is searched for
        /// the entry id.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            MailItemClass item = FindItem(EntryIDItem);
            if (item == null)
                throw new COMException("The message with the ID " + EntryIDItem + " could not be found.");
            return item;
        }

        // Sending is immediate in this stand-in, so nothing waits in a queue.
        public void SendAndReceive(bool showProgressDialog) { }

        internal MailItemClass FindItem(string entryId)
        {
            return stores.SelectMany(s => s.AllFolders).SelectMany(f => f.Contents).FirstOrDefault(m => m.EntryID == entryId);
        }

        internal StoreClass StoreOf(string smtpAddress)
        {
            AccountClass account = accounts.FirstOrDefault(a => string.Equals(a.SmtpAddress, smtpAddress, StringComparison.OrdinalIgnoreCase));
            return account == null ? DefaultStore : account.Store;
        }

    }

    public class StoresClass : Stores
    {
        internal List<StoreClass> List { get; } = new List<StoreClass>();
        public int Count { get { return List.Count; } }
        public Store this[object Index] { get { return Ids.At(List, Index, s => s.DisplayName); } }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class AccountsClass : Accounts
    {
        internal List<AccountClass> List { get; } = new List<AccountClass>();
        public int Count { get { return List.Count; } }
        public Account this[object Index] { get { return Ids.At(List, Index, a => a.SmtpAddress); } }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class StoreClass : Store
    {
        private readonly List<FolderClass> folders = new List<FolderClass>();

        internal StoreClass(string displayName)
        {
            DisplayName = displayName;
            StoreID = Ids.New();
            foreach (OlDefaultFolders kind in Enum.GetValues(typeof(OlDefaultFolders)))
                folders.Add(new FolderClass(this, FolderName(kind)) { Kind = kind });
        }

        public string DisplayName { get; internal set; }
        public string StoreID { get; private set; }
        internal IEnumerable<FolderClass> AllFolders { get { return folders; } }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return Folder(FolderType);
        }

        internal FolderClass Folder(OlDefaultFolders kind)
        {
            return folders.First(f => f.Kind == kind);
        }

        private static string FolderName(OlDefaultFolders kind)
        {
            switch (kind)
            {
                case OlDefaultFolders.olFolderDeletedItems: return "Deleted Items";
                case OlDefaultFolders.olFolderSentMail: return "Sent Items";
                default: return kind.ToString().Substring("olFolder".Length);
            }
        }
    }

    public class FolderClass : Folder, Folders, Items
    {
        internal FolderClass(StoreClass store, string name)
        {
            StoreObject = store;
            Name = name;
            EntryID = Ids.New();
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public string EntryID { get; private set; }
        public string Name { get; set; }
        public string StoreID { get { return StoreObject.StoreID; } }
        public Store Store { get { return StoreObject; } }
        public Folders Folders { get { return this; } }
        public Items Items { get { return this; } }
        public List<MailItemClass> Contents { get; } = new List<MailItemClass>();
        internal List<FolderClass> Children { get; } = new List<FolderClass>();
        internal StoreClass StoreObject { get; private set; }
        internal OlDefaultFolders? Kind { get; set; }

        // Shows the folder in Outlook's main window; the stand-in has no window.
        public void Display()
        {
        }

        internal void Add(MailItemClass item)
        {
            Contents.Add(item);
            ItemAdd?.Invoke(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Contents.ToList().GetEnumerator();
        }
    }

    public class AccountClass : Account
    {
        internal AccountClass(string displayName, string smtpAddress, StoreClass store)
        {
            DisplayName = displayName;
            SmtpAddress = smtpAddress;
            Store = store;
            CurrentUser = new RecipientClass(null, displayName, smtpAddress);
            ((RecipientClass)CurrentUser).Resolve();
        }

        public string DisplayName { get; private set; }
        public string SmtpAddress { get; private set; }
        public Recipient CurrentUser { get; private set; }
        public Store DeliveryStore { get { return Store; } }
        internal StoreClass Store { get; private set; }
    }

    public class MailItemClass : MailItem
    {
        internal const string SentRepresentingName = "http://schemas.microsoft.com/mapi/proptag/0x0042001F";
        internal const string HeaderSchema = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";

        private string htmlBody;
        private string body;
        private AccountClass sendUsingAccount;
        private ItemEvents_10_ForwardEventHandler forward;
        private ItemEvents_10_CloseEventHandler close;
        private bool closing;

        public MailItemClass()
        {
            Recipients = new RecipientsClass(this);
            Attachments = new AttachmentsClass(this);
            UserProperties = new UserPropertiesClass();
            PropertyAccessor = new PropertyAccessorClass(Fields);
            BodyFormat = OlBodyFormat.olFormatHTML;
        }

        event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply { add { } remove { } }
        event ItemEvents_10_ReplyAllEventHandler ItemEvents_10_Event.ReplyAll { add { } remove { } }
        event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add { forward += value; } remove { forward -= value; } }
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add { close += value; } remove { close -= value; } }
        event ItemEvents_10_AttachmentAddEventHandler ItemEvents_10_Event.AttachmentAdd { add { AttachmentAdded += value; } remove { AttachmentAdded -= value; } }
        internal ItemEvents_10_AttachmentAddEventHandler AttachmentAdded;

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public string Categories { get; set; }
        public bool Sent { get; internal set; }
        public DateTime SentOn { get; internal set; }
        public DateTime ReceivedTime { get; internal set; }
        public bool UnRead { get; set; }
        public bool DeleteAfterSubmit { get; set; }
        public AddressEntry Sender { get; internal set; }
        public string SenderEmailAddress { get { return Sender?.Address; } }
        public string SenderName { get { return Sender?.Name; } }
        public string SentOnBehalfOfName
        {
            get { object name; return Fields.TryGetValue(SentRepresentingName, out name) ? (string)name : null; }
            set { Fields[SentRepresentingName] = value; }
        }

        public Recipients Recipients { get; private set; }
        public Attachments Attachments { get; private set; }
        public UserProperties UserProperties { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }
        public object Parent { get { return Folder; } }
        public FolderClass Folder { get; private set; }
        // The folder an item made in a folder (RDO Items.Add) goes to when first saved.
        internal FolderClass PendingFolder { get; set; }
        // Named MAPI properties and internet headers, keyed by their schema name.
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string Body
        {
            get { return body ?? ""; }
            set
            {
                body = value;
                htmlBody = "<html><body>" + System.Net.WebUtility.HtmlEncode(value ?? "").Replace("\n", "<br>") + "</body></html>";
            }
        }

        public string HTMLBody
        {
            get { return htmlBody ?? ""; }
            set
            {
                htmlBody = value;
                body = System.Net.WebUtility.HtmlDecode(Regex.Replace(value ?? "", "<[^>]*>", ""));
                BodyFormat = OlBodyFormat.olFormatHTML;
            }
        }

        public Account SendUsingAccount
        {
            get
            {
                IList<AccountClass> accounts = ApplicationClass.SharedSession.AccountList;
                return sendUsingAccount ?? accounts.FirstOrDefault(a => Folder != null && a.Store == Folder.StoreObject) ?? accounts.FirstOrDefault();
            }
            set { sendUsingAccount = (AccountClass)value; }
        }

        internal StoreClass HomeStore
        {
            get { return (Folder ?? PendingFolder)?.StoreObject ?? ((AccountClass)SendUsingAccount)?.Store ?? ApplicationClass.SharedSession.DefaultStore; }
        }

        public void Save()
        {
            if (Folder == null)
                MoveTo(PendingFolder ?? HomeStore.Folder(OlDefaultFolders.olFolderDrafts));
        }

        public void Send()
        {
            // After ItemSend, sending happens at once in this stub. Submit moves the item straight
            // to Sent Items, or drops it when DeleteAfterSubmit is set. Outlook first places the
            // item in the Outbox and transmits it in the background.
            if (ApplicationClass.RaiseItemSend(this))
                Submit();
        }

        // Sends without Application.ItemSend, as a message sent below Outlook's object model.
        internal void Submit()
        {
            if (Recipients.Count == 0 || !Recipients.ResolveAll())
                throw new COMException("Outlook does not recognize one or more names.");
            AccountClass account = (AccountClass)SendUsingAccount;
            if (account != null)
                Sender = new AddressEntryClass(account.DisplayName, account.SmtpAddress);
            Sent = true;
            SentOn = ReceivedTime = DateTime.Now;
            ApplicationClass.SharedInspectors.CloseFor(this);
            StoreClass store = HomeStore;
            if (DeleteAfterSubmit)
                Remove();
            else
                MoveTo(store.Folder(OlDefaultFolders.olFolderSentMail));
        }

        /// <summary>
        /// Modal is ignored and no window appears in this stub, while Outlook opens the item in an
        /// inspector window and blocks until it closes when Modal is true.
        /// </summary>
        public void Display(object Modal = null)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("EntryID: " + EntryID);
            text.AppendLine("Subject: " + Subject);
            foreach (Recipient recipient in Recipients)
                text.AppendLine("Recipient: " + (recipient.Address ?? recipient.Name));
            foreach (Attachment attachment in Attachments)
                text.AppendLine("Attachment: " + attachment.FileName);
            foreach (UserPropertyClass property in UserProperties)
                text.AppendLine("UserProperty " + property.Name + ": " + property.Value);
            Console.Write(text);
            string folder = Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DISPLAY_DIR");
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, (EntryID ?? Ids.New()) + ".txt"), text.ToString());
            }
            ApplicationClass.SharedInspectors.Open(this);
        }

        // Raises Close (not again while its handlers run); a handler that cancels keeps the item open.
        public void Close(OlInspectorClose SaveMode)
        {
            bool cancel = false;
            if (!closing)
            {
                closing = true;
                try { close?.Invoke(ref cancel); }
                finally { closing = false; }
            }
            if (cancel)
                return;
            if (SaveMode == OlInspectorClose.olSave)
                Save();
            ApplicationClass.SharedInspectors.CloseFor(this);
        }

        // A new mail with this one's subject, text and attachments; null when a Forward handler cancels.
        public MailItem Forward()
        {
            // Only Subject and the plain Body carry over, and the Body setter rebuilds HTMLBody
            // from that text, so the original HTML formatting is lost. Outlook keeps the
            // formatting and quotes the original sender, date and recipients above the forwarded
            // text.
            MailItemClass response = new MailItemClass { Subject = "FW: " + Subject, Body = Body };
            foreach (AttachmentClass attachment in ((AttachmentsClass)Attachments).List)
                ((AttachmentsClass)response.Attachments).List.Add(new AttachmentClass((AttachmentsClass)response.Attachments, attachment.FileName, attachment.Content));
            bool cancel = false;
            forward?.Invoke(response, ref cancel);
            return cancel ? null : response;
        }

        public void Delete()
        {
            ApplicationClass.SharedInspectors.CloseFor(this);
            if (Folder == null || Folder.Kind == OlDefaultFolders.olFolderDeletedItems)
                Remove();
            else
                MoveTo(Folder.StoreObject.Folder(OlDefaultFolders.olFolderDeletedItems));
        }

        internal void Remove()
        {
            Folder?.Contents.Remove(this);
            Folder = PendingFolder = null;
        }

        internal void MoveTo(FolderClass target)
        {
            Folder?.Contents.Remove(this);
            Folder = target;
            if (EntryID == null)
                EntryID = Ids.New();
            target.Add(this);
        }
    }

    public class RecipientsClass : Recipients
    {
        internal RecipientsClass(MailItemClass mail)
        {
            Mail = mail;
        }

        internal MailItemClass Mail { get; private set; }
        internal List<RecipientClass> List { get; } = new List<RecipientClass>();
        public int Count { get { return List.Count; } }
        public Recipient this[object Index] { get { return Ids.At(List, Index, r => r.Name); } }

        public Recipient Add(string Name)
        {
            RecipientClass recipient = new RecipientClass(this, Name, null);
            List.Add(recipient);
            return recipient;
        }

        public bool ResolveAll()
        {
            return List.ToList().All(r => r.Resolve());
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class RecipientClass : Recipient
    {
        private readonly RecipientsClass owner;

        internal RecipientClass(RecipientsClass owner, string name, string address)
        {
            this.owner = owner;
            Name = name;
            Address = address;
            Type = (int)OlMailRecipientType.olTo;
        }

        public string Name { get; internal set; }
        public string Address { get; private set; }
        public int Type { get; set; }
        public AddressEntry AddressEntry { get; private set; }

        // Resolves "address", "Name <address>" or a name that belongs to an account of the session.
        public bool Resolve()
        {
            if (AddressEntry != null)
                return true;
            // No address book or Contacts folder is consulted here, unlike Outlook's name
            // resolution. A name is resolved only when it has the shape of an address or matches
            // an account's display name.
            string text = (Address ?? Name ?? "").Trim();
            Match match = Regex.Match(text, @"^(?:(.*?)\s*<)?([^<>\s@]+@[^<>\s@]+)>?$");
            if (match.Success)
            {
                Address = match.Groups[2].Value;
                Name = match.Groups[1].Success && match.Groups[1].Value != "" ? match.Groups[1].Value.Trim('"', ' ') : Address;
            }
            else
            {
                AccountClass account = ApplicationClass.SharedSession.AccountList.FirstOrDefault(a => string.Equals(a.DisplayName, text, StringComparison.OrdinalIgnoreCase));
                if (account == null)
                    return false;
                Address = account.SmtpAddress;
                Name = account.DisplayName;
            }
            AddressEntry = new AddressEntryClass(Name, Address);
            return true;
        }

        public void Delete()
        {
            owner?.List.Remove(this);
        }
    }

    public class AddressEntryClass : AddressEntry
    {
        internal AddressEntryClass(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Address { get; set; }
        public string Name { get; set; }
        public string Type { get; set; } = "SMTP";
        public AddressEntries Members { get { return null; } }
        public OlAddressEntryUserType AddressEntryUserType { get { return OlAddressEntryUserType.olSmtpAddressEntry; } }
        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessorClass(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));

        // Only Exchange entries have Exchange user details; this stand-in has SMTP entries.
        public ExchangeUser GetExchangeUser()
        {
            return null;
        }
    }

    public class AttachmentsClass : Attachments
    {
        private readonly MailItemClass mail;

        internal AttachmentsClass(MailItemClass mail)
        {
            this.mail = mail;
        }

        internal List<AttachmentClass> List { get; } = new List<AttachmentClass>();
        public int Count { get { return List.Count; } }
        public Attachment this[object Index] { get { return Ids.At(List, Index, a => a.FileName); } }

        /// <summary>
        /// Position is ignored in this stub, while Outlook uses it to place the attachment within a
        /// rich-text body.
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            AttachmentClass attachment = AttachmentClass.FromSource(Source, this);
            if (Type is OlAttachmentType type)
                attachment.Type = type;
            if (DisplayName is string name)
                attachment.DisplayName = name;
            List.Add(attachment);
            mail.AttachmentAdded?.Invoke(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class AttachmentClass : Attachment
    {
        private readonly AttachmentsClass owner;

        internal AttachmentClass(AttachmentsClass owner, string fileName, byte[] content)
        {
            this.owner = owner;
            FileName = DisplayName = fileName;
            Content = content;
            Type = OlAttachmentType.olByValue;
            PropertyAccessor = new PropertyAccessorClass(Fields);
        }

        // A file path attaches a copy of the file; an Outlook item attaches its text.
        internal static AttachmentClass FromSource(object source, AttachmentsClass owner)
        {
            // An item given as Source becomes a by-value ".msg" attachment that holds only its
            // plain text as UTF-8. Outlook embeds the item itself as an olEmbeddeditem attachment.
            if (source is MailItemClass item)
                return new AttachmentClass(owner, (item.Subject ?? "item") + ".msg", Encoding.UTF8.GetBytes(item.Body));
            string path = (string)source;
            return new AttachmentClass(owner, Path.GetFileName(path.Replace('\\', Path.DirectorySeparatorChar)), File.ReadAllBytes(path));
        }

        public string DisplayName { get; set; }
        public string FileName { get; private set; }
        public OlAttachmentType Type { get; internal set; }
        public int Size { get { return Content.Length; } }
        public byte[] Content { get; private set; }
        public PropertyAccessor PropertyAccessor { get; private set; }
        internal Dictionary<string, object> Fields { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal object Field(string schemaName)
        {
            object value;
            return Fields.TryGetValue(PropertyAccessorClass.Key(schemaName), out value) ? value : null;
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Content);
        }

        public void Delete()
        {
            owner.List.Remove(this);
        }
    }

    public class UserPropertiesClass : UserProperties
    {
        internal List<UserPropertyClass> List { get; } = new List<UserPropertyClass>();

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserPropertyClass property = List.Find(p => p.Name == Name);
            if (property == null)
            {
                property = new UserPropertyClass(this, Name, Type == OlUserPropertyType.olYesNo ? (object)false : "");
                List.Add(property);
            }
            return property;
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return List.Find(p => p.Name == Name);
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class UserPropertyClass : UserProperty
    {
        private readonly UserPropertiesClass owner;

        internal UserPropertyClass(UserPropertiesClass owner, string name, object value)
        {
            this.owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }

        public void Delete()
        {
            owner.List.Remove(this);
        }
    }

    public class PropertyAccessorClass : PropertyAccessor
    {
        private readonly Dictionary<string, object> fields;

        internal PropertyAccessorClass(Dictionary<string, object> fields)
        {
            this.fields = fields;
        }

        // A string property tag names the same property whether asked as ANSI (001E) or Unicode (001F).
        internal static string Key(string schemaName)
        {
            return Regex.Replace(schemaName, "(/proptag/0x[0-9A-Fa-f]{4})001E$", "${1}001F");
        }

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!fields.TryGetValue(Key(SchemaName), out value))
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            fields[Key(SchemaName)] = Value;
        }
    }

    public class CategoriesClass : Categories
    {
        private readonly List<CategoryClass> list = new List<CategoryClass>();

        public Category this[object Index] { get { return Index is string ? Ids.At(list, Index, c => c.Name) : Ids.At(list, Index); } }

        public Category Add(string Name, object Color = null, object ShortcutKey = null)
        {
            CategoryClass category = new CategoryClass { Name = Name, Color = Color == null ? OlCategoryColor.olCategoryColorNone : (OlCategoryColor)Convert.ToInt32(Color) };
            list.Add(category);
            return category;
        }

        public void Remove(object Index)
        {
            list.Remove((CategoryClass)this[Index]);
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }
    }

    public class CategoryClass : Category
    {
        public string Name { get; internal set; }
        public OlCategoryColor Color { get; set; }
    }

    public class InspectorsClass : Inspectors
    {
        private readonly List<InspectorClass> list = new List<InspectorClass>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public int Count { get { return list.Count; } }
        public Inspector this[object Index] { get { return Ids.At(list, Index); } }
        internal InspectorClass Active { get; set; }

        // The same inspector object is handed out for an item as long as its window is open.
        internal InspectorClass Open(MailItemClass item)
        {
            InspectorClass inspector = list.FirstOrDefault(i => i.Item == item);
            if (inspector == null)
            {
                inspector = new InspectorClass(this, item);
                list.Add(inspector);
                NewInspector?.Invoke(inspector);
            }
            inspector.Activate();
            return inspector;
        }

        internal void CloseFor(MailItemClass item)
        {
            list.FirstOrDefault(i => i.Item == item)?.Close();
        }

        internal void Remove(InspectorClass inspector)
        {
            list.Remove(inspector);
            if (Active == inspector)
                Active = list.LastOrDefault();
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }
    }

    public class InspectorClass : Inspector
    {
        private readonly InspectorsClass owner;
        private InspectorEvents_10_ActivateEventHandler activate;
        private InspectorEvents_10_CloseEventHandler close;

        internal InspectorClass(InspectorsClass owner, MailItemClass item)
        {
            this.owner = owner;
            Item = item;
        }

        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { activate += value; } remove { activate -= value; } }
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { close += value; } remove { close -= value; } }

        public MailItemClass Item { get; private set; }
        public dynamic CurrentItem { get { return Item; } }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 800;
        public int Height { get; set; } = 600;

        public void Activate()
        {
            owner.Active = this;
            activate?.Invoke();
        }

        public void Close()
        {
            close?.Invoke();
            owner.Remove(this);
        }
    }

    public class ExplorerClass : Explorer, Selection
    {
        private readonly List<object> selection = new List<object>();

        public NameSpace Session { get { return ApplicationClass.SharedSession; } }
        public Selection Selection { get { return this; } }

        /// <summary>
        /// The body is empty in this stub, while Outlook brings the explorer window to the
        /// foreground.
        /// </summary>
        public void Activate() { }

        /// <summary>
        /// Nothing in this stub ever fills the selection list, so Count is always 0 and enumeration
        /// yields nothing. In Outlook the selection holds the items selected in the explorer.
        /// </summary>
        int Selection.Count { get { return selection.Count; } }
        object Selection.this[object Index] { get { return Ids.At(selection, Index); } }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return selection.ToList().GetEnumerator();
        }
    }
}
