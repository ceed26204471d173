using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;
using Newtonsoft.Json;
#if NETFX_CORE
#endif

namespace AlveMex.Data
{
    [XmlRoot(ElementName = "Shortcuts")]
    public class Shortcuts
    {
        public const string FileName = "Shortcuts.xml";

        public static void Reset()
        {
            Current = null;
        }

        public static void LoadDefault()
        {
            Load(new ObservableCollection<Shortcut>());
        }

        public static void Load(ObservableCollection<Shortcut> items)
        {
            Shortcuts.Current = new Shortcuts();
            Shortcuts.Current.Items = items;
        }

        public static void Load(Stream stream)
        {
            var s = new XmlSerializer(typeof(Shortcuts));

            Current = (Shortcuts)s.Deserialize(stream);
        }

        public static void Load(Shortcuts value)
        {
            Current = value;
        }

        public static Shortcuts Current { get; private set; }

        [XmlElement(typeof(Shortcut))]
        public ObservableCollection<Shortcut> Items = new ObservableCollection<Shortcut>();
    }
}
