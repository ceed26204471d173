/*
 * Holds data for a lock-service device source. AugustHomeAuth groups a phone number, password and
 * verification code with no XML attribute markings. AugustHomeClient persists a user id and access
 * token as attributes. AugustHomeVariable pairs an identifier with an AugustHomeAttribute value.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class AugustHomeAuth
    {
        public string PhoneNumber { get; set; }
        [Editor(EditorType.PasswordBox)]
        public string Password { get; set; }
        public string VerificationCode { get; set; }
    }

    public class AugustHomeClient : BaseDeviceSource
    {
        private string userId;
        private string accessToken;


        [XmlIgnore]
        public override string Description
        {
            get
            {
                return "August Home";
            }
        }

        [XmlIgnore]
        public override string Logo
        {
            get
            {
                return "august.png";
            }
        }

        /// <summary>
        /// Tagged ReadOnly for the editor, yet still serialized as an attribute, so it round-trips
        /// through the file.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }

        /// <summary>
        /// Tagged Unavailable for the editor but still serialized, so the token persists across
        /// loads.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string AccessToken
        {
            get { return accessToken; }
            set { SetProperty(ref accessToken, value); }
        }
    }

    public class AugustHomeVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public AugustHomeAttribute Attribute { get; set; }
    }
}
