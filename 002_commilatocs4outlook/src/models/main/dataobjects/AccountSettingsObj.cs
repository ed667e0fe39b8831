/*
 * Holds the settings of one user account: server URL, sender name, phone and address, the
 * responsible Outlook account and the time terms of use were last accepted. The constructor
 * subscribes the object to its own PropertyChanged event, so assigning a different ServerUrl
 * clears the accepted-terms date. A second small class records the outcome and timing of one
 * server availability check.
 */
using System;
using System.Collections.Generic;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.custom.helpers;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Xml.Serialization;

namespace com.milato.cs4outlook.models.main.dataobjects
{
    [XmlRoot]
    public class AccountSettingsObj : ModelBase, ICloneable
    {
        private string _serverUrl;
        private string _firstName;
        private string _lastName;
        private string _senderPhone;
        private string _responsibleOutlookAccountSMTP;

        private bool _isUserenabledServerUrl;
        private bool _isUserenabledFirstName;
        private bool _isUserenabledLastName;
        private bool _isUserenabledSenderPhone;

        public string ServerUrl
        {
            get
            {
                return _serverUrl;
            }
            set
            {
                // Returning early on an equal value raises no PropertyChanged, so re-assigning the
                // same URL keeps LastAcceptedTermsOfUse.
                if (_serverUrl == value) return;
                _serverUrl = value;
                OnPropertyChanged("ServerUrl");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _lastAcceptedTermsOfUse = null;

        /// <summary>
        /// Raises no notification itself. ServerUrl's handler sets it back to null whenever a
        /// different URL is assigned, so code that sets both must set ServerUrl first.
        /// </summary>
        public DateTime? LastAcceptedTermsOfUse
        {
            get => _lastAcceptedTermsOfUse;
            set => _lastAcceptedTermsOfUse = value;
        }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }

        public string SenderPhone
        {
            get
            {
                return _senderPhone;
            }
            set
            {
                _senderPhone = value;
                OnPropertyChanged("SenderPhone");
            }
        }

        public string EMailAddress { get; set; }

        public string ResponsibleOutlookAccountSMTP
        {
            get
            {
                return _responsibleOutlookAccountSMTP;
            }
            set
            {
                _responsibleOutlookAccountSMTP = value;
                OnPropertyChanged("ResponsibleOutlookAccountSMTP");
            }
        }

        [XmlIgnore]
        public string SenderEmailAddress => ResponsibleOutlookAccountSMTP ?? EMailAddress;

        public DelegationType? SendOnBehalfDelegationType { get; set; }

        /// <summary>
        /// Upper-cases with the current culture, and yields null when EMailAddress is null.
        /// </summary>
        public string EMailAddressUpperCase => EMailAddress?.ToUpper();

        [XmlIgnore]
        public List<string> ServerLanguagePacks
        {
            get { return _serverLanguagePacks; }
            set { _serverLanguagePacks = value; }
        }

        public string FullName
        {
            // Null parts become empty strings, so FirstName "Ann" with a null LastName gives "Ann
            // " with a trailing space.
            get { return FirstName + " " + LastName; }
        }

        public bool IsUserenabledServerUrl
        {
            // The field stores the inverse, so its default false reads as true. Each of these four
            // flags is user-enabled until it is explicitly set to false.
            get => !_isUserenabledServerUrl;
            set => _isUserenabledServerUrl = !value;
        }

        public bool IsUserenabledFirstName
        {
            get => !_isUserenabledFirstName;
            set => _isUserenabledFirstName = !value;
        }

        public bool IsUserenabledLastName
        {
            get => !_isUserenabledLastName;
            set => _isUserenabledLastName = !value;
        }

        public bool IsUserenabledSenderPhone
        {
            get => !_isUserenabledSenderPhone;
            set => _isUserenabledSenderPhone = !value;
        }


        private List<string> _serverLanguagePacks = new List<string>();

        public AccountSettingsObj()
        {
            PropertyChanged += AccountSettingsObj_OnServerUrlChanged;
        }

        /// <summary>
        /// Runs for every property change but acts only on ServerUrl, resetting the terms date to
        /// null, the default of DateTime?.
        /// </summary>
        private void AccountSettingsObj_OnServerUrlChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AccountSettingsObj thiz = sender as AccountSettingsObj;
            if (thiz != null && e.PropertyName == "ServerUrl")
                thiz.LastAcceptedTermsOfUse = default;
        }

        public object Clone()
        {
            // Makes a shallow copy, so ServerLanguagePacks and other references are shared with
            // the original, and changing the copy's list changes both.
            return MemberwiseClone();
        }
    }

    class AvailabilityCheckObj
    {
        public bool Positive { get; set; }
        public string ServerURL { get; set; }
        public string ExceptionMassage { get; set; }
        public DateTime RequestTime { get; set; }
        public DateTime ResponseTime { get; set; }
        public int UsedTimeout { get; set; }
        public bool WasCanceled { get; set; }
        
        /// <summary>
        /// If ResponseTime was never set it is DateTime.MinValue, which makes this duration
        /// negative.
        /// </summary>
        public TimeSpan ResponseDuration => ResponseTime - RequestTime;

        public AvailabilityCheckObj(string serverUrl, DateTime requestTime, int timeout)
        {
            ServerURL = serverUrl;
            RequestTime = requestTime;
            UsedTimeout = timeout;
        }
    }
}
