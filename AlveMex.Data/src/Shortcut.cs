using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
#if NETFX_CORE
#endif

namespace AlveMex.Data
{
    public class Shortcut : BindableBase, INameAndIcon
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

        [XmlAttribute]
        [Obsolete("This property has been deprecated and should no longer be used.")]
        [Browsable(false)]
        [Editor(EditorType.Unavailable)]
        public string Title { get; set; }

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
        public string Url { get; set; } = "alvemex://pages/Home.xaml";

        public Shortcut()
        { }
    }
}
