/*
 * A source info type whose Description and Logo are constant strings excluded from XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class DenonDevice : BaseSourceInfo
    {
        [XmlIgnore]
        public override string Description { get { return "Denon"; } }
        [XmlIgnore]
        public override string Logo { get { return "denon.png"; } }
    }
}
