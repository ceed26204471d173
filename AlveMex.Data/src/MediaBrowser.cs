/*
 * Describes a media browser control for XML as a flat set of string attributes. These cover the
 * items source and renderer, grid layout (columns, item size, spacing, padding), tile icon
 * placement, border and font, and separate colors for normal and selected items. Triggers are
 * written as MediaBrowser.Triggers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class MediaBrowser : BaseControl1, IFontControl, IBorderControl
    {
        [XmlAttribute]
        public string ItemsSource { get;set;}
        /// <summary>
        /// The renderer an item is played on (the designer's Renderer): its name, or a binding.
        /// </summary>
        [XmlAttribute]
        public string Renderer { get;set;}
        /// <summary>
        /// Columns, sizes and spacings are kept as strings, so a number and a binding expression
        /// are stored the same way. Nothing here checks that a value parses.
        /// </summary>
        [XmlAttribute]
        public string Columns { get;set;}
        [XmlAttribute]
        public string ItemWidth { get;set;}
        [XmlAttribute]
        public string HorizontalSpacing { get;set;}
        [XmlAttribute]
        public string VerticalSpacing { get;set;}
        [XmlAttribute]
        public string ItemPadding { get;set;}

        #region ITileControl

        /// <summary>
        /// These tile-layout settings sit inside the ITileControl region, but the class's declared
        /// interfaces are only IFontControl and IBorderControl.
        /// </summary>
        [XmlAttribute]
        public string ItemHeight { get;set;}

        [XmlAttribute]
        public string IconPosition { get;set;}

        [XmlAttribute]
        public string IconSize { get;set;}

        [XmlAttribute]
        public string IconSpacing { get;set;}

        [XmlAttribute]
        public string ShowAsMonochrome { get;set;}

        [XmlAttribute]
        public string HorizontalContentAlignment { get; set; }

        [XmlAttribute]
        public string VerticalContentAlignment { get; set; }

        #endregion
        [XmlAttribute]
        public string Border { get;set;}
        [XmlAttribute]
        public string BorderThickness { get;set;}
        [XmlAttribute]
        public string CornerRadius { get;set;}
        [XmlAttribute]
        public string Background { get;set;}
        [XmlAttribute]
        public string Foreground { get;set;}
        [XmlAttribute]
        public string FontWeight { get;set;}
        [XmlAttribute]
        public string FontStyle { get;set;}
        [XmlAttribute]
        public string FontSize { get; set; }
        [XmlAttribute]
        public string FontFamily { get;set;}
        /// <summary>
        /// Item colors apply to entries in general, and the SelectedItem pair applies to the
        /// current selection. Each is an independent string with no fallback between them.
        /// </summary>
        [XmlAttribute]
        public string ItemBackground { get;set;}
        [XmlAttribute]
        public string ItemForeground { get;set;}
        [XmlAttribute]
        public string SelectedItemBackground { get;set;}
        [XmlAttribute]
        public string SelectedItemForeground { get; set; }
        [XmlArray(nameof(MediaBrowser) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
        
    }
}
