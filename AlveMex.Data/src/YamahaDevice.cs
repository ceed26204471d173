/*
 * Source info entry with a fixed description and logo, both kept out of the saved XML by
 * XmlIgnore.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class YamahaDevice : BaseSourceInfo
    {
        #region base source property overrides
        [XmlIgnore]
        public override string Description { get { return "Yamaha"; } }

        [XmlIgnore]
        public override string Logo { get { return "yamaha.png"; } }
        #endregion
    }    
}
