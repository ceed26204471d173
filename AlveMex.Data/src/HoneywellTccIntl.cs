/*
 * International Total Connect Comfort source, shaped like HoneywellTccClient, with a bindable
 * read-only UserId stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccIntl : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Total Connect Comfort Intl";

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
