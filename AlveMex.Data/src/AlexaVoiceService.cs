/*
 * Device source for a voice service, with a microphone-button flag saved as an XML attribute and
 * fixed description and logo strings kept out of serialization.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class AlexaVoiceService : BaseDeviceSource
    {
        [XmlAttribute]
        public bool EnableMicrophoneButton { get; set; }


        [XmlIgnore]
        public override string Description
        {
            get
            {
                return "Alexa Voice Service";
            }
        }

        [XmlIgnore]
        public override string Logo
        {
            get
            {
                return "amazon_alexa.png";
            }
        }
    }
}
