using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AlveMex.Data.X;
#if NETFX_CORE
using System.Xml.Linq;
#endif

namespace AlveMex.Data
{
    public class Scene : BindableBase, IDevice, INameAndIcon
    {
        private string name;
        [XmlAttribute]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
            }
        }

        private string displayName;
        [XmlAttribute]
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                SetProperty(ref displayName, value);
            }
        }

        private string icon;
        [XmlAttribute]
        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                SetProperty(ref icon, value);
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public INameAndIcon IconSource
        {
            get
            {
                return this;
            }
        }


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "Icon")
            {
                OnPropertyChanged("IconSource");
            }
        }
        
        [XmlAttribute]
        public string TileTemplate
        {
            get;
            set;
        }

        [XmlAttribute]
        public string DetailsTemplate
        {
            get;
            set;
        }

        public Scene()
        { }

        [XmlAttribute]
        public TriggersOperator TriggersOperator { get; set; }

        [XmlArray]
        public ObservableCollection<X.Trigger> Triggers { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(X.Trigger), ElementName = "Condition")]
        [Browsable(false)]
        public ObservableCollection<X.Trigger> Conditions { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(X.DataAction))]
        [XmlArrayItem(typeof(X.DelayAction))]
        [XmlArrayItem(typeof(X.MethodAction))]
        [XmlArrayItem(typeof(X.PropertyAction))]
        [XmlArrayItem(typeof(X.ScriptAction))]
        public ObservableCollection<Data.X.ActionBase> Actions { get; set; }
    }
}
