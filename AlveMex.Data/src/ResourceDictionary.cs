using System;
using System.Collections.ObjectModel;
using System.IO;
using Newtonsoft.Json;
using System.Xml.Serialization;
#if NETFX_CORE
#endif

namespace AlveMex.Data
{
    [XmlRoot(ElementName = "ResourceDictionary", Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation", IsNullable = false)]
    public class ResourceDictionary : BindableBase
    {
        public const string FileName = "Resources.xaml";

        public static void LoadDefault()
        {
            Current = new ResourceDictionary();

            Current.Resources = new ObservableCollection<ResourceBase>();
        }

        public static void Load(Stream stream)
        {
            var s = new XmlSerializer(typeof(ResourceDictionary));

            Current = (ResourceDictionary)s.Deserialize(stream);
        }

        public static void Load(ResourceDictionary value)
        {
            Current = value;
        }

        public static ResourceDictionary Current { get; private set; }

        [XmlElement(typeof(SolidColorBrush), ElementName = "SolidColorBrush", Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        [XmlElement(typeof(String), ElementName = "String", Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public ObservableCollection<ResourceBase> Resources = new ObservableCollection<ResourceBase>();
    }
}
