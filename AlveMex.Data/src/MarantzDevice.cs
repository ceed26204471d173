/*
 * Supplies only the Marantz name and logo; it derives from BaseSourceInfo and adds no stored
 * settings.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Marantz device.
    /// </summary>
    public class MarantzDevice : BaseSourceInfo
    {
        [XmlIgnore]
        public override string Description => "Marantz";
        [XmlIgnore]
        public override string Logo => "marantz.png";
    }
}
