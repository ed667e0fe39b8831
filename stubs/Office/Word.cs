// Stand-in for Word's object model (Microsoft.Office.Interop.Word), with only the members the
// add-in calls. SaveAs2 writes the document to the new file and binds the open document to it,
// as Word does. The Save As dialog asks on the console: it reads a file name from standard input
// (an empty line cancels).
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdWordDialog { wdDialogFileSaveAs = 84 }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A2001")]
    public interface _Application
    {
        Document ActiveDocument { get; }
        Dialogs Dialogs { get; }
        LanguageSettings LanguageSettings { get; }
        COMAddIns COMAddIns { get; }
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A2002")]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A2003")]
    public interface Document
    {
        bool Saved { get; }
        string Name { get; }
        string Path { get; }
        void SaveAs2(ref object FileName);
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A2004")]
    public interface Dialogs
    {
        Dialog this[WdWordDialog Index] { get; }
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A2005")]
    public interface Dialog
    {
        int Display(ref object TimeOut);
    }

    public class ApplicationClass : OfficeApplication, Application, Dialogs
    {
        private readonly DocumentClass document;

        public ApplicationClass(string documentPath, int uiLanguageId) : base(uiLanguageId)
        {
            document = new DocumentClass(documentPath);
        }

        public Document ActiveDocument { get { return document; } }
        public Dialogs Dialogs { get { return this; } }

        Dialog Dialogs.this[WdWordDialog Index]
        {
            get { return new SaveAsDialog(document); }
        }
    }

    public class DocumentClass : OfficeDocument, Document
    {
        public DocumentClass(string fullName) : base(fullName)
        {
            Saved = true;
        }

        public bool Saved { get; set; }

        public void SaveAs2(ref object FileName)
        {
            SaveCopy((string)FileName);
            FullName = System.IO.Path.GetFullPath((string)FileName);
            Saved = true;
        }
    }

    /// <summary>Word's Save As dialog: Display returns -1 (Save, Name is set) or 0 (Cancel).</summary>
    public class SaveAsDialog : Dialog
    {
        public SaveAsDialog(DocumentClass document)
        {
            Name = document.FullName;
        }

        public string Name { get; private set; }

        public int Display(ref object TimeOut)
        {
            Console.Write("Save As [" + Name + "] (empty line cancels): ");
            string answer = Console.ReadLine();
            if (string.IsNullOrWhiteSpace(answer))
                return 0;
            Name = answer.Trim();
            return -1;
        }
    }
}
