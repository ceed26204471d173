/*
 * Total Connect Comfort source whose only setting, a read-only UserId, is bindable through
 * SetProperty and saved as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Total Connect Comfort";

        [XmlIgnore]
        public override string Logo => "honeywell.png";

        string userId;

        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value, nameof(UserId)); }
        }
    }
}
