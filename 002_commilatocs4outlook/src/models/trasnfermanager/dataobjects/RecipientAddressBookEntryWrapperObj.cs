/*
 * Wraps one address-book recipient: plain properties that XML serialization writes, plus
 * XmlIgnore-marked view state that it skips. A new object starts selected at full opacity;
 * changing IsSelected dims it to 0.45 or restores 1.0, raising a notification for Opacity and then
 * for IsSelected. Telephone numbers are kept as label-number pairs and turned into text on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Office.Interop.Outlook;

namespace com.milato.cs4outlook.models.trasnfermanager.dataobjects
{
    public class RecipientAddressBookEntryWrapperObj : ModelBase
    {
        public string TransferID { get; set; }

        public string Name { get; set; }
        public string FirstName { get; set; }

        public string SmtpAddress { get; set; }

        public bool HasContent { get; set; }

        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                string returnValue = "";
                if (!String.IsNullOrEmpty(this.FirstName))
                    returnValue += this.FirstName + " ";
                if (!String.IsNullOrEmpty(this.Name))
                    returnValue += this.Name;
                if (!String.IsNullOrEmpty(returnValue))
                    returnValue += " <" + this.SmtpAddress + ">";
                else
                    returnValue = this.SmtpAddress;
                return returnValue;
            }
        }


        private bool _isSelected;

        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // The field is stored before Opacity changes, so a handler reacting to the Opacity
                // notification already sees the new selection.
                _isSelected = value;
                if (_isSelected)
                    this.Opacity = 1.0d;
                else
                    this.Opacity = 0.45d;
                OnPropertyChanged("IsSelected");
            }
        }


        private double _opacity = 1.0d;
        [XmlIgnore]
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        [XmlIgnore]
        public List<Tuple<string, string>> ListOfTelephoneNumbers { get; set; }

        /// <summary>First and last names the address book holds for the address.</summary>
        [XmlIgnore]
        public List<string> ListFirstNames { get; } = new List<string>();

        [XmlIgnore]
        public List<string> ListLastNames { get; } = new List<string>();

        /// <summary>
        /// Each pair becomes "(label) number", e.g. ("Work", "123") gives "(Work) 123"; a fresh
        /// list is built per read, so adding to it changes nothing stored.
        /// </summary>
        [XmlIgnore]
        public List<string> FormattedListOfTelephoneNumbers
        {
            get
            {
                List<string> returnList = new List<string>();
                foreach (Tuple<string, string> telephoneNumber in this.ListOfTelephoneNumbers)
                {
                    returnList.Add("(" + telephoneNumber.Item1 + ") " + telephoneNumber.Item2);
                }
                return returnList;
            }
        }

        /// <summary>
        /// Get-only, so the same list lives as long as the object; callers change its contents
        /// rather than replace it.
        /// </summary>
        private List<string> _selectedTelephoneNumbers = new List<string>();
        public List<string> SelectedTelephoneNumbers 
        { 
            get
            {
                return _selectedTelephoneNumbers;
            }
        }

        public RecipientAddressBookEntryWrapperObj()
        {
            this.ListOfTelephoneNumbers = new List<Tuple<string, string>>();
            // Sets the field, not the property, so no notification fires and Opacity keeps its
            // initial 1.0, matching the selected state.
            this._isSelected = true;
        }
    }
}
