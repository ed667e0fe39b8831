// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): a small in-memory
// Outlook with only the types and members the add-in suite calls. One session is shared by
// every Application object of the process. Display() prints the mail and, when the environment
// variable OUTLOOK_STANDIN_DISPLAY_DIR names a folder, writes it there as <EntryID>.txt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlUserPropertyType { olText = 1 }

    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application
    {
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
    }

    [ComImport, Guid("00063002-0000-0000-C000-000000000046")]
    public interface NameSpace
    {
        void Logon(object Profile, object Password, object ShowDialog, object NewSession);
    }

    [ComImport, Guid("00063034-0000-0000-C000-000000000046")]
    public interface MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        UserProperties UserProperties { get; }
        void Save();
        void Display(object Modal = null);
    }

    [ComImport, Guid("0006303D-0000-0000-C000-000000000046")]
    public interface UserProperties : IEnumerable
    {
        int Count { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
        UserProperty Find(string Name, object Custom = null);
    }

    [ComImport, Guid("00063042-0000-0000-C000-000000000046")]
    public interface UserProperty
    {
        string Name { get; }
        object Value { get; set; }
    }

    public class ApplicationClass : Application
    {
        private static readonly NameSpaceClass session = new NameSpaceClass();

        public NameSpace GetNamespace(string Type)
        {
            return session;
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new MailItemClass();
        }
    }

    public class NameSpaceClass : NameSpace
    {
        public bool LoggedOn { get; private set; }

        public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
        {
            LoggedOn = true;
        }
    }

    public class MailItemClass : MailItem
    {
        private readonly UserPropertiesClass userProperties = new UserPropertiesClass();

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public UserProperties UserProperties { get { return userProperties; } }

        public void Save()
        {
            if (EntryID == null)
                EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public void Display(object Modal = null)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("EntryID: " + EntryID);
            text.AppendLine("Subject: " + Subject);
            foreach (UserProperty property in userProperties)
                text.AppendLine("UserProperty " + property.Name + ": " + property.Value);
            Console.Write(text);
            string folder = Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DISPLAY_DIR");
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, (EntryID ?? Guid.NewGuid().ToString("N")) + ".txt"), text.ToString());
            }
        }
    }

    public class UserPropertiesClass : UserProperties
    {
        private readonly List<UserProperty> properties = new List<UserProperty>();

        public int Count { get { return properties.Count; } }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty property = Find(Name) ?? new UserPropertyClass(Name);
            if (!properties.Contains(property))
                properties.Add(property);
            return property;
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return properties.Find(p => p.Name == Name);
        }

        public IEnumerator GetEnumerator()
        {
            return properties.GetEnumerator();
        }
    }

    public class UserPropertyClass : UserProperty
    {
        internal UserPropertyClass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }
}
