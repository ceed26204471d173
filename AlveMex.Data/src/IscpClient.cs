/*
 * Describes one ISCP receiver. Its display name is the stored Manufacturer, and GetLogo picks its
 * logo from that name.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an ISCP device.
    /// </summary>
    public class IscpClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => Manufacturer;

        [XmlIgnore]
        public override string Logo => GetLogo();

        public string GetLogo()
        {
            // Matches the lower-cased manufacturer, so "PIONEER" gives pioneer.png. A null
            // Manufacturer skips ToLower through ?. and, like any unlisted brand, falls to the
            // default onkyo.png.
            switch (Manufacturer?.ToLower())
            {
                case "integra":
                    return "integra.png";
                case "onkyo":
                    return "onkyo.png";
                case "pioneer":
                    return "pioneer.png";
                default:
                    return "onkyo.png";
            }
        }

        [XmlAttribute]
        public string HostName { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public int Port { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string Identifier { get; set; }
        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string Manufacturer { get; set; }
    }
}
