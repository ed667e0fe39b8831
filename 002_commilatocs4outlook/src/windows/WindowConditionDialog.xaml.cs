/*
 * Shows a dialog telling the user that a condition could not be enabled or disabled, with header
 * and description text taken from the language dictionary according to the condition type. On
 * construction it captures Outlook's active inspector and registers itself in the shared
 * ConditionDialogList. Once loaded, it centres itself over that inspector, scaled by the DPI
 * factor. Its button removes it from that list, releases the inspector COM reference and closes
 * the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.milato.cs4outlook.custom;
using com.milato.cs4outlook.models.transferdialog;
using Microsoft.Office.Interop.Outlook;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.windows
{
    /// <summary>
    /// Interaktionslogik für WindowConditionDialog.xaml
    /// </summary>
    public partial class WindowConditionDialog : Window
    {
        public Inspector ResponsibleInspector { get; private set; }

        public WindowConditionDialog(ConditionResultValue condition)
        {
            InitializeComponent();
            // XAML bindings in this dialog resolve against the condition's message, not the
            // condition itself.
            DataContext = condition.Message;
            // Get interface strings from language dictionary:
            if (condition.ConditionType == ConditionType.CantActivateCondition)
            {
                // CantActivateCondition uses the "Enabled" header key. Any type other than the two
                // handled here leaves the header as the XAML sets it and shows a fixed English
                // text.
                this.lbHeader.Content = LanguageDictionary.Current.Translate<String>("ConditionDialogEnabledHeader", "Content");
                this.tbDiscription.Text = LanguageDictionary.Current.Translate<String>("ConditionDialogEnableInfoMsg", "Text");
            }
            else if (condition.ConditionType == ConditionType.CantDeactivateCondition)
            {
                this.lbHeader.Content = LanguageDictionary.Current.Translate<String>("ConditionDisableDialogHeader", "Content");
                this.tbDiscription.Text = LanguageDictionary.Current.Translate<String>("ConditionDialogDisableInfoMsg", "Text");
            }
            else
                this.tbDiscription.Text = "Condition type was not defined.";

            // ActiveInspector can return null when no inspector is open, which is why both the
            // Loaded handler and the button check for null.
            this.ResponsibleInspector = AddinModule.CurrentInstance.OutlookApp.ActiveInspector();
            DynamicModelInspectorAssignement.Instance.ConditionDialogList.Add(this);

            Loaded += (c, d) =>
            {
                if (this.ResponsibleInspector == null)
                    return;
                // Example: inspector Left 100, Width 800 and dialog Width 400 give 100 + 400 - 200
                // = 300, which is then multiplied by the DPI scale factor; Top is derived the same
                // way.
                this.Left = (this.ResponsibleInspector.Left + this.ResponsibleInspector.Width / 2 - this.Width / 2) * UIHelper.CalculateDpiScaleFactor();
                this.Top = (this.ResponsibleInspector.Top + this.ResponsibleInspector.Height / 2 - this.Height / 2) * UIHelper.CalculateDpiScaleFactor();
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DynamicModelInspectorAssignement.Instance.ConditionDialogList.Remove(this);
            if (this.ResponsibleInspector != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.ResponsibleInspector);

            this.Close();
        }
    }
}
