using System;
using System.Xml.Serialization;
using com.milato.cs4outlook.models.main;

namespace com.milato.cs4outlook.models.emailclassification
{
    /// <summary>
    /// Content of CS4OutlookEmailClassifications.xml: one classification list per server URL,
    /// and the state of the labels in use.
    /// </summary>
    [Serializable]
    public class PersistentDataModelEmailClassification
    {
        public static PersistentDataModelEmailClassification Instance { get; set; } = new PersistentDataModelEmailClassification();

        public SerializableDictionary<string, EmailClassificationObj> ListOfClassificationSets { get; set; } = new SerializableDictionary<string, EmailClassificationObj>();

        [XmlIgnore]
        public bool IsClassificationFeatureActive { get; set; }

        [XmlIgnore]
        public EmailClassificationObj ActiveClassificationObjectList { get; set; }

        [XmlIgnore]
        public EmailClassificationSettingsObj SelectedClassification { get; set; }
    }
}
