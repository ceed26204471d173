/*
 * Hub device source whose only setting of its own is UserId, stored through SetProperty.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WinkHub : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Wink"; } }

        [XmlIgnore]
        public override string Logo { get { return "wink.png"; } }

        string userId;
        /// <summary>
        /// Read-only in the editor, but still an XML attribute, so loading a file sets it.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }
        #endregion
    }
}
