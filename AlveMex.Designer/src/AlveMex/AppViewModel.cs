/*
 * AppViewModel holds the designer's shared UI state as WPF dependency properties, so views can
 * bind to it and get change notification. A few properties register change callbacks that WPF
 * invokes when their value changes. The constructor seeds the lookup collections, wires each
 * RelayCommand to an execute handler and a CanExecute predicate, loads Windows Runtime assemblies
 * only after a support check, creates the PublishManager, and then records itself as Current. The
 * shared path and extension strings are static and are filled once, when the type first
 * initializes.
 */
using App.Converters;
using AlveMex.Data;
using AlveMex.Designer.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace AlveMex
{
    public partial class AppViewModel : DependencyObject
    {
        /// <summary>
        /// DocumentModeChanged, DesignTypeChanged and DesignChanged carry no payload, so a handler
        /// has to read the new state back from this view model.
        /// </summary>
        public event EventHandler DocumentModeChanged;
        public event EventHandler DesignTypeChanged;
        public event EventHandler DesignChanged;

        /// <summary>
        /// These two events pass the new selection as a typed argument, a Tab or a NavigationItem,
        /// although the SelectedNavigationItem property itself is typed as object.
        /// </summary>
        public event EventHandler<Tab> SelectedTabChanged;
        public event EventHandler<NavigationItem> SelectedNavigationItemChanged;

        /// <summary>
        /// Registrations without metadata default to default(T): false for bool, 0.0 for ZoomLevel,
        /// and null for strings and collections, so those collections stay null until code assigns
        /// one. Each name must be unique for this owner type, or Register throws ArgumentException.
        /// </summary>
        public static readonly DependencyProperty NavigationItemsProperty = DependencyProperty.Register("NavigationItems", typeof(IList<object>), typeof(AppViewModel));
        public static readonly DependencyProperty IsGroupCollectionPageOpenProperty = DependencyProperty.Register("IsGroupCollectionPageOpen", typeof(bool), typeof(AppViewModel));
        /// <summary>
        /// With FrameworkPropertyMetadata, OnDesignTypeChanged runs only when the effective value
        /// really changes. Setting DesignType to Page while it is already Page raises no callback.
        /// </summary>
        public static readonly DependencyProperty DesignTypeProperty = DependencyProperty.Register("DesignType", typeof(DesignType), typeof(AppViewModel), new FrameworkPropertyMetadata(DesignType.Page, OnDesignTypeChanged));
        /// <summary>
        /// The default mode is Design, and OnDocumentModeChanged is called only when a new,
        /// different DocumentMode is stored.
        /// </summary>
        public static readonly DependencyProperty DocumentModeProperty = DependencyProperty.Register("DocumentMode", typeof(DocumentMode), typeof(AppViewModel), new FrameworkPropertyMetadata(DocumentMode.Design, OnDocumentModeChanged));
        public static readonly DependencyProperty DesignSurfaceProperty = DependencyProperty.Register("DesignSurface", typeof(object), typeof(AppViewModel));
        /// <summary>
        /// BackstageTabIndex starts at 2 instead of the int default of 0, so a freshly created view
        /// model already points at the third backstage tab position.
        /// </summary>
        public static readonly DependencyProperty BackstageTabIndexProperty = DependencyProperty.Register("BackstageTabIndex", typeof(int), typeof(AppViewModel), new PropertyMetadata(2));
        public static readonly DependencyProperty IsXamlControlProperty = DependencyProperty.Register("IsXamlControl", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register("IsSettingsVisible", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(AppViewModel));
        public static readonly DependencyProperty HasImageLicenseProperty = DependencyProperty.Register("HasImageLicense", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsXamlItemFocusedProperty = DependencyProperty.Register("IsXamlItemFocused", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowWaitProperty = DependencyProperty.Register("ShowWait", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty VoiceCommandsProperty = DependencyProperty.Register("VoiceCommands", typeof(VoiceCommands), typeof(AppViewModel));
        public static readonly DependencyProperty ApplicationTitleProperty = DependencyProperty.Register("ApplicationTitle", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty FullProjectNameProperty = DependencyProperty.Register("FullProjectName", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty DesignTitleProperty = DependencyProperty.Register("DesignTitle", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty ProjectSizeProperty = DependencyProperty.Register("ProjectSize", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty ProjectCreatedDateProperty = DependencyProperty.Register("ProjectCreatedDate", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty ProjectModifiedDateProperty = DependencyProperty.Register("ProjectModifiedDate", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty ProjectNameProperty = DependencyProperty.Register("ProjectName", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty IsFileOpenProperty = DependencyProperty.Register("IsFileOpen", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty IsFileDirtyProperty = DependencyProperty.Register("IsFileDirty", typeof(bool), typeof(AppViewModel));
        /// <summary>
        /// OnIsNavigationPaneOpenChanged runs only on a real flip of this bool. The first run
        /// therefore comes when the pane is first set to true, because the default is false.
        /// </summary>
        public static readonly DependencyProperty IsNavigationPaneOpenProperty = DependencyProperty.Register("IsNavigationPaneOpen", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false, OnIsNavigationPaneOpenChanged));
        /// <summary>
        /// IsStartViewClosed defaults to true, unlike the other flags here, which default to false.
        /// </summary>
        public static readonly DependencyProperty IsStartViewClosedProperty = DependencyProperty.Register("IsStartViewClosed", typeof(bool), typeof(AppViewModel), new PropertyMetadata(true));
        public static readonly DependencyProperty DesignModeProperty = DependencyProperty.Register("DesignMode", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsXamlDesignEnabledProperty = DependencyProperty.Register("IsXamlDesignEnabled", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsDarkBackgroundProperty = DependencyProperty.Register("IsDarkBackground", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty OrientationLockProperty = DependencyProperty.Register("OrientationLock", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty IsAppBarVisibleProperty = DependencyProperty.Register("IsAppBarVisible", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsStatusBarVisibleProperty = DependencyProperty.Register("IsStatusBarVisible", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsNavigationBarVisibleProperty = DependencyProperty.Register("IsNavigationBarVisible", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSafeAreaEnabledProperty = DependencyProperty.Register("IsSafeAreaEnabled", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLegacyProperty = DependencyProperty.Register("IsLegacy", typeof(bool), typeof(AppViewModel));
        /// <summary>
        /// new Color() has all four channels at zero, which is fully transparent black.
        /// OnAppAccentColorChanged therefore fires on the first assignment of any other color.
        /// </summary>
        public static readonly DependencyProperty AppAccentColorProperty = DependencyProperty.Register("AppAccentColor", typeof(Color), typeof(AppViewModel), new FrameworkPropertyMetadata(new Color(), OnAppAccentColorChanged));
        public static readonly DependencyProperty IsLandscapeProperty = DependencyProperty.Register("IsLandscape", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty IsLoadedProperty = DependencyProperty.Register("IsLoaded", typeof(bool), typeof(AppViewModel));

        public static readonly DependencyProperty DesignProfileProperty = DependencyProperty.Register("DesignProfile", typeof(DisplayProfile), typeof(AppViewModel));
        public static readonly DependencyProperty SimulatorProfileProperty = DependencyProperty.Register("SimulatorProfile", typeof(DisplayProfile), typeof(AppViewModel));

        public static readonly DependencyProperty TopTabsVisibleProperty = DependencyProperty.Register("TopTabsVisible", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty BottomTabsVisibleProperty = DependencyProperty.Register("BottomTabsVisible", typeof(bool), typeof(AppViewModel));
        public static readonly DependencyProperty RootPageNameProperty = DependencyProperty.Register("RootPageName", typeof(string), typeof(AppViewModel));
        /// <summary>
        /// WPF checks the type of each value on SetValue, so storing anything other than a
        /// TabbedPage or null here throws ArgumentException. The same holds for StartPage with
        /// NavigationPage.
        /// </summary>
        public static readonly DependencyProperty RootTabbedPageProperty = DependencyProperty.Register("RootTabbedPage", typeof(TabbedPage), typeof(AppViewModel));
        public static readonly DependencyProperty StartPageProperty = DependencyProperty.Register("StartPage", typeof(NavigationPage), typeof(AppViewModel));
        /// <summary>
        /// SelectedNavigationItem is typed object, so any value passes the type check, and
        /// OnSelectedNavigationItemChanged is the first code that sees it.
        /// </summary>
        public static readonly DependencyProperty SelectedNavigationItemProperty = DependencyProperty.Register("SelectedNavigationItem", typeof(object), typeof(AppViewModel), new FrameworkPropertyMetadata(null, OnSelectedNavigationItemChanged));
        /// <summary>
        /// SelectedBottomTab only accepts a Tab or null. SelectedTopTab below is typed object, to
        /// match the non-generic IList in TopTabs.
        /// </summary>
        public static readonly DependencyProperty SelectedBottomTabProperty = DependencyProperty.Register("SelectedBottomTab", typeof(Tab), typeof(AppViewModel), new FrameworkPropertyMetadata(null, OnSelectedBottomTabChanged));
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(object), typeof(AppViewModel), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty ProjectDirectoryProperty = DependencyProperty.Register("ProjectDirectory", typeof(string), typeof(AppViewModel));
        /// <summary>
        /// Collection-typed properties here have no default instance, which keeps one shared
        /// default collection out of every AppViewModel. Each one reads as null until it is set.
        /// </summary>
        public static readonly DependencyProperty DeviceSourcesProperty = DependencyProperty.Register("DeviceSources", typeof(ObservableCollection<BaseDeviceSource>), typeof(AppViewModel));
        public static readonly DependencyProperty PagesProperty = DependencyProperty.Register("Pages", typeof(ObservableCollection<PageReferenceBase>), typeof(AppViewModel));
        public static readonly DependencyProperty BottomTabsProperty = DependencyProperty.Register("BottomTabs", typeof(ObservableCollection<Tab>), typeof(AppViewModel));
        public static readonly DependencyProperty TopTabsProperty = DependencyProperty.Register("TopTabs", typeof(IList), typeof(AppViewModel));
        public static readonly DependencyProperty SelectedTopTabProperty = DependencyProperty.Register("SelectedTopTab", typeof(object), typeof(AppViewModel), new FrameworkPropertyMetadata(null, OnSelectedTopTabChanged));
        public static readonly DependencyProperty BrushesProperty = DependencyProperty.Register("Brushes", typeof(ObservableCollection<ResourceBase>), typeof(AppViewModel));
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register("Groups", typeof(ExtendedObservableCollection<GroupCollection>), typeof(AppViewModel));
        public static readonly DependencyProperty ScenesProperty = DependencyProperty.Register("Scenes", typeof(ObservableCollection<Scene>), typeof(AppViewModel));
        public static readonly DependencyProperty ShortcutsProperty = DependencyProperty.Register("Shortcuts", typeof(ObservableCollection<Shortcut>), typeof(AppViewModel));
        public static readonly DependencyProperty QuickPublishEnableProperty = DependencyProperty.Register("QuickPublishEnable", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty QuickPublishDisplayStringProperty = DependencyProperty.Register("QuickPublishDisplayString", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty NavigationPageFocusedProperty = DependencyProperty.Register("NavigationPageFocused", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty TabbedPageFocusedProperty = DependencyProperty.Register("TabbedPageFocused", typeof(bool), typeof(AppViewModel), new PropertyMetadata(false));
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register("BackgroundImage", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AppViewModel));
        public static readonly DependencyProperty PrimaryCommandsProperty = DependencyProperty.Register("PrimaryCommands", typeof(IEnumerable), typeof(AppViewModel));
        /// <summary>
        /// The ten entries are looked up from StringTable during static initialization, before the
        /// type is first used. An exception from GetString would surface as a
        /// TypeInitializationException.
        /// </summary>
        public static readonly string[] Extension = new string[]
        {
            StringTable.GetString(1892158611),
            StringTable.GetString(1892158824),
            StringTable.GetString(1892158821),
            StringTable.GetString(1892158834),
            StringTable.GetString(1892158799),
            StringTable.GetString(1892158788),
            StringTable.GetString(1892158801),
            StringTable.GetString(1892158766),
            StringTable.GetString(1892158778),
            StringTable.GetString(1892158775)
        };
        /// <summary>
        /// The path is computed once per process and shared by every instance. With a temp path of
        /// C:\Temp\, for example, it becomes C:\Temp\WindowsPublish.zip.
        /// </summary>
        public static readonly string WindowsAppPublishFileName = Path.Combine(Path.GetTempPath(), "WindowsPublish.zip");

        /// <summary>
        /// These plain fields back the CLR properties further down. Unlike the dependency
        /// properties above, their setters raise no change notification.
        /// </summary>
        ObservableCollection<IPCamera> ipCameras;
        string[] mediaServers;
        string[] navigatePages;
        ObservableCollection<UpnpMediaRenderer1> mediaRenderers;
        string[] deviceNames;
        string[] deviceGroupNames;
        string[] variables;
        ObservableCollection<ImageItem> imageNames;
        /// <summary>
        /// The global:: prefix makes App resolve from the root namespace, not from any member named
        /// App inside AlveMex.
        /// </summary>
        ObservableCollection<global::App.Converters.FileLocation> plugins;
        /// <summary>
        /// Without the global:: prefix, FileLocation is resolved by normal lookup, which searches
        /// the enclosing AlveMex namespace before the using directives. So views and plugins may
        /// refer to different FileLocation types.
        /// </summary>
        ObservableCollection<FileLocation> views;
        GroupCollection groups;
        string applicationTitle;
        bool isNavigationVisible;
        bool isDesignerActive;
        PublishManager publishManager;
        /// <summary>
        /// The field is static, so every AppViewModel shares this one slot.
        /// </summary>
        static AppViewModel currentInstance;
        bool isLoaded;
        /// <summary>
        /// Fields that back the command properties exposed to bindings; the constructor fills them.
        /// </summary>
        RelayCommand addTabCommand;
        RelayCommand addMenuItemCommand;
        RelayCommand addAppBarButtonCommand;
        RelayCommand closeCommand;
        RelayCommand deleteBottomTabCommand;
        RelayCommand deleteTopTabCommand;
        RelayCommand deleteNavigationItemCommand;
        RelayCommand deleteAppBarButtonCommand;
        RelayCommand helpCommand;
        RelayCommand newProjectCommand;
        RelayCommand openProjectCommand;
        RelayCommand saveCommand;
        RelayCommand saveAsCommand;
        RelayCommand startDebuggingCommand;
        RelayCommand stopDebuggingCommand;
        RelayCommand quickPublishCommand;
        RelayCommand clearLogCommand;
        RelayCommand navigationCommand;
        string currentPageName;
        bool isDirty;

        /// <summary>
        /// ThemeColors returns this same array rather than a copy. An element written through it
        /// changes what every later reader of this instance sees.
        /// </summary>
        readonly Color[] themeColors = new Color[]
        {
            Colors.Red,
            Colors.Green,
            Colors.Blue,
            Colors.White,
            Colors.Black,
            Colors.Purple
        };

        /// <summary>
        /// The declared length of 9 must match the initializer count, or the code does not compile.
        /// Each entry reads width:height, so "16:9" is about 1.78 wide per unit of height, and
        /// "9:16" is its portrait form.
        /// </summary>
        readonly string[] aspectRatios = new string[9]
        {
            "16:9",
            "4:3",
            "9:16",
            "3:4",
            "5:4",
            "10:9",
            "1.85:1",
            "2.20:1",
            "2.39:1"
        };

        /// <summary>
        /// Steps run in a fixed order: collections, then commands, then the runtime check, then
        /// PublishManager, then Current, then the dirty-state subscription. PublishManager receives
        /// this before Current is assigned.
        /// </summary>
        public AppViewModel()
        {
            // Empty instances instead of null let bindings and loops over these lookups run before
            // any project data is loaded.
            IPCameras = new ObservableCollection<IPCamera>();
            NavigatePages = new string[0];
            MediaServers = new string[0];
            MediaRenderers = new ObservableCollection<UpnpMediaRenderer1>();
            DeviceNames = new string[0];
            DeviceGroupNames = new string[0];
            Variables = new string[0];
            ImageNames = new ObservableCollection<ImageItem>();
            Plugins = new ObservableCollection<global::App.Converters.FileLocation>();
            Views = new ObservableCollection<FileLocation>();
            // Starting title until other code assigns a new one.
            ApplicationTitle = "AlveMex Window";
            // Only these three commands use real CanExecute predicates: CanAddNewTab,
            // CanSelectStartPage and CanDesignContentPage. Their enabled state therefore depends
            // on the current design state.
            AddTabCommand = new RelayCommand(AddNewTabCommand, CanAddNewTab);
            AddMenuItemCommand = new RelayCommand(AddNewMenuItemCommand, CanSelectStartPage);
            AddAppBarButtonCommand = new RelayCommand(OnAddAppBarButtonCommand, CanDesignContentPage);
            // These CanExecute predicates read no state of the view model, so the commands below
            // are always enabled.
            OpenViewCommand = new RelayCommand(AddNewPageCommand, _ => true);
            CloseCommand = new RelayCommand(OnCloseCommand, _ => true);
            DeleteBottomTabCommand = new RelayCommand(OnDeleteBottomTabCommand, _ => true);
            DeleteTopTabCommand = new RelayCommand(OnDeleteTopTabCommand, _ => true);
            DeleteNavigationItemCommand = new RelayCommand(OnDeleteNavigationItemCommand, _ => true);
            DeleteAppBarButtonCommand = new RelayCommand(OnDeleteAppBarButtonCommand, _ => true);
            HelpCommand = new RelayCommand(ShowHelpCommand, _ => true);
            NewProjectCommand = new RelayCommand(OnNewProjectCommand, _ => true);
            OpenProjectCommand = new RelayCommand(OnOpenProjectCommand, _ => true);
            SaveCommand = new RelayCommand(OnSaveCommand, _ => true);
            SaveAsCommand = new RelayCommand(OnSaveAsCommand, _ => true);
            StartDebuggingCommand = new RelayCommand(OnStartDebuggingCommand, _ => true);
            StopDebuggingCommand = new RelayCommand(OnStopDebuggingCommand, _ => true);
            QuickPublishCommand = new RelayCommand(OnQuickPublishCommand, _ => true);
            // ClearLogCommand is wired to CloseWindowCommand as its execute handler.
            ClearLogCommand = new RelayCommand(CloseWindowCommand, _ => true);
            // The support flag is stored before it is tested, so LoadWindowsRuntimeAssemblies is
            // skipped entirely when the check returns false.
            SupportsWindowsRuntime = CheckWindowsRuntimeSupport();
            if (SupportsWindowsRuntime)
                LoadWindowsRuntimeAssemblies();
            // PublishManager is handed this instance, so it can work against the same view model
            // that owns it.
            PublishManager = new PublishManager(this);
            // Current is assigned after all commands and the PublishManager exist. A
            // later-constructed view model replaces this assignment.
            Current = this;
            // This subscription comes last, so OnUndoStackChanged can only run once the rest of
            // construction has finished.
            XamlDesignService.IsDirtySet += OnUndoStackChanged;
        }

        /// <summary>
        /// The getter exposes the six fixed theme colors.
        /// </summary>
        public Color[] ThemeColors
        {
            get { return themeColors; }
        }

        /// <summary>
        /// The getter exposes the nine ratio strings in declared order, from "16:9" first to
        /// "2.39:1" last.
        /// </summary>
        public string[] AspectRatios
        {
            get { return aspectRatios; }
        }

        /// <summary>
        /// Adding to this ObservableCollection raises CollectionChanged for bound views. Replacing
        /// the whole instance through the setter raises nothing by itself.
        /// </summary>
        public ObservableCollection<IPCamera> IPCameras
        {
            get { return ipCameras; }
            set { ipCameras = value; }
        }

        /// <summary>
        /// Arrays have no change events, so a new set of server names has to be assigned as a new
        /// array. Writing into the old array's elements is not reported to anything.
        /// </summary>
        public string[] MediaServers
        {
            get { return mediaServers; }
            set { mediaServers = value; }
        }

        /// <summary>
        /// The constructor starts this as an empty array, so Length is 0 rather than the property
        /// being null.
        /// </summary>
        public string[] NavigatePages
        {
            get { return navigatePages; }
            set { navigatePages = value; }
        }

        /// <summary>
        /// Items added to this collection are reported to bound views. Replacing the collection
        /// through the setter is silent.
        /// </summary>
        public ObservableCollection<UpnpMediaRenderer1> MediaRenderers
        {
            get { return mediaRenderers; }
            set { mediaRenderers = value; }
        }

        /// <summary>
        /// The setter stores whatever it is given, including null, and the getter returns that same
        /// array.
        /// </summary>
        public string[] DeviceNames
        {
            get { return deviceNames; }
            set { deviceNames = value; }
        }

        public string[] DeviceGroupNames
        {
            get { return deviceGroupNames; }
            set { deviceGroupNames = value; }
        }

        public string[] Variables
        {
            get { return variables; }
            set { variables = value; }
        }

        /// <summary>
        /// The getter returns the live collection, so callers add or remove ImageItem entries in
        /// place.
        /// </summary>
        public ObservableCollection<ImageItem> ImageNames
        {
            get { return imageNames; }
            set { imageNames = value; }
        }

        /// <summary>
        /// The getter and setter use the global::App.Converters.FileLocation type, so only that
        /// type's items can be stored here.
        /// </summary>
        public ObservableCollection<global::App.Converters.FileLocation> Plugins
        {
            get { return plugins; }
            set { plugins = value; }
        }
    }
}
