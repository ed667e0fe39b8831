// Stand-in for the Redemption library (namespace Redemption): the RDO objects the add-in calls,
// working over the in-memory Outlook of the Outlook stand-in, so an RDOMail and the Outlook
// MailItem with the same EntryID are one message. Part 002's own declarations (IRDOSession,
// IRDORecipients, IRDOUserProperties and the enums) are compiled in from 002's source folder.
//
// `new RDOSession()` makes a session; Logon() or setting MAPIOBJECT to Outlook's
// NameSpace.MAPIOBJECT attaches it to Outlook's session. Items.Add makes a message that enters
// its folder when first saved. Send submits without Outlook's Application.ItemSend. SaveAs writes
// the message to a file (a line per field, not the .msg format) that Import reads back.
// Property tags and internet headers (RDOMail[schemaName]) are the same fields as Outlook's
// PropertyAccessor sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Outlook;

namespace System.Runtime.InteropServices
{
    // Takes the place of the framework's attribute on 002's declarations, as in the Outlook
    // stand-in: with it, users of this assembly do not look for the "real" interop types.
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute(params string[] scopeAndIdentifier) { }
    }
}

namespace Redemption
{
    public enum rdoBodyFormat { olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    [ComImport, Guid("29AB7A12-B531-450E-8F7A-EA94C2F3C05F"), CoClass(typeof(RDOSessionClass))]
    public interface RDOSession : IRDOSession { }

    public interface RDORecipients : IRDORecipients { }

    public interface RDOUserProperties : IRDOUserProperties { }

    public interface RDOUserProperty
    {
        object Value { get; set; }
    }

    public interface RDOAddressBook { }

    public interface RDOAddressEntry
    {
        string SMTPAddress { get; }
        string FirstName { get; }
        string LastName { get; }
        string BusinessTelephoneNumber { get; }
    }

    public interface RDOAccounts : IEnumerable { }

    public interface RDOAccount
    {
        string Name { get; }
        string SMTPAddress { get; }
        bool IsExchange { get; }
        RDOStore Store { get; }
    }

    public interface RDOStores : IEnumerable
    {
        RDOStore DefaultStore { get; }
    }

    public interface RDOStore
    {
        string EntryID { get; }
        RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType);
    }

    public interface RDOExchangeMailboxStore : RDOStore
    {
        bool IsCached { get; }
        RDOAddressEntry Owner { get; }
    }

    public interface RDOFolder
    {
        RDOItems Items { get; }
    }

