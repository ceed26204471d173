using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Satellite receiver. DefaultRoom is the identifier that variables without one fall back to.
    /// </summary>
    public class Directv : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "DIRECTV"; } }

        [XmlIgnore]
        public override string Logo { get { return "directv.png"; } }

        string defaultRoom;
        [XmlAttribute]
        public string DefaultRoom
        {
            get { return defaultRoom; }
            set { SetProperty(ref defaultRoom, value); }
        }
        #endregion
    }
}
