/*
 * Models page roots serialized as XML: a navigation page with a menu, a tabbed page and a tile
 * page, each with its own root element name in the Schema namespace. NavigationPage and TabbedPage
 * derive from PageControlBase. That base holds the title, background image and bar-visibility
 * settings, and requires each page to supply its own primary and secondary command lists.
 * Properties with backing fields assign through SetProperty, while the collections and the tile
 * page's settings are plain auto-properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    [XmlRoot(ElementName = "NavigationPage", Namespace = Schema.Namespace, IsNullable = false)]
    public class NavigationPage : PageControlBase
    {
        /// <summary>
        /// Starts at 60. Because no DefaultValue is declared, the attribute is written even when it
        /// is 60.
        /// </summary>
        private int idleTimeout = 60;
        [XmlAttribute]
        public int IdleTimeout
        {
            get => idleTimeout;
            set => SetProperty(ref idleTimeout, value);
        }
        private BooleanEnum idleDim = BooleanEnum.False;
        [XmlAttribute]
        [System.ComponentModel.DefaultValue(BooleanEnum.False)]
        public BooleanEnum IdleDim
        {
            get => idleDim;
            set => SetProperty(ref idleDim, value);
        }
        /// <summary>
        /// DefaultValue(True) only lets the serializer omit the attribute when the value is True.
        /// When the attribute is absent on read, the field keeps its uninitialized enum value.
        /// </summary>
        private BooleanEnum isGroupsVisible;
        [XmlAttribute] 
        [System.ComponentModel.DefaultValue(BooleanEnum.True)]
        public BooleanEnum IsGroupsVisible
        {
            get => isGroupsVisible;
            set => SetProperty(ref isGroupsVisible, value);
        }
        private BooleanEnum account;
        [XmlAttribute]
        [System.ComponentModel.DefaultValue(BooleanEnum.True)]
        [System.ComponentModel.Browsable(false)]
        public BooleanEnum IsAccountVisible
        {
            get => account;
            set => SetProperty(ref account, value);
        }
        private BooleanEnum isSettingsVisible;
        [XmlAttribute]
        [System.ComponentModel.DefaultValue(BooleanEnum.True)]
        public BooleanEnum IsSettingsVisible
        {
            get => isSettingsVisible;
            set => SetProperty(ref isSettingsVisible, value);
        }
        /// <summary>
        /// No item types are listed, so each child element must be a NavigationItem.
        /// </summary>
        [XmlArray(nameof(NavigationPage) + ".MenuItems")]
        public ObservableCollection<NavigationItem> MenuItems { get; set; }
        [XmlArray(nameof(NavigationPage) + ".PrimaryCommands")]
        public override ObservableCollection<AppBarButton> PrimaryCommands { get; set; }
        [XmlArray(nameof(NavigationPage) + ".SecondaryCommands")]
        public override ObservableCollection<AppBarButton> SecondaryCommands { get; set; }
        [XmlArray(nameof(NavigationPage) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
    [XmlRoot(ElementName = "TabbedPage", Namespace = Schema.Namespace, IsNullable = false)]
    public class TabbedPage : PageControlBase
    {
        [XmlArray(nameof(TabbedPage) + ".Tabs")]
        public ObservableCollection<Tab> Tabs { get; set; }
        private TabBarPlacement tabBarPlacement;
        [XmlAttribute]
        public TabBarPlacement TabBarPlacement
        {
            get => tabBarPlacement;
            set => SetProperty(ref tabBarPlacement, value);
        }
        [XmlArray(nameof(TabbedPage) + ".PrimaryCommands")]
        public override ObservableCollection<AppBarButton> PrimaryCommands { get; set; }
        [XmlArray(nameof(TabbedPage) + ".SecondaryCommands")]
        public override ObservableCollection<AppBarButton> SecondaryCommands { get; set; }
        [XmlArray(nameof(TabbedPage) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }

    }
    /// <summary>
    /// Written with the root element Tile, not the class name. That is why the trigger list below
    /// uses a literal prefix.
    /// </summary>
    [XmlRoot(ElementName = "Tile", Namespace = Schema.Namespace, IsNullable = false)]
    public class AlveMexTilePage : ContentControlBase
    {
        [XmlAttribute]
        public string FontFamily { get; set; }
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/expression/blend/2008")]
        public string DesignWidth { get; set; }
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/expression/blend/2008")]
        public string DesignHeight { get; set; }

        /// <summary>
        /// Defaults to "d", marking that prefix as ignorable, so the design-only width and height
        /// attributes can be skipped by XAML readers.
        /// </summary>
        [XmlAttribute(Namespace = "http://schemas.openxmlformats.org/markup-compatibility/2006")]
        public string Ignorable { get; set; } = "d";

        /// <summary>
        /// Serialized as ColumnSpan. It starts at 1, matching its DefaultValue, so a span of 1 is
        /// omitted from the XML.
        /// </summary>
        [System.ComponentModel.DefaultValue(1)]
        [XmlAttribute("ColumnSpan")] 
        public int TileColumnSpan { get; set; } = 1;

        [System.ComponentModel.DefaultValue(BooleanEnum.False)]
        [XmlAttribute]
        public BooleanEnum OpenDetailsOnClick { get; set; } = BooleanEnum.False;

        /// <summary>
        /// A literal prefix is used because nameof here would give AlveMexTilePage and no longer
        /// match the root element name.
        /// </summary>
        [XmlArray("Tile." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
    /// <summary>
    /// Each page subclass overrides the command lists to give them element names prefixed with its
    /// own name, such as NavigationPage.PrimaryCommands.
    /// </summary>
    public abstract class PageControlBase : VisualElementBase
    {
        private string backgroundImage;
        [XmlAttribute]
        public string BackgroundImage
        {
            get => backgroundImage;
            set => SetProperty(ref backgroundImage, value);
        }
        private string title;

        /// <summary>
        /// Ignored on the base so that only the subclass overrides, with their page-specific names,
        /// reach the XML.
        /// </summary>
        [XmlIgnore]
        public abstract ObservableCollection<AppBarButton> PrimaryCommands { get; set; }
        [XmlIgnore]
        public abstract ObservableCollection<AppBarButton> SecondaryCommands { get; set; }

        [XmlAttribute]
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        /// <summary>
        /// As with the BooleanEnum flags above, DefaultValue(Inherit) only controls omission on
        /// write. The field starts at the enum's default value, not at Inherit.
        /// </summary>
        private BarVisible isAppBarVisible;
        [System.ComponentModel.DefaultValue(BarVisible.Inherit)]
        [XmlAttribute] public BarVisible IsAppBarVisible
        {
            get => isAppBarVisible;
            set => SetProperty(ref isAppBarVisible, value);
        }
        private BarVisible isStatusBarVisible;
        [System.ComponentModel.DefaultValue(BarVisible.Inherit)]
        [XmlAttribute]
        public BarVisible IsStatusBarVisible
        {
            get => isStatusBarVisible;
            set => SetProperty(ref isStatusBarVisible, value);
        }
        private BarVisible isNavigationBarVisible;
        [System.ComponentModel.DefaultValue(BarVisible.Inherit)]
        [XmlAttribute]
        public BarVisible IsNavigationBarVisible
        {
            get => isNavigationBarVisible;
            set => SetProperty(ref isNavigationBarVisible, value);
        }
        private BarVisible isSafeAreaEnabled;
        [System.ComponentModel.DefaultValue(BarVisible.Inherit)]
        [XmlAttribute]
        public BarVisible IsSafeAreaEnabled
        {
            get => isSafeAreaEnabled;
            set => SetProperty(ref isSafeAreaEnabled, value);
        }
    }
}