    public interface RDOItems : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
        RDOMail Add(object Type = null);
        void Sort(object Columns, object Descending = null);
    }

    public interface RDORecipient
    {
        string SMTPAddress { get; }
        int Type { get; set; }
    }

    public interface RDOAttachments : IEnumerable
    {
        int Count { get; }
        RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
        void Clear();
    }

    public interface RDOAttachment
    {
        string FileName { get; }
        string ContentID { get; set; }
        void SaveAsFile(string Path);
        void Save();
    }

    public interface RDOMail
    {
        string EntryID { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string RTFBody { get; set; }
        int BodyFormat { get; set; }
        string To { set; }
        bool Sent { get; set; }
        bool UnRead { get; set; }
        bool DeleteAfterSubmit { get; set; }
        DateTime SentOn { get; set; }
        DateTime ReceivedTime { get; set; }
        string SenderName { get; set; }
        string SenderEmailAddress { get; set; }
        string SentOnBehalfOfName { get; set; }
        string SentOnBehalfOfEmailAddress { get; set; }
        RDOAddressEntry SentOnBehalfOf { get; }
        RDOAccount Account { get; set; }
        RDORecipients Recipients { get; }
        RDOAttachments Attachments { get; }
        RDOUserProperties UserProperties { get; }
        object this[object PropTag] { get; set; }
        void Save();
        void Send();
        void Display(object Modal = null, object ParentWnd = null);
        void Delete(object DeleteFlags = null);
        void CopyTo(object DestFolderOrMessage);
        void SaveAs(string Path, object Type = null);
        void Import(string Path, object Type = null);
    }

    public class RDOSessionClass : RDOSession
    {
        private NameSpaceClass session;

        public object MAPIOBJECT
        {
            get { return session; }
            set { session = (NameSpaceClass)value; }
        }

        public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null, object NewSession = null, object ParentWindowHandle = null, object NoMail = null)
        {
            session = (NameSpaceClass)new ApplicationClass().Session;
        }

        public void Logoff()
        {
            session = null;
        }

        private NameSpaceClass Session
        {
            get
            {
                if (session == null)
                    throw new COMException("The session is not logged on.");
                return session;
            }
        }

        public RDOStores Stores { get { return new RDOStoresClass(Session); } }
        public RDOAccounts Accounts { get { return new RDOAccountsClass(Session); } }

        public RDOAddressEntry CurrentUser
        {
            get { Recipient user = Session.CurrentUser; return user == null ? null : new RDOAddressEntryClass(user.Name, user.Address); }
        }

        public RDOAddressBook AddressBook
        {
            // Throws in this stub, where Redemption returns the session's address book.
            get { throw new NotSupportedException("The stand-in Outlook has no address book."); }
        }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return RDOStoreClass.Default(Session.DefaultStore, FolderType);
        }

        /// <summary>
        /// EntryIDStore and Flags are ignored, and only mail items can be returned because of the
        /// cast to MailItemClass; Redemption opens any kind of message and uses the store ID when
        /// it is given.
        /// </summary>
        public RDOMail GetMessageFromID(string EntryIDMessage, object EntryIDStore = null, object Flags = null)
        {
            return RDOMailClass.Wrap((MailItemClass)Session.GetItemFromID(EntryIDMessage));
        }

        public RDOStore GetStoreFromID(string EntryIDStore, object Flags = null)
        {
            StoreClass store = Session.StoreList.FirstOrDefault(s => s.StoreID == EntryIDStore);
            if (store == null)
                throw new COMException("The store with the ID " + EntryIDStore + " could not be found.");
            return new RDOStoreClass(store);
        }

        public RDOAddressEntry GetAddressEntryFromID(string EntryID, object Flags = null)
        {
            // Throws in this stub, where Redemption returns the address entry with that ID.
            throw new NotSupportedException("The stand-in Outlook's address entries have no IDs.");
        }

        public object GetRDOObjectFromOutlookObject(object OutlookObject, object Unwrap = null)
        {
            NameSpaceClass attached = Session;
            if (OutlookObject is MailItemClass mail)
                return RDOMailClass.Wrap(mail);
            if (OutlookObject is FolderClass folder)
                return new RDOFolderClass(folder);
            if (OutlookObject is StoreClass store)
                return new RDOStoreClass(store);
            throw new ArgumentException("Not an object of the stand-in Outlook.", "OutlookObject");
        }
    }

    public class RDOStoresClass : RDOStores
    {
        private readonly NameSpaceClass session;

        internal RDOStoresClass(NameSpaceClass session)
        {
            this.session = session;
        }

        public RDOStore DefaultStore { get { return new RDOStoreClass(session.DefaultStore); } }

        public IEnumerator GetEnumerator()
        {
            return session.StoreList.Select(s => new RDOStoreClass(s)).ToList().GetEnumerator();
        }
    }

    public class RDOStoreClass : RDOStore
    {
        internal RDOStoreClass(StoreClass store)
        {
            Store = store;
        }

        internal StoreClass Store { get; private set; }
        public string EntryID { get { return Store.StoreID; } }

        public RDOFolder GetDefaultFolder(rdoDefaultFolders FolderType)
        {
            return Default(Store, FolderType);
        }

        internal static RDOFolder Default(StoreClass store, rdoDefaultFolders kind)
        {
            if (!Enum.IsDefined(typeof(OlDefaultFolders), (int)kind))
                throw new COMException("The store has no default folder " + kind + ".");
            return new RDOFolderClass(store.Folder((OlDefaultFolders)(int)kind));
        }
    }

    public class RDOAccountsClass : RDOAccounts
    {
        private readonly NameSpaceClass session;

        internal RDOAccountsClass(NameSpaceClass session)
        {
            this.session = session;
        }

        public IEnumerator GetEnumerator()
        {
            return session.AccountList.Select(a => new RDOAccountClass(a)).ToList().GetEnumerator();
        }
    }

    public class RDOAccountClass : RDOAccount
    {
        internal RDOAccountClass(AccountClass account)
        {
            Account = account;
        }

        internal AccountClass Account { get; private set; }
        public string Name { get { return Account.DisplayName; } }
        public string SMTPAddress { get { return Account.SmtpAddress; } }
        /// <summary>
        /// Always false in this stub, where Redemption reports true for an Exchange account.
        /// </summary>
        public bool IsExchange { get { return false; } }
        public RDOStore Store { get { return new RDOStoreClass((StoreClass)Account.DeliveryStore); } }
    }

    public class RDOAddressEntryClass : RDOAddressEntry
    {
        private readonly string name;

        internal RDOAddressEntryClass(string name, string smtpAddress)
        {
            this.name = (name ?? "").Trim();
            SMTPAddress = smtpAddress;
        }

        public string SMTPAddress { get; private set; }
        // The names come from the entry's display name ("First Last"); a plain SMTP entry carries no
        // telephone number.
        public string FirstName { get { return name.Split(' ')[0]; } }
        public string LastName { get { return name.Contains(" ") ? name.Substring(name.IndexOf(' ') + 1).Trim() : ""; } }
        public string BusinessTelephoneNumber { get { return null; } }
    }

    public class RDOFolderClass : RDOFolder, RDOItems
    {
        private string sortColumn;
        private bool sortDescending;

        internal RDOFolderClass(FolderClass folder)
        {
            Folder = folder;
        }

        internal FolderClass Folder { get; private set; }
        public RDOItems Items { get { return this; } }
        public int Count { get { return Folder.Contents.Count; } }

        public object this[object Index]
        {
            get
            {
                List<MailItemClass> items = Sorted();
                int i = Convert.ToInt32(Index);
                if (i < 1 || i > items.Count)
                    throw new COMException("Array index out of bounds.");
                return RDOMailClass.Wrap(items[i - 1]);
            }
        }

        public RDOMail Add(object Type = null)
        {
            return RDOMailClass.Wrap(new MailItemClass { PendingFolder = Folder });
        }

        // Columns names a property of the message, e.g. "ReceivedTime".
        public void Sort(object Columns, object Descending = null)
        {
            // In this stub the name, stripped of brackets and spaces, is looked up by reflection
            // as a public property of MailItemClass when the items are next read, so the sort
            // follows that class's property names.
            sortColumn = ((string)Columns).Trim('[', ']', ' ');
            sortDescending = Descending is bool descending && descending;
        }

        private List<MailItemClass> Sorted()
        {
            if (sortColumn == null)
                return Folder.Contents.ToList();
            var property = typeof(MailItemClass).GetProperty(sortColumn);
            IEnumerable<MailItemClass> sorted = sortDescending ? Folder.Contents.OrderByDescending(m => property.GetValue(m)) : Folder.Contents.OrderBy(m => property.GetValue(m));
            return sorted.ToList();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Sorted().Select(RDOMailClass.Wrap).ToList().GetEnumerator();
        }
    }

    public class RDOMailClass : RDOMail
    {
        private const string RtfTag = "http://schemas.microsoft.com/mapi/proptag/0x10090102";
        private const string SentRepresentingSmtp = "http://schemas.microsoft.com/mapi/proptag/0x0065001F";
        private static readonly ConditionalWeakTable<MailItemClass, RDOMailClass> wrappers = new ConditionalWeakTable<MailItemClass, RDOMailClass>();

        private RDOMailClass(MailItemClass mail)
        {
            Mail = mail;
        }

        // One RDOMail object per Outlook message.
        internal static RDOMailClass Wrap(MailItemClass mail)
        {
            return wrappers.GetValue(mail, m => new RDOMailClass(m));
        }

        public MailItemClass Mail { get; private set; }
        public string EntryID { get { return Mail.EntryID; } }
        public string Subject { get { return Mail.Subject; } set { Mail.Subject = value; } }
        public string Body { get { return Mail.Body; } set { Mail.Body = value; } }
        public string HTMLBody { get { return Mail.HTMLBody; } set { Mail.HTMLBody = value; } }
        public int BodyFormat { get { return (int)Mail.BodyFormat; } set { Mail.BodyFormat = (OlBodyFormat)value; } }
        public bool Sent { get { return Mail.Sent; } set { Mail.Sent = value; } }
        public bool UnRead { get { return Mail.UnRead; } set { Mail.UnRead = value; } }
        public bool DeleteAfterSubmit { get { return Mail.DeleteAfterSubmit; } set { Mail.DeleteAfterSubmit = value; } }
        public DateTime SentOn { get { return Mail.SentOn; } set { Mail.SentOn = value; } }
        public DateTime ReceivedTime { get { return Mail.ReceivedTime; } set { Mail.ReceivedTime = value; } }
        public string SentOnBehalfOfName { get { return Mail.SentOnBehalfOfName; } set { Mail.SentOnBehalfOfName = value; } }
        public RDORecipients Recipients { get { return new RDORecipientsClass((RecipientsClass)Mail.Recipients); } }
        public RDOAttachments Attachments { get { return new RDOAttachmentsClass((AttachmentsClass)Mail.Attachments); } }
        public RDOUserProperties UserProperties { get { return new RDOUserPropertiesClass((UserPropertiesClass)Mail.UserProperties); } }

        public string RTFBody
        {
            get { return this[RtfTag] as string ?? ""; }
            set { this[RtfTag] = value; Mail.BodyFormat = OlBodyFormat.olFormatRichText; }
        }

        public string To
        {
            set
            {
                ((RecipientsClass)Mail.Recipients).List.Clear();
                foreach (string address in (value ?? "").Split(';').Select(a => a.Trim()).Where(a => a != ""))
                    Mail.Recipients.Add(address);
            }
        }

        public string SenderName
        {
            get { return Mail.SenderName; }
            set { Mail.Sender = new AddressEntryClass(value, Mail.SenderEmailAddress); }
        }

        public string SenderEmailAddress
        {
            get { return Mail.SenderEmailAddress; }
            set { Mail.Sender = new AddressEntryClass(Mail.SenderName, value); }
        }

        public string SentOnBehalfOfEmailAddress
        {
            get { return this[SentRepresentingSmtp] as string; }
            set { this[SentRepresentingSmtp] = value; }
        }

        public RDOAddressEntry SentOnBehalfOf
        {
            get { return SentOnBehalfOfEmailAddress == null ? null : new RDOAddressEntryClass(SentOnBehalfOfName, SentOnBehalfOfEmailAddress); }
        }

        public RDOAccount Account
        {
            get { AccountClass account = (AccountClass)Mail.SendUsingAccount; return account == null ? null : new RDOAccountClass(account); }
            set { Mail.SendUsingAccount = ((RDOAccountClass)value).Account; }
        }

        // A missing property reads as null.
        public object this[object PropTag]
        {
            get { object value; return Mail.Fields.TryGetValue(PropertyAccessorClass.Key((string)PropTag), out value) ? value : null; }
            set { Mail.Fields[PropertyAccessorClass.Key((string)PropTag)] = value; }
        }

        public void Save()
        {
            Mail.Save();
        }

        public void Send()
        {
            Mail.Submit();
        }

        public void Display(object Modal = null, object ParentWnd = null)
        {
            Mail.Display(Modal);
        }

        // redDeleteFlags.dfMoveToDeletedItems moves the message to Deleted Items; otherwise it is gone.
        public void Delete(object DeleteFlags = null)
        {
            if (DeleteFlags is redDeleteFlags flags && flags == redDeleteFlags.dfMoveToDeletedItems)
                Mail.Delete();
            else
                Mail.Remove();
        }

        public void CopyTo(object DestFolderOrMessage)
        {
            MailItemClass target = DestFolderOrMessage is RDOFolderClass folder
                ? ((RDOMailClass)folder.Add()).Mail
                : ((RDOMailClass)DestFolderOrMessage).Mail;
            // In this stub the copy passes through SaveAs and Import, so only the fields they
            // write are carried over (UnRead, DeleteAfterSubmit and the sending account are not),
            // whereas Redemption copies every property of the message.
            string file = Path.GetTempFileName();
            try
            {
                SaveAs(file);
                Wrap(target).Import(file);
            }
            finally
            {
                File.Delete(file);
            }
            if (DestFolderOrMessage is RDOFolderClass)
                target.Save();
        }

        /// <summary>
        /// Type is ignored in this stub, unlike Redemption, where it chooses the output format.
        /// </summary>
        public void SaveAs(string Path, object Type = null)
        {
            List<string> lines = new List<string>
            {
                Line("Subject", Mail.Subject),
                Line("BodyFormat", ((int)Mail.BodyFormat).ToString()),
                Line("HTMLBody", Mail.HTMLBody),
                Line("Body", Mail.Body),
                Line("Sent", Mail.Sent.ToString()),
                Line("SentOn", Mail.SentOn.ToString("o")),
                Line("ReceivedTime", Mail.ReceivedTime.ToString("o")),
            };
            if (Mail.Sender != null)
                lines.Add(Line("Sender", Mail.Sender.Name, Mail.Sender.Address));
            foreach (RecipientClass recipient in Mail.Recipients)
                lines.Add(Line("Recipient", recipient.Name, recipient.Address ?? "", recipient.Type.ToString()));
            foreach (AttachmentClass attachment in Mail.Attachments)
                lines.Add(Line("Attachment", attachment.FileName, Convert.ToBase64String(attachment.Content), ((int)attachment.Type).ToString(), (attachment.Field(RDOAttachmentClass.ContentIdTag) as string) ?? ""));
            foreach (UserPropertyClass property in Mail.UserProperties)
                lines.Add(Line("UserProperty", property.Name, property.Value?.GetType().FullName ?? "", Convert.ToString(property.Value, System.Globalization.CultureInfo.InvariantCulture)));
            foreach (KeyValuePair<string, object> field in Mail.Fields)
                lines.Add(Line("Field", field.Key, field.Value?.GetType().FullName ?? "", Convert.ToString(field.Value, System.Globalization.CultureInfo.InvariantCulture)));
            File.WriteAllLines(Path, lines);
        }

        /// <summary>
        /// Type is ignored in this stub, unlike Redemption, where it says how the file is to be
        /// read.
        /// </summary>
        public void Import(string Path, object Type = null)
        {
            foreach (string line in File.ReadAllLines(Path))
            {
                string[] parts = line.Split(' ');
                string[] v = parts.Skip(1).Select(p => Encoding.UTF8.GetString(Convert.FromBase64String(p))).ToArray();
                switch (parts[0])
                {
                    case "Subject": Mail.Subject = v[0]; break;
                    case "HTMLBody": if (v[0] != "") Mail.HTMLBody = v[0]; break;
                    case "Body": if (Mail.HTMLBody == "") Mail.Body = v[0]; break;
                    case "BodyFormat": Mail.BodyFormat = (OlBodyFormat)int.Parse(v[0]); break;
                    case "Sent": Mail.Sent = bool.Parse(v[0]); break;
                    case "SentOn": Mail.SentOn = DateTime.Parse(v[0], null, System.Globalization.DateTimeStyles.RoundtripKind); break;
                    case "ReceivedTime": Mail.ReceivedTime = DateTime.Parse(v[0], null, System.Globalization.DateTimeStyles.RoundtripKind); break;
                    case "Sender": Mail.Sender = new AddressEntryClass(v[0], v[1]); break;
                    case "Recipient":
                        Recipient recipient = Mail.Recipients.Add(v[1] == "" ? v[0] : v[0] + " <" + v[1] + ">");
                        recipient.Type = int.Parse(v[2]);
                        break;
                    case "Attachment":
                        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(file);
                        file = System.IO.Path.Combine(file, v[0]);
                        File.WriteAllBytes(file, Convert.FromBase64String(v[1]));
                        Attachment attachment = Mail.Attachments.Add(file, (OlAttachmentType)int.Parse(v[2]));
                        File.Delete(file);
                        Directory.Delete(System.IO.Path.GetDirectoryName(file));
                        if (v[3] != "")
                            attachment.PropertyAccessor.SetProperty(RDOAttachmentClass.ContentIdTag, v[3]);
                        break;
                    case "UserProperty":
                        Mail.UserProperties.Add(v[0], OlUserPropertyType.olText, false, 1).Value = Value(v[1], v[2]);
                        break;
                    case "Field": Mail.Fields[v[0]] = Value(v[1], v[2]); break;
                }
            }
        }

        private static string Line(string name, params string[] values)
        {
            return name + " " + string.Join(" ", values.Select(x => Convert.ToBase64String(Encoding.UTF8.GetBytes(x ?? ""))));
        }

        private static object Value(string typeName, string text)
        {
            return typeName == "" ? null : Convert.ChangeType(text, System.Type.GetType(typeName), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class RDORecipientsClass : RDORecipients
    {
        private readonly RecipientsClass recipients;

        internal RDORecipientsClass(RecipientsClass recipients)
        {
            this.recipients = recipients;
        }

        // Source is an address, or a recipient of another message to copy.
        public RDORecipient Add(object Source)
        {
            if (Source is RDORecipientClass other)
            {
                RecipientClass copy = (RecipientClass)recipients.Add(other.Recipient.Address == null ? other.Recipient.Name : other.Recipient.Name + " <" + other.Recipient.Address + ">");
                copy.Type = other.Type;
                return new RDORecipientClass(copy);
            }
            return new RDORecipientClass((RecipientClass)recipients.Add((string)Source));
        }

        public RDORecipient GetFirst()
        {
            return recipients.Count == 0 ? null : new RDORecipientClass((RecipientClass)recipients[1]);
        }

        public bool ResolveAll(object ShowDialog = null, object ParentWndHandle = null)
        {
            // ShowDialog and ParentWndHandle are ignored, so no dialog is ever shown for names
            // that do not resolve, as Redemption can show one.
            return recipients.ResolveAll();
        }

        public void Clear()
        {
            recipients.List.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return recipients.List.Select(r => new RDORecipientClass(r)).ToList().GetEnumerator();
        }
    }

    public class RDORecipientClass : RDORecipient
    {
        internal RDORecipientClass(RecipientClass recipient)
        {
            Recipient = recipient;
        }

        internal RecipientClass Recipient { get; private set; }
        public int Type { get { return Recipient.Type; } set { Recipient.Type = value; } }

        public string SMTPAddress
        {
            get { Recipient.Resolve(); return Recipient.Address; }
        }
    }

    public class RDOAttachmentsClass : RDOAttachments
    {
        private readonly AttachmentsClass attachments;

        internal RDOAttachmentsClass(AttachmentsClass attachments)
        {
            this.attachments = attachments;
        }

        public int Count { get { return attachments.Count; } }

        public RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            if (Source is RDOMailClass mail)
                Source = mail.Mail;
            return new RDOAttachmentClass((AttachmentClass)attachments.Add(Source, Type, Position, DisplayName));
        }

        public void Clear()
        {
            attachments.List.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return attachments.List.Select(a => new RDOAttachmentClass(a)).ToList().GetEnumerator();
        }
    }

    public class RDOAttachmentClass : RDOAttachment
    {
        internal const string ContentIdTag = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
        private readonly AttachmentClass attachment;

        internal RDOAttachmentClass(AttachmentClass attachment)
        {
            this.attachment = attachment;
        }

        public string FileName { get { return attachment.FileName; } }

        public string ContentID
        {
            get { return attachment.Field(ContentIdTag) as string; }
            set { attachment.PropertyAccessor.SetProperty(ContentIdTag, value); }
        }

        public void SaveAsFile(string Path)
        {
            attachment.SaveAsFile(Path);
        }

        // Changes are stored at once in this stand-in.
        public void Save() { }
    }

    public class RDOUserPropertiesClass : RDOUserProperties
    {
        private readonly UserPropertiesClass properties;

        internal RDOUserPropertiesClass(UserPropertiesClass properties)
        {
            this.properties = properties;
        }

        public RDOUserProperty Add(string Name, rdoUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            return new RDOUserPropertyClass(properties.Add(Name, (OlUserPropertyType)(int)Type, AddToFolderFields, DisplayFormat));
        }

        public IEnumerator GetEnumerator()
        {
            return properties.List.Select(p => new RDOUserPropertyClass(p)).ToList().GetEnumerator();
        }
    }

    public class RDOUserPropertyClass : RDOUserProperty
    {
        private readonly UserProperty property;

        internal RDOUserPropertyClass(UserProperty property)
        {
            this.property = property;
        }

        public object Value { get { return property.Value; } set { property.Value = value; } }
    }
}
