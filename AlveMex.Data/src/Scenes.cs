using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;
using Newtonsoft.Json;
using AlveMex.Data.X;
#if NETFX_CORE
#endif

namespace AlveMex.Data
{
    [XmlRoot(ElementName = "Scenes")]
    public class Scenes
    {
        public const string FileName = "Scenes.xml";

        public static void Reset()
        {
            Current = null;
        }

        public static void LoadDefault()
        {
            Load(new ObservableCollection<Scene>());
        }

        public static void Load(ObservableCollection<Scene> items)
        {
            Scenes.Current = new Scenes();
            Scenes.Current.Items = items;
        }

        public static void Load(Stream stream)
        {
            var s = new XmlSerializer(typeof(Scenes));

            Current = (Scenes)s.Deserialize(stream);

            if (Current != null && Current.Items != null)
            {

                foreach (var i in Current.Items)
                {
                    if (i.Conditions != null && i.Conditions.Count > 0)
                    {
                        // migrate any conditions to triggers
                        i.Triggers = i.Conditions;
                    }
                }
            }
        }

        public static void Load(Scenes value)
        {
            Current = value;
        }

        public static Scenes Current { get; private set; }

        [XmlElement(typeof(Scene), ElementName = "Scene")]
        public ObservableCollection<Scene> Items = new ObservableCollection<Scene>();

        public void ResetActionConditions()
        {
            if (Items != null)
            {
                foreach (var i in Items)
                {
                    i.Conditions = null;

                    if (i.Actions != null)
                    {
                        foreach (var x in i.Actions)
                        {
                            if (x != null && x.Conditions != null && x.Conditions.Count == 0)
                            {
                                x.Conditions = null;
                            }
                        }
                    }
                }
            }
        }
    }
}
