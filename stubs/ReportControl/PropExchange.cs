// Replaces XtremeReportControl.PropExchange (working replacement): an XML property bag that the
// program stores in the registry as text. It is a type of its own, distinct from the docking
// pane's property bag.
using System.Linq;
using System.Xml.Linq;

namespace XtremeReportControl
{
    public class PropExchange
    {
        private XElement _root;

        internal PropExchange()
        {
        }

        internal bool IsLoading { get; private set; }

        /// <summary>
        /// The bag as XML text; setting it (when loading) replaces the bag with the stored one.
        /// </summary>
        public object Value
        {
            get { return _root.ToString(SaveOptions.DisableFormatting); }
            set { _root = XElement.Parse(value.ToString()); }
        }

        /// <summary>
        /// Starts an empty bag for the named section, to load from (after Value is set) or to save.
        /// </summary>
        public void CreateAsXML(bool loading, string section)
        {
            IsLoading = loading;
            _root = new XElement("Section", new XAttribute("Name", section));
        }

        /// <summary>
        /// Loading, reads the named value into value (defaultValue when the bag has none); saving,
        /// writes value under the name.
        /// </summary>
        public void ExchangeInt(string name, ref int value, int defaultValue)
        {
            if (IsLoading)
            {
                var element = _root.Elements("Int").FirstOrDefault(e => (string)e.Attribute("Name") == name);
                value = element != null ? (int)element.Attribute("Value") : defaultValue;
            }
            else
            {
                _root.Add(new XElement("Int", new XAttribute("Name", name), new XAttribute("Value", value)));
            }
        }
    }
}
