/*
 * A bindable, XML-serializable group with a name, display name, icon, background image, reorder
 * flag and a collection of group devices. The plain settings are stored as XML attributes and the
 * devices as an array of Device elements; Title and IconSource are computed, excluded from XML and
 * hidden from property grids.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class Group : BindableBase, INameAndIcon
    {
        private string name;

        [XmlAttribute]
        public string Name { get { return name; } set { SetProperty(ref name, value); } }

        private string displayName;

        [XmlAttribute]
        public string DisplayName { get { return displayName; } set { SetProperty(ref displayName, value); } }

        private string icon;

        [XmlAttribute]
        public string Icon { get { return icon; } set { SetProperty(ref icon, value); } }

        [Browsable(false)]
        [XmlIgnore]
        public INameAndIcon IconSource { get { return this; } }

        private string backgroundImage;

        [XmlAttribute]
        public string BackgroundImage { get { return backgroundImage; } set { SetProperty(ref backgroundImage, value); } }

        [XmlIgnore]
        [Browsable(false)]
        public string Title
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// Passes each change to the base, then raises one more notification for the computed
        /// property that depends on it: DisplayName also signals Title, and Icon also signals
        /// IconSource, which returns this object, so listeners re-read the icon. The nested call
        /// passes "Title" or "IconSource", matching neither test, so the recursion stops after one
        /// level.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(DisplayName))
            {
                OnPropertyChanged(nameof(Title));
            }

            if (propertyName == nameof(Icon))
            {
                OnPropertyChanged(nameof(IconSource));
            }
        }

        [XmlArray]
        [XmlArrayItem("Device", typeof(GroupDevice))]
        public ExtendedObservableCollection<GroupDevice> Devices { get; set; }

        private BooleanEnum canReorderItems;

        /// <summary>
        /// DefaultValue tells XmlSerializer to omit this attribute when the value equals
        /// BooleanEnum.True.
        /// </summary>
        [DefaultValue(BooleanEnum.True)]
        [XmlAttribute]
        public BooleanEnum CanReorderItems { get { return canReorderItems; } set { SetProperty(ref canReorderItems, value); } }
    }
}
