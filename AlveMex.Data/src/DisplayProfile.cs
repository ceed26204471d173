/*
 * Holds a target platform, a width and a height, each written as an XML attribute and raising
 * change notification through SetProperty. GetDefault returns an Android profile of 360 by 740.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class DisplayProfile : BindableBase
    {
        private MobileOS platform;

        [XmlAttribute]
        public MobileOS Platform { get { return platform; } set { SetProperty(ref platform, value); } }

        private double height;

        [XmlAttribute]
        public double Height { get { return height; } set { SetProperty(ref height, value); } }

        private double width;

        [XmlAttribute]
        public double Width { get { return width; } set { SetProperty(ref width, value); } }

        public static DisplayProfile GetDefault()
        {
            // Each call builds a new instance, so a caller can change the returned profile without
            // affecting any other caller's copy.
            return new DisplayProfile
            {
                Platform = MobileOS.Android,
                Width = 360,
                Height = 740
            };
        }
    }
}
