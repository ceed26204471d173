/*
 * Abstract base for client sources that adds a Username, persisted as an XML attribute and tagged
 * with the ReadOnly editor type.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public abstract class CarrierClient : BaseDeviceSource
    {
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string Username { get { return username; } set { SetProperty(ref username, value); } }
        private string username;

        protected CarrierClient()
        {
        }
    }
}
