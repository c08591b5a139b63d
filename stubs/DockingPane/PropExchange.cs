// Replaces XtremeDockingPane.PropExchange of the docking pane ActiveX control. Working replacement:
// an XML property bag. (The report control has its own, distinct PropExchange.)
using System.Linq;
using System.Xml.Linq;

namespace XtremeDockingPane
{
    /// <summary>
    /// An XML property bag for one section: &lt;Section Name="..."&gt; holding
    /// &lt;Property Name="..." Value="..."/&gt; elements. ExchangeInt reads a value when loading
    /// and writes it when saving; Value is the XML text.
    /// </summary>
    public class PropExchange
    {
        private bool _loading;
        private XElement _section;

        /// <summary>
        /// Starts an empty bag for the section, to be read (loading: set Value first) or written.
        /// </summary>
        public void CreateAsXML(bool loading, string section)
        {
            _loading = loading;
            _section = new XElement("Section", new XAttribute("Name", section));
        }

        /// <summary>
        /// The XML text. Setting it replaces the properties that ExchangeInt reads.
        /// </summary>
        public object Value
        {
            get { return _section.ToString(SaveOptions.DisableFormatting); }
            set { _section = XElement.Parse(value.ToString()); }
        }

        /// <summary>
        /// Loading: sets value to the stored one, or to defaultValue when the name is not stored.
        /// Saving: writes value under name.
        /// </summary>
        public void ExchangeInt(string name, ref int value, int defaultValue)
        {
            if (_loading)
            {
                XElement property = _section.Elements("Property").FirstOrDefault(p => (string)p.Attribute("Name") == name);
                value = property != null ? (int)property.Attribute("Value") : defaultValue;
            }
            else
            {
                _section.Add(new XElement("Property", new XAttribute("Name", name), new XAttribute("Value", value)));
            }
        }
    }
}
