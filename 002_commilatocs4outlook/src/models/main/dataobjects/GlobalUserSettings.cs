/*
 * Holds proxy settings shared across accounts: address, port, credentials, the proxy type the user
 * chose and, kept out of XML, the type detected at runtime. Each IsUserenabled flag stores its
 * inverse in the backing field, so all of them read true until set false.
 */
using System.Xml.Serialization;
using com.milato.cs4outlook.controllers.main;

namespace com.milato.cs4outlook.models.main.dataobjects
{
    //Use this class for settings, which need to applied qlobaly.
    public class GlobalUserSettings : ModelBase
    {
        public string ProxyUrl { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
        
        // user selected proxy setting type
        public ProxyTypes ProxyType { get; set; }
        
        // Detected current proxy setting type of also user selected auto
        [XmlIgnore]
        public ProxyTypes CurrentProxyType { get; set; }

        /// <summary>
        /// Inverted storage: the default false field makes the getter return true, and setting
        /// false stores true.
        /// </summary>
        private bool _isUserenabledProxySelection;

        public bool IsUserenabledProxySelection
        {
            get { return !_isUserenabledProxySelection; }
            set { _isUserenabledProxySelection = !value; }
        }

        private bool _isUserenabledProxyUrl;
        public bool IsUserenabledProxyUrl
        {
            get { return !_isUserenabledProxyUrl; }
            set { _isUserenabledProxyUrl = !value; }
        }

        private bool _isUserenabledProxyPort;

        public bool IsUserenabledProxyPort
        {
            get { return !_isUserenabledProxyPort; }
            set { _isUserenabledProxyPort = !value; }
        }

        private bool _isUserenabledProxyUser;
        public bool IsUserenabledProxyUser
        {
            get { return !_isUserenabledProxyUser; }
            set { _isUserenabledProxyUser = !value; }
        }

        private bool _isUserenabledProxyPassword;
        public bool IsUserenabledProxyPassword
        {
            get { return !_isUserenabledProxyPassword; }
            set { _isUserenabledProxyPassword = !value; }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the inverted flags, so the copy reads the
        /// same values.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

    }
}
