/*
 * A device group whose Members text lists its members one per line, split apart by
 * GetMembersArray.
 */
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class DeviceGroup : Device
    {
        [XmlAttribute]
        public string Members { get; set; }

        public string[] GetMembersArray()
        {
            if (Members != null)
            {
                // CRLF is tried before a lone CR, so "a\r\nb" yields two entries with no empty one
                // between them; a trailing newline adds a final empty entry.
                return Regex.Split(Members, "\r\n|\r|\n");
            }
            return new string[0];
        }
    }
}
