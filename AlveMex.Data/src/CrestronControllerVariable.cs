/*
 * A controller variable addressed by a join type and a join number, both saved as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{ 
    public class CrestronControllerVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public CrestronJoinType JoinType { get; set; }
        [XmlAttribute]
        public int JoinNumber { get; set; }

        public CrestronControllerVariable() : base()
        {
        }
    }
}
