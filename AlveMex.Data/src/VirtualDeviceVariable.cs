/*
 * A virtual variable holding a default value, the names of a status variable and a mapping
 * variable, a description, and lists of actions and value mappings.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class VirtualDeviceVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Neither list is initialized, so both Actions and VariableMappings are null on a new
        /// instance until they are assigned or read from XML.
        /// </summary>
        [XmlArray]
        public ObservableCollection<VariableAction> Actions { get; set; }

        [XmlAttribute]
        public string StatusVariable { get; set; }


        [XmlAttribute]
        public string MappingVariable { get; set; }


        [XmlArray]
        public ObservableCollection<VariableMapping> VariableMappings { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
