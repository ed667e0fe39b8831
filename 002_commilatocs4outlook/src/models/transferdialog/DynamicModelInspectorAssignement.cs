using System.Collections.Generic;
using System.Windows;
using com.milato.cs4outlook.models.emailclassification;
using Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.models.transferdialog
{
    /// <summary>
    /// What belongs to which compose window: its classification label, and the condition,
    /// transfer and terms-of-use windows open for it (they are centred on it when it is activated).
    /// </summary>
    public class DynamicModelInspectorAssignement
    {
        public static DynamicModelInspectorAssignement Instance { get; } = new DynamicModelInspectorAssignement();

        public Dictionary<Inspector, EmailClassificationSettingsObj> SelectedClassificationList { get; } = new Dictionary<Inspector, EmailClassificationSettingsObj>();

        public List<Window> ConditionDialogList { get; } = new List<Window>();

        public List<Window> TransferDialogList { get; } = new List<Window>();

        public List<Window> TermsOfUseWindowList { get; } = new List<Window>();
    }
}
