// Stand-in for the shared Office object model (Microsoft.Office.Core), with only the members the
// add-ins call, plus OfficeApplication and OfficeDocument, the common part of the Word, Excel and
// PowerPoint stand-ins: an application with one open document whose content is a real file.
// Saving a copy copies that file, so a document whose file is gone can't be saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID { msoLanguageIDUI = 2 }

    public enum MsoTriState { msoTriStateMixed = -2 }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A1001")]
    public interface LanguageSettings
    {
        int get_LanguageID(MsoAppLanguageID Id);
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A1002")]
    public interface COMAddIns
    {
        int Count { get; }
        COMAddIn Item(ref object Index);
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A1003")]
    public interface COMAddIn
    {
        string ProgId { get; }
        bool Connect { get; }
        string Description { get; }
    }

    public class LanguageSettingsClass : LanguageSettings
    {
        private readonly int uiLanguageId;

        public LanguageSettingsClass(int uiLanguageId)
        {
            this.uiLanguageId = uiLanguageId;
        }

        public int get_LanguageID(MsoAppLanguageID Id)
        {
            return uiLanguageId;
        }
    }

    public class COMAddInsClass : COMAddIns
    {
        private readonly List<COMAddIn> addIns = new List<COMAddIn>();

        public int Count { get { return addIns.Count; } }

        /// <summary>1-based, as in Office.</summary>
        public COMAddIn Item(ref object Index)
        {
            return addIns[Convert.ToInt32(Index) - 1];
        }

        public void Add(COMAddIn addIn)
        {
            addIns.Add(addIn);
        }
    }

    public class COMAddInClass : COMAddIn
    {
        public COMAddInClass(string progId, string description, bool connect)
        {
            ProgId = progId;
            Description = description;
            Connect = connect;
        }

        public string ProgId { get; private set; }
        public bool Connect { get; private set; }
        public string Description { get; private set; }
    }

    /// <summary>What the three host applications share: UI language and loaded add-ins.</summary>
    public abstract class OfficeApplication
    {
        protected OfficeApplication(int uiLanguageId)
        {
            LanguageSettings = new LanguageSettingsClass(uiLanguageId);
            COMAddIns = new COMAddInsClass();
        }

        public LanguageSettings LanguageSettings { get; private set; }
        public COMAddIns COMAddIns { get; private set; }
    }

    /// <summary>An open document: its content is the file at FullName.</summary>
    public abstract class OfficeDocument
    {
        protected OfficeDocument(string fullName)
        {
            FullName = System.IO.Path.GetFullPath(fullName);
        }

        public string FullName { get; protected set; }
        public string Name { get { return System.IO.Path.GetFileName(FullName); } }
        public string Path { get { return System.IO.Path.GetDirectoryName(FullName); } }

        protected void SaveCopy(string fileName)
        {
            string target = System.IO.Path.GetFullPath(fileName);
            if (target != FullName)
                File.Copy(FullName, target, true);
        }
    }
}
