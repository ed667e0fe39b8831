// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel), with only the members the
// add-in calls. SaveCopyAs writes a copy and leaves the open workbook as it is.
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A3001")]
    public interface _Application
    {
        Workbook ActiveWorkbook { get; }
        LanguageSettings LanguageSettings { get; }
        COMAddIns COMAddIns { get; }
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A3002")]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A3003")]
    public interface Workbook
    {
        string Name { get; }
        string Path { get; }
        void SaveCopyAs(object Filename);
    }

    public class ApplicationClass : OfficeApplication, Application
    {
        private readonly WorkbookClass workbook;

        /// <summary>
        /// Unlike Excel's ApplicationClass, whose constructor takes no arguments and starts Excel,
        /// this one is given the active workbook's path and the UI language id.
        /// </summary>
        public ApplicationClass(string workbookPath, int uiLanguageId) : base(uiLanguageId)
        {
            workbook = new WorkbookClass(workbookPath);
        }

        public Workbook ActiveWorkbook { get { return workbook; } }
    }

    public class WorkbookClass : OfficeDocument, Workbook
    {
        public WorkbookClass(string fullName) : base(fullName)
        {
        }

        public void SaveCopyAs(object Filename)
        {
            SaveCopy((string)Filename);
        }
    }
}
