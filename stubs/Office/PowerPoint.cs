// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint), with only the
// members the add-in calls. SaveCopyAs writes a copy and leaves the open presentation as it is.
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsDefault = 11 }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A4001")]
    public interface _Application
    {
        Presentation ActivePresentation { get; }
        LanguageSettings LanguageSettings { get; }
        COMAddIns COMAddIns { get; }
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A4002")]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("A0B2B3C6-2F0B-4B39-9E7D-0C1E6D7A4003")]
    public interface Presentation
    {
        string Name { get; }
        string Path { get; }
        void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
    }

    public class ApplicationClass : OfficeApplication, Application
    {
        private readonly PresentationClass presentation;

        public ApplicationClass(string presentationPath, int uiLanguageId) : base(uiLanguageId)
        {
            presentation = new PresentationClass(presentationPath);
        }

        public Presentation ActivePresentation { get { return presentation; } }
    }

    public class PresentationClass : OfficeDocument, Presentation
    {
        public PresentationClass(string fullName) : base(fullName)
        {
        }

        /// <summary>
        /// FileFormat and EmbedTrueTypeFonts are ignored in this stub, which copies the file as it
        /// is, while PowerPoint writes the copy in the requested format and can embed fonts.
        /// </summary>
        public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            SaveCopy(FileName);
        }
    }
}
