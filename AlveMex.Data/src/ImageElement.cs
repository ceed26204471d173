/*
 * Describes an image control, an image button and an image appearance for XML serialization. The
 * two controls keep every setting as a raw string attribute and write their triggers as a child
 * list prefixed with their own class name. ImageAppearance only renames the three inherited theme
 * colors so that they appear as ImageAppearance.* child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class ImageElement : BaseControl1 ,IImageControl
     {
        [XmlAttribute]
        public string Stretch { get;set;}
        [XmlAttribute]
        public string Image { get;set;}
        [XmlAttribute]
        public string Background { get;set;}
        [XmlAttribute]
        public string Foreground { get;set;}
        [XmlArray(nameof(ImageElement) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }

    /// <summary>
    /// Overrides the three theme colors only to attach element names; the values are
    /// ThemeColorProperty objects written as child elements, not attributes.
    /// </summary>
    public class ImageAppearance : AppearanceBase
    {
        [XmlElement(nameof(ImageAppearance)+"."+nameof(Background))]
        public override ThemeColorProperty Background { get; set; }
        [XmlElement(nameof(ImageAppearance)+"."+nameof(Foreground))]
        public override ThemeColorProperty Foreground { get; set; }
        [XmlElement(nameof(ImageAppearance)+"."+nameof(Border))]
        public override ThemeColorProperty Border { get; set; }
    }

    /// <summary>
    /// Carries the image settings plus border, padding and button-state attributes. IsChecked,
    /// RepeatInterval and ButtonType stay strings, so nothing here checks that they hold a valid
    /// flag, number or type name.
    /// </summary>
    public class ImageButton : BaseControl1 ,IBorderControl,IImageControl
    {
        [XmlAttribute]
        public string Stretch { get;set;}
        [XmlAttribute]
        public string Image { get;set;}
        [XmlAttribute]
        public string Background { get;set;}
        [XmlAttribute]
        public string Foreground { get;set;}
        [XmlAttribute]
        public string Border { get;set;}
        [XmlAttribute]
        public string BorderThickness { get;set;}
        [XmlAttribute]
        public string CornerRadius { get;set;}
        [XmlAttribute]
        public string IsChecked { get;set;}
        [XmlAttribute]
        public string RepeatInterval { get;set;}
        [XmlAttribute]
        public string ButtonType { get;set;}
        [XmlAttribute]
        public string Padding { get;set;}
        /// <summary>
        /// The list element is named ImageButton.Triggers, not ImageElement.Triggers, so trigger
        /// lists are not shared between the two image controls in XML.
        /// </summary>
        [XmlArray(nameof(ImageButton) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }

}
