/*
 * Extends the device source with a list of named code sets, serialized as CodeSet elements inside
 * one wrapper element.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GlobalCacheClient : GCDevice
    {
        [XmlArray]
        [XmlArrayItem(typeof(GlobalCacheCodeSet), ElementName = "CodeSet")]
        public ObservableCollection<GlobalCacheCodeSet> CodeSets
        {
            get;
            set;
        }
    }
}
