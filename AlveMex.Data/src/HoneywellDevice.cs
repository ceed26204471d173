/*
 * Parent Honeywell entry with no settings that offers three child source types and a question for
 * choosing between them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellDevice : BaseSourceInfo, ISourceChildTypes
    {
        [XmlIgnore]
        public override string Description => "Honeywell";

        [XmlIgnore]
        public override string Logo => "honeywell.png";

        /// <summary>
        /// Builds fresh instances on every call, so callers can configure the returned objects
        /// independently.
        /// </summary>
        public IEnumerable<ISourceInfo> GetChildTypes()
        {
            return new List<ISourceInfo>()
            {
                new LyricThermostat(),
                new HoneywellTccClient(),
                new HoneywellTccIntl()
            };
        }

        public string GetChildTypesMessage()
        {
            return "Which Honeywell app do you use?";
        }
    }
}
