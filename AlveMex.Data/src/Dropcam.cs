using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Older camera source; LegacyMigration moves its cameras into a Nest client of the same
    /// account, identified by UserName and the camera UUID.
    /// </summary>
    public class Dropcam : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "Dropcam"; } }

        [XmlIgnore]
        public override string Logo { get { return "nest.png"; } }

        string userName;
        [XmlAttribute]
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        string password;
        [XmlAttribute]
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        [Editor(EditorType.ReadOnly)]
        [XmlAttribute]
        public string UUID { get; set; }
        #endregion
    }
}
