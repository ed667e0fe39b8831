using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

using Outlook = Microsoft.Office.Interop.Outlook;
using com.milato.cs4outlook.views.transferdialog;
using com.milato.cs4outlook.custom.transferdialog;
using com.milato.cs4outlook.models.transferdialog.dataobjects;
using com.milato.cs4outlook.models.trasnfermanager.dataobjects;
using com.milato.cs4outlook.custom;
using NLog;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.controllers.transferdialog
{
    public class ControllerViewNumberSelection
    {
        #region Constant

        /// <summary>
        /// Removes every character except digits, '+', the characters in the range '-'..'.' , '/',
        /// '\', parentheses, tab and space.
        /// </summary>
        private const string MATCH_PHONE_NUMBER_PATTERN = "([^0-9+-./\\()\t ])"; // To clean up the phone number before sending it to the gateway
        /// <summary>
        /// Removes parenthesised groups holding a letter or digit along with ".", "/", "\",
        /// parentheses, tab and space, so "+49 (0) 170/123" and "+49170123" compare as equal.
        /// </summary>
        private const string MATCH_PHONE_NUMBER_CLEAN = @"(\(.*[a-zA-Z0-9].*\)|[./\\()\t ])";
        /// <summary>
        /// Keeps only digits and '+'; selected numbers are stored in this form.
        /// </summary>
        private const string MATCH_PHONE_NUMBER_FINAL_CLEAN = @"[^0-9+]";

        #endregion

        #region Attributes

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Methods
        #region public

        /// <summary>
        /// Handles two senders: a RecipientNumberItem updates the "mark all" box from its rows, and
        /// the ViewNumberSelection itself pushes the "mark all" state down to every row.
        /// </summary>
        public static void ManageCheckBoxSelection(object sender, RoutedEventArgs e)
        {
            var item = sender as RecipientNumberItem;
            if (item != null)
            {
                var numberSelection = UIHelper.FindVisualParent<ViewNumberSelection>(item);
                if (numberSelection == null) return;
                
                var DataContent = numberSelection.DataContext as IList<RecipientAddressBookEntryWrapperObj>;

                // Checked only when every entry is selected; with an empty list All returns true,
                // so the box becomes checked.
                if (DataContent != null) 
                    numberSelection.cbMarkAll.IsChecked = DataContent.All(x => x.IsSelected);
            }
            else
            {
                //check witch view sended it
                var SenderNumberSelection = sender as ViewNumberSelection;
                if (SenderNumberSelection != null)
                {
                    var DataContent = SenderNumberSelection.DataContext as IList<RecipientAddressBookEntryWrapperObj>;
                    if (DataContent != null)
                    {
                        foreach (RecipientAddressBookEntryWrapperObj aRecipient in DataContent)
                            aRecipient.IsSelected = SenderNumberSelection.cbMarkAll.IsChecked.Value;
                    }
                }
            }
        }

        #region smartNumberSelection

        /// <summary>
        /// Gets the index of the first number of the source list that is not selected yet.
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="selectedList"></param>
        /// <returns>index of the number to be selected, source list count + 1 for manual input</returns>
        public static int SmartNumberSelection(List<string> sourceList, List<string> selectedList) // For the smart number selection
        {
            _logger.Trace("Starting smart number selection...");

            // Copies keep the caller's lists unchanged by the cleaning below.
            List<string> cleanSourceList   = new List<string>(sourceList); // to avoid manipulation of the parameter of the method
            List<string> cleanSelectionList = new List<string>(selectedList); // to avoid manipulation of the parameter of the method

            // remove forbidden characters from the phone numbers
            cleanSourceList = cleanSourceList.Select(t => Regex.Replace(t, MATCH_PHONE_NUMBER_CLEAN, "")).ToList(); // Pattern to clean up the phone numbers about some forbidden characters
            cleanSelectionList = cleanSelectionList.Select(t => Regex.Replace(t, MATCH_PHONE_NUMBER_CLEAN, "")).ToList(); // Pattern to clean up the phone numbers about some forbidden characters
            // get first tel which is not in user selection
            for (int i = 0; i < cleanSourceList.Count(); i++)
                if (!cleanSelectionList.Contains(cleanSourceList[i])) return i; // Return the number to be selected

            // Count + 1, not Count, is what the caller puts into SelectedIndex for the
            // manual-input case. Example: 3 numbers, all chosen, gives 4.
            return sourceList.Count + 1; // return "manual" (last number of combobox)
        }

        #endregion

        public static void AddNumberField(RecipientNumberItem recipientNumberItem)
        {
            _logger.Trace("Starting to add number field...");

            NumberEntry newNumber = new NumberEntry();
            newNumber.SetEntryStyle = NumberEntryStyle.AdditionalNumberInput;

            RecipientAddressBookEntryWrapperObj contact = recipientNumberItem.DataContext as RecipientAddressBookEntryWrapperObj;
            if (contact != null)
            {
                // The selected list is rebuilt from the current entries first, so the new field
                // skips numbers already chosen in existing fields.
                UpdateSelectedTelephoneNumber(recipientNumberItem);

                List<string> telephoneNumbers = contact.ListOfTelephoneNumbers.Select(x => x.Item2).ToList();
                int indexOfTel = SmartNumberSelection(telephoneNumbers, contact.SelectedTelephoneNumbers);
                _logger.Trace($"Add number field {indexOfTel}");

                newNumber.cbNumberEntry.SelectedIndex = indexOfTel;
            }

            // The field is added even when the item has no contact data context; in that case it
            // keeps its default selection.
            recipientNumberItem.StackPanelNumberEntry.Children.Add(newNumber);
        }

        public static void RemoveNumberField(RecipientNumberItem recipientNumberItem, NumberEntry numberEntry)
        {
            recipientNumberItem.StackPanelNumberEntry.Children.Remove(numberEntry);
        }

        /// <summary>
        /// Only the folder and namespace are released; the application object comes from the add-in
        /// module and is not released here.
        /// </summary>
        public static void OpenOutlookAddressBook(string smtpAddress) // opens the Outlook contacts folder
        {
            _logger.Info("Opening outlook adress book for " + smtpAddress);
            Outlook.Application outlapp = null;
            Outlook.NameSpace outNms = null;
            Outlook.MAPIFolder outFld = null;
            try
            {
                outlapp = AddinModule.CurrentInstance.OutlookApp as Outlook.Application;
                outNms = outlapp.GetNamespace("MAPI");
                outFld = outNms.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts);
                outFld.Display(); //open contacts folder
            } catch (Exception e)
            {
                ControllerExceptionsStatic.ProcessException(e); //don't do anything meaningful with the exception, just make sure the application does not crash.
            } finally
            {
                if (outFld != null) Marshal.ReleaseComObject(outFld);
                if (outNms != null) Marshal.ReleaseComObject(outNms);
            }
        }

        public static void UpdateSelectedTelephoneNumber(RecipientNumberItem recipientNumberItem)
        {
            if (recipientNumberItem == null) return;
            _logger.Debug($"Updating selected telephone number ({recipientNumberItem.firstNumberInputItem})...");

            RecipientAddressBookEntryWrapperObj contact = recipientNumberItem.DataContext as RecipientAddressBookEntryWrapperObj;
            if (contact == null) return;
            // Rebuilt from scratch on every call, so the list mirrors exactly the entries
            // currently shown.
            contact.SelectedTelephoneNumbers.Clear();
            foreach (var cntlMobj in recipientNumberItem.StackPanelNumberEntry.Children)
            {
                NumberEntry num = cntlMobj as NumberEntry;
                if (num != null)
                {
                    // SelectedIndex indexes ListOfTelephoneNumbers, so the combo box items must
                    // stay in the same order as that list. An entry with an empty list value falls
                    // back to the typed text.
                    if (num.cbNumberEntry.SelectedValue != null && !string.IsNullOrEmpty(contact.ListOfTelephoneNumbers[num.cbNumberEntry.SelectedIndex].Item2)) // combo box item
                        contact.SelectedTelephoneNumbers.Add(Regex.Replace(contact.ListOfTelephoneNumbers[num.cbNumberEntry.SelectedIndex].Item2, MATCH_PHONE_NUMBER_FINAL_CLEAN, "")); // combo box item
                    else if(!string.IsNullOrEmpty(num.cbNumberEntry.Text))// text of combo box i.e. mew numeber - manual
                        contact.SelectedTelephoneNumbers.Add(Regex.Replace(num.cbNumberEntry.Text, MATCH_PHONE_NUMBER_FINAL_CLEAN, ""));// text of combo box i.e. mew numeber - manual
                }
            }
        }

        public static string EscapeForbiddenCharactersInNumber(string number) // Used for manual numbers to escape forbidden characters before sending it to the gateway
        {
            return Regex.Replace(number, MATCH_PHONE_NUMBER_PATTERN, "");
        }

        #endregion
        #region internal

        /// <summary>
        /// With forced selection, the first entry starts with nothing selected so the user has to
        /// choose a number.
        /// </summary>
        internal static void InitiateNumberItem(RecipientNumberItem recipientNumberItem)
        {
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ForceSmsNumberSelection)
                recipientNumberItem.firstNumberInputItem.cbNumberEntry.SelectedIndex = -1;
        }

        internal static void InitiateNumberSelectionView(ViewNumberSelection numberSelectionView)
        {
            //Make Hint visible if force selection is enabled
            if (PersistentDataModelUserSettings.Instance.SmsGatewaySettings.ForceSmsNumberSelection)
                numberSelectionView.HintForceNumberSelection.Visibility = Visibility.Visible;
        }

        #endregion
        #endregion
    }
}
