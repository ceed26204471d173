/*
 * Holds a Caséta bridge's connection data and the variables read from it. A SerialNumber assigned
 * on load is rewritten into Mac. Certificate and SerialNumber are hidden from the property grid
 * and the editor.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Lutron Caséta device.
    /// </summary>
    public class CasetaClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Lutron Caséta & RA2 Select";
        [XmlIgnore]
        public override string Logo => "lutron.png";
        [XmlIgnore]
        public override string DefaultDisplayName => "Lutron";
        private string serialNumber;
        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        [Browsable(false)]
        public string SerialNumber { get { return serialNumber; } set
            {
                // Non-empty input is upper-cased, cut into two-character pairs and joined with
                // colons into Mac, so "a1b2c3" gives "A1:B2:C3". Length / 2 rounds down, so an odd
                // last character is dropped and "abc" gives "AB".
                if (!string.IsNullOrEmpty(value))
                {
                    string source = value.ToUpper();
                    int chunkSize = 2;
                    var items = Enumerable.Range(0, source.Length / chunkSize).Select(i => source.Substring(i * chunkSize, chunkSize));
                    var result = string.Join(":", items);
                    Mac = result;
                    // The serial field is then cleared, so the getter returns null and
                    // XmlSerializer writes no SerialNumber attribute. Only Mac keeps the value.
                    SetProperty(ref serialNumber, null);
                }
                else
                {
                    SetProperty(ref serialNumber, value);
                }
            } }
        private string mac;
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string Mac { get { return mac; } set { SetProperty(ref mac, value); } }
        private string host;
        [XmlAttribute]
        public string Host { get { return host; } set { SetProperty(ref host, value); } }
        private string certificate;
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        [Browsable(false)]
        public string Certificate { get { return certificate; } set { SetProperty(ref certificate, value); } }
    }

    /// <summary>
    /// Represents a type of variable available for Lutron Caséta devices.
    /// </summary>
    public class CasetaVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Category { get; set; }

        /// <summary>
        /// Identifier here is an int, unlike the string identifiers of the other variable types.
        /// </summary>
        [XmlAttribute]
        public int Identifier { get; set; }

        [XmlAttribute]
        public string Command { get; set; }

        [XmlAttribute]
        public string Parameter { get; set; }
    }
}
