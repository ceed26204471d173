using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents authorization information for a Nest device.
    /// </summary>
    public class NestAuth
    {
        /// <summary>
        /// NestAuth has no XML attributes. It only collects login input.
        /// </summary>
        public string Email { get; set; }

        [Editor(EditorType.PasswordBox)]
        public string Password { get; set; }

        public string VerificationCode { get; set; }
    }

    /// <summary>
    /// Represents a Nest device.
    /// </summary>
    public class NestClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Nest";
        [XmlIgnore]
        public override string Logo => "nest.png";
        /// <summary>
        /// Email is read-only in the editor. AccessToken is saved but not editable.
        /// </summary>
        private string email;
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string Email { get { return email; } set { SetProperty(ref email, value); } }
        private string accessToken;
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string AccessToken { get { return accessToken; } set { SetProperty(ref accessToken, value); } }
    }

    /// <summary>
    /// Represents a type of variable available for Nest devices.
    /// </summary>
    public class NestClientVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Attribute is saved by enum member name, so renaming a member breaks existing files.
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public NestClientAttribute Attribute { get; set; }
    }
}
