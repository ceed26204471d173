/*
 * Describes a camera-service device source and its variables for XML configuration. The client
 * stores username and password, each setter going through SetProperty from its base class, while
 * its description and logo are constant and excluded from the XML.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class ArloClient : BaseDeviceSource
    {
        private string username;
        private string password;

        [XmlIgnore]
        public override string Description
        {
            get
            {
                return "Arlo";
            }
        }

        [XmlIgnore]
        public override string Logo
        {
            get
            {
                return "arlo.png";
            }
        }

        [XmlAttribute]
        public string Username
        {
            get { return username; }
            set { SetProperty(ref username, value); }
        }

        [XmlAttribute]
        [Editor(EditorType.PasswordBox)]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
    }

    /// <summary>
    /// Pairs an identifier string with an ArloAttribute value, both stored as XML attributes.
    /// </summary>
    public class ArloVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public ArloAttribute Attribute { get; set; }
    }
}
