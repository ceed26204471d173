using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;
#if NETFX_CORE
#endif
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class VoiceCommands
    {
        public const string FileName = "VoiceCommands.xml";

        [XmlArray]
        [XmlArrayItem(typeof(VoiceCommand))]
        public ObservableCollection<VoiceCommand> Commands { get; set; }

        [XmlElement]
        public string CommandPrefix { get; set; }

        public static void Reset()
        {
            Current = null;
        }

        public static void LoadDefault()
        {
            Current = new VoiceCommands();
            Current.Commands = new ObservableCollection<VoiceCommand>();
        }

        public static VoiceCommands Load(Stream stream)
        {

            var s = new XmlSerializer(typeof(VoiceCommands));

            var instance = (VoiceCommands)s.Deserialize(stream);

            return instance;
        }

        public static void Load(VoiceCommands value)
        {
            Current = value;
        }

        public static VoiceCommands Current { get; private set; }
    }
}
