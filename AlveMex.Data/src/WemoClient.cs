/*
 * Device source with no settings beyond the base class; only its fixed description and logo
 * differ.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WemoClient : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Wemo"; } }

        [XmlIgnore]
        public override string Logo { get { return "wemo.png"; } }
        #endregion
    }
}
