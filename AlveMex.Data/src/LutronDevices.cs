/*
 * Offers Lutron as a source with a choice of connection. LutronDevice lists the concrete source
 * types, Caséta and the telnet client, and gives the prompt for picking one. LutronTelnetClient
 * holds the telnet login settings, LutronTelnetDevice names one device by integration id and
 * component, and LutronTelnetVariable stores the command fields of a telnet variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Lutron device with multiple connection types.
    /// </summary>
    public class LutronDevice : BaseSourceInfo, ISourceChildTypes
    {
        [XmlIgnore]
        public override string Description => "Lutron";
        [XmlIgnore]
        public override string Logo => "lutron.png";

        /// <summary>
        /// Leaves _legacyUwp false, so GetChildTypes offers both protocols.
        /// </summary>
        public LutronDevice()
        {

        }

        public LutronDevice(bool legacyUwp)
        {
            _legacyUwp = legacyUwp;
        }

        private bool _legacyUwp;

        /// <summary>
        /// Builds a fresh list on each call. CasetaClient comes first unless the legacy flag is
        /// set, then LutronTelnetClient is added in every case, so the result has either two
        /// entries or one.
        /// </summary>
        public IEnumerable<ISourceInfo> GetChildTypes()
        {
            var items = new List<ISourceInfo>();

            if (!_legacyUwp)
            {
                items.Add(new CasetaClient());
            }

            items.Add(new LutronTelnetClient());

            return items;
        }

        public string GetChildTypesMessage()
        {
            return "Which protocol would you like to use?";
        }
    }

    /// <summary>
    /// Represents Lutron telnet device using the LIP protocol.
    /// </summary>
    public class LutronTelnetClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Lutron Integration Protocol (Telnet)";
        [XmlIgnore]
        public override string Logo => "lutron.png";
        [XmlIgnore]
        public override string DefaultDisplayName => "Lutron";
        [XmlAttribute]
        public string HostName { get; set; }
        /// <summary>
        /// Login and Password start with built-in default values, which persist unless the file
        /// supplies its own.
        /// </summary>
        [XmlAttribute]
        public string Login { get; set; } = "lutron";
        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password { get; set; } = "integration";
        /// <summary>
        /// Starts at 10 and is not offered in the editor.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public int QueryDelay { get; set; } = 10;
    }

    /// <summary>
    /// Represents a Lutron device accessible via the telnet protocol.
    /// </summary>
    public class LutronTelnetDevice : BindableBase
    {
        private LutronTelnetDeviceType type;
        [XmlAttribute]
        public LutronTelnetDeviceType Type { get { return type; } set { SetProperty(ref type, value); } }

        /// <summary>
        /// Integration id and component number both start at 1 for a new device.
        /// </summary>
        private int integrationID = 1;
        [XmlAttribute]
        public int IntegrationID { get { return integrationID; } set { SetProperty(ref integrationID, value); } }

        private int componentNumber = 1;
        [XmlAttribute]
        public int ComponentNumber { get { return componentNumber; } set { SetProperty(ref componentNumber, value); } }
    }


    /// <summary>
    /// Represents a type of variable available for Lutron telnet devices.
    /// </summary>
    public class LutronTelnetVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Command { get; set; }

        /// <summary>
        /// The variable keeps these ids as strings, while LutronTelnetDevice keeps them as ints.
        /// </summary>
        [XmlAttribute]
        public string IntegrationID { get; set; }

        [XmlAttribute]
        public string ComponentNumber { get; set; }

        [XmlAttribute]
        public string ActionNumber { get; set; }

        [XmlAttribute]
        public bool Query { get; set; }
    }
}
