// Language file format (one file per culture, named <culture>.xml, e.g. languages/en-GB.xml):
//
//   <?xml version="1.0" encoding="utf-8"?>
//   <Dictionary Culture="en-GB" UNIXBuildTimeStamp="1700000000">
//     <Value Id="SendWithSyvarioBtn" Text="Send securely" ToolTip="..." />
//   </Dictionary>
//
// One <Value> per key (uid) under the root; its attributes other than Id are the texts, one per
// vid ("Text", "Content", "ToolTip"). UNIXBuildTimeStamp on the root is an integer (seconds) that
// tells which of two copies of a file is newer. A key or attribute that is missing translates to
// the key itself.
using System.Linq;
using System.Xml.Linq;
using Tomers.WPF.Localization;

namespace com.milato.cs4outlook.languages
{
    public class XmlLanguageDictionary : LanguageDictionary
    {
        private readonly XElement root;

        public XmlLanguageDictionary(string path)
        {
            root = XDocument.Load(path).Root;
        }

        protected override object Translate(string uid, string vid)
        {
            XElement entry = root.Elements("Value").FirstOrDefault(e => (string)e.Attribute("Id") == uid);
            return (string)entry?.Attribute(vid) ?? uid;
        }
    }
}
