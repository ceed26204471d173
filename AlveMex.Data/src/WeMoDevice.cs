/*
 * Source info entry whose description and logo are fixed strings, both kept out of the XML by
 * XmlIgnore.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WeMoDevice : BaseSourceInfo
    {
        #region base source property overrides
        [XmlIgnore]
        public override string Description { get { return "Wemo"; } }

        [XmlIgnore]
        public override string Logo { get { return "wemo.png"; } }
        #endregion
    }
}
