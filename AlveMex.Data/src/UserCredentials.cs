/*
 * A username and password pair saved as XML attributes; the PasswordBox tag does not alter how
 * Password is serialized.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UserCredentials {
        [XmlAttribute]
        public string Username { get; set; }

        [Editor(EditorType.PasswordBox)]
        [XmlAttribute]
        public string Password { get; set; }
    }
}
