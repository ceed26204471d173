/*
 * Google Cast device source with a fixed description and logo and no settings of its own.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GoogleCast : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Google Cast";

        [XmlIgnore]
        public override string Logo => "google_cast.png";
    }
}
