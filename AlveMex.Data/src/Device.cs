using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// A device of a source, written as a Device element in the source's Devices array. Capabilities
    /// and Attributes each hold several entries in one attribute, separated by line breaks.
    /// </summary>
    public class Device : BindableBase, IDevice, INameAndIcon
    {
        private string id;
        [XmlAttribute]
        public string Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string name;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string displayName;
        [XmlAttribute]
        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        private string icon;
        [XmlAttribute]
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        private string image;
        [XmlAttribute]
        public string Image
        {
            get { return image; }
            set { SetProperty(ref image, value); }
        }

        [Browsable(false)]
        [XmlIgnore]
        public INameAndIcon IconSource
        {
            get { return this; }
        }

        /// <summary>
        /// The name of a DeviceTypeEnum member; the tile and details templates are named after it.
        /// </summary>
        private string deviceType;
        [XmlAttribute]
        public string DeviceType
        {
            get { return deviceType; }
            set { SetProperty(ref deviceType, value); }
        }

        /// <summary>
        /// DeviceType read as the enum; a name the enum lacks reads as its first member.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public DeviceTypeEnum DeviceTypeEnum
        {
            get { return Enum.TryParse<DeviceTypeEnum>(DeviceType, out var value) ? value : default(DeviceTypeEnum); }
            set { DeviceType = value.ToString(); }
        }

        private string tileTemplate;
        [XmlAttribute]
        public string TileTemplate
        {
            get { return tileTemplate; }
            set { SetProperty(ref tileTemplate, value); }
        }

        private string detailsTemplate;
        [XmlAttribute]
        public string DetailsTemplate
        {
            get { return detailsTemplate; }
            set { SetProperty(ref detailsTemplate, value); }
        }

        private string capabilities;
        [XmlAttribute]
        public string Capabilities
        {
            get { return capabilities; }
            set { SetProperty(ref capabilities, value); }
        }

        private string attributes;
        [XmlAttribute]
        public string Attributes
        {
            get { return attributes; }
            set { SetProperty(ref attributes, value); }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Icon))
            {
                OnPropertyChanged(nameof(IconSource));
            }
        }

        public string[] GetCapabilitiesArray()
        {
            return SplitLines(Capabilities);
        }

        public string[] GetAttributesArray()
        {
            return SplitLines(Attributes);
        }

        /// <summary>
        /// An Id that is not a whole number gives 0.
        /// </summary>
        public int GetIdAsInt()
        {
            return int.TryParse(Id, out var value) ? value : 0;
        }

        private static string[] SplitLines(string value)
        {
            if (value != null)
            {
                return Regex.Split(value, "\r\n|\r|\n");
            }
            return new string[0];
        }
    }
}
