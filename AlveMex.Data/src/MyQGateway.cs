/*
 * Stores the myQ account and password for the gateway source. MyQVariable ties a variable to one
 * device id and one of that device's attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a myQ gateway.
    /// </summary>
    public class MyQGateway : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "myQ";
        [XmlIgnore]
        public override string Logo => "myq.png";
        /// <summary>
        /// Account is not offered in the editor. Both fields pass their writes through SetProperty.
        /// </summary>
        private string account;
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string Account { get { return account; } set { SetProperty(ref account, value); } }
        private string password;
        [XmlAttribute]
        public string Password { get { return password; } set { SetProperty(ref password, value); } }
    }

    /// <summary>
    /// Represents a type of variable available for myQ devices.
    /// </summary>
    public class MyQVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DeviceID { get; set; }

        /// <summary>
        /// An enum, so XmlSerializer writes the member name as the attribute value.
        /// </summary>
        [XmlAttribute]
        public MyQDeviceAttribute Attribute { get; set; }
    }
}
