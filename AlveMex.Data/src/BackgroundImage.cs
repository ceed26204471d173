/*
 * Serializable, bindable description of a background picture: display name, icon, file name and a
 * custom-image flag are stored as XML attributes. IconSource exposes the object itself through
 * INameAndIcon and is hidden from both the property grid and the XML.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class BackgroundImage : BindableBase, INameAndIcon
    {
        private string displayName;
        private string icon;
        private string fileName;
        private bool customImage;

        /// <summary>
        /// Raises an extra notification for IconSource whenever Icon changes, because IconSource
        /// returns this same object and bindings on it would otherwise not re-read the new icon.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Icon))
            {
                OnPropertyChanged(nameof(IconSource));
            }
        }

        [XmlAttribute]
        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        [XmlAttribute]
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        [Browsable(false)]
        [XmlIgnore]
        public INameAndIcon IconSource
        {
            get { return this; }
        }

        [XmlAttribute]
        public string FileName
        {
            get { return fileName; }
            set { SetProperty(ref fileName, value); }
        }

        [XmlAttribute]
        public bool CustomImage
        {
            get { return customImage; }
            set { SetProperty(ref customImage, value); }
        }


    }
}
