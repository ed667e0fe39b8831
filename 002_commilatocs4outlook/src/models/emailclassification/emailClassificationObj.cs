/*
 * Holds a list of classification settings together with an optional preselected entry id and a
 * flag that forces a selection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace com.milato.cs4outlook.models.emailclassification
{
    [Serializable]
    public class EmailClassificationObj
    {
        private List<EmailClassificationSettingsObj> _classificationSettingsList;

        public string PreselectionId { get; set; }
        public Boolean ForceSelection { get; set; }

        public List<EmailClassificationSettingsObj> ClassificationSettingsList
        {
            get
            {
                // Creating the list on first read means callers never get null and can add to it
                // directly, since there is no setter.
                if (_classificationSettingsList == null)
                    _classificationSettingsList = new List<EmailClassificationSettingsObj>();
                return _classificationSettingsList;
            }
        }
    }
}
