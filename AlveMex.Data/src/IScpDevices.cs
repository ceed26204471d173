using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an Integra ISCP device.
    /// </summary>
    public class IntegraDevice : BaseSourceInfo
    {
        /// <summary>
        /// These three classes carry no fields of their own, only display text and a logo.
        /// </summary>
        [XmlIgnore]
        public override string Description => "Integra";

        [XmlIgnore]
        public override string Logo => "integra.png";
    }

    /// <summary>
    /// Represents an Onkyo ISCP device.
    /// </summary>
    public class OnkyoDevice : BaseSourceInfo
    {
        [XmlIgnore]
        public override string Description => "Onkyo";

        [XmlIgnore]
        public override string Logo => "onkyo.png";
    }

    /// <summary>
    /// Represents a Pioneer ISCP device.
    /// </summary>
    public class PioneerDevice : BaseSourceInfo
    {
        [XmlIgnore]
        public override string Description => "Pioneer";

        [XmlIgnore]
        public override string Logo => "pioneer.png";
    }
}
