using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using AlveMex.Data;
using AlveMex.Designer.Data;

namespace AlveMex
{
    /// <summary>
    /// The part of the view model that holds its state: the CLR wrappers of the dependency
    /// properties registered in AppViewModel.cs, the commands, and the shared instance.
    /// </summary>
    public partial class AppViewModel
    {
        /// <summary>The most recently constructed view model (set at the end of the constructor).</summary>
        public static AppViewModel Current
        {
            get { return currentInstance; }
            private set { currentInstance = value; }
        }

        public PublishManager PublishManager
        {
            get { return publishManager; }
            private set { publishManager = value; }
        }

        public ObservableCollection<FileLocation> Views
        {
            get { return views; }
            set { views = value; }
        }

        public RelayCommand AddTabCommand
        {
            get { return addTabCommand; }
            private set { addTabCommand = value; }
        }

        public RelayCommand AddMenuItemCommand
        {
            get { return addMenuItemCommand; }
            private set { addMenuItemCommand = value; }
        }

        public RelayCommand AddAppBarButtonCommand
        {
            get { return addAppBarButtonCommand; }
            private set { addAppBarButtonCommand = value; }
        }

        public RelayCommand CloseCommand
        {
            get { return closeCommand; }
            private set { closeCommand = value; }
        }

        public RelayCommand DeleteBottomTabCommand
        {
            get { return deleteBottomTabCommand; }
            private set { deleteBottomTabCommand = value; }
        }

        public RelayCommand DeleteTopTabCommand
        {
            get { return deleteTopTabCommand; }
            private set { deleteTopTabCommand = value; }
        }

        public RelayCommand DeleteNavigationItemCommand
        {
            get { return deleteNavigationItemCommand; }
            private set { deleteNavigationItemCommand = value; }
        }

        public RelayCommand DeleteAppBarButtonCommand
        {
            get { return deleteAppBarButtonCommand; }
            private set { deleteAppBarButtonCommand = value; }
        }

        public RelayCommand HelpCommand
        {
            get { return helpCommand; }
            private set { helpCommand = value; }
        }

        public RelayCommand NewProjectCommand
        {
            get { return newProjectCommand; }
            private set { newProjectCommand = value; }
        }

        public RelayCommand OpenProjectCommand
        {
            get { return openProjectCommand; }
            private set { openProjectCommand = value; }
        }

        public RelayCommand SaveCommand
        {
            get { return saveCommand; }
            private set { saveCommand = value; }
        }

        public RelayCommand SaveAsCommand
        {
            get { return saveAsCommand; }
            private set { saveAsCommand = value; }
        }

        public RelayCommand StartDebuggingCommand
        {
            get { return startDebuggingCommand; }
            private set { startDebuggingCommand = value; }
        }

        public RelayCommand StopDebuggingCommand
        {
            get { return stopDebuggingCommand; }
            private set { stopDebuggingCommand = value; }
        }

        public RelayCommand QuickPublishCommand
        {
            get { return quickPublishCommand; }
            private set { quickPublishCommand = value; }
        }

        public RelayCommand ClearLogCommand
        {
            get { return clearLogCommand; }
            private set { clearLogCommand = value; }
        }

        public RelayCommand OpenViewCommand { get; private set; }

        /// <summary>The project's settings (the designer settings file of the open project).</summary>
        public DesignerSettings Project { get; set; }

        /// <summary>The project's device sources file; DeviceSources is its Sources list.</summary>
        public Devices Devices { get; set; }

        public PageReferences CurrentPages { get; set; }

        public AlveMex.Data.ResourceDictionary CurrentResources { get; set; }

        public Groups CurrentGroups { get; set; }

        public Scenes CurrentScenes { get; set; }

        public Shortcuts CurrentShortcuts { get; set; }

        public VoiceCommands CurrentVoiceCommands { get; set; }

        /// <summary>The room collection open in the designer, when a group collection page is open.</summary>
        public GroupCollection CurrentGroupCollection { get; set; }

        /// <summary>True while the design surface holds a content page.</summary>
        public bool IsContentPageLoaded { get; set; }

        /// <summary>Whether the Windows Runtime (speech, media playback) can be used; checked once at construction.</summary>
        public bool SupportsWindowsRuntime { get; private set; }

        /// <summary>The object the property panel edits.</summary>
        public void SetSelectedObject(object value)
        {
            SelectedObject = value;
        }

        public void ResetSelectedObject()
        {
            SelectedObject = null;
        }

        public void SetXamlIsFocused(bool value)
        {
            IsXamlItemFocused = value;
        }

        protected virtual void OnDesignChanged(EventArgs e)
        {
            DesignChanged?.Invoke(this, e);
        }

        /// <summary>Every change on the design surface's undo stack marks the project as changed.</summary>
        private void OnUndoStackChanged(object sender, EventArgs e)
        {
            IsFileDirty = true;
        }

        private static void OnDesignTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AppViewModel)d;
            viewModel.DesignTypeChanged?.Invoke(viewModel, EventArgs.Empty);
        }

        private static void OnDocumentModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AppViewModel)d;
            viewModel.DocumentModeChanged?.Invoke(viewModel, EventArgs.Empty);
        }

        /// <summary>A menu item opens its page as the root page (the pane stays open); a room collection opens as the rooms page.</summary>
        private static void OnSelectedNavigationItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AppViewModel)d;
            if (e.NewValue is NavigationItem navigationItem)
                viewModel.OpenNewRootPage(navigationItem.Page, true);
            else if (e.NewValue is GroupCollection groupCollection)
                viewModel.OpenGroupCollection(groupCollection);
            viewModel.SelectedNavigationItemChanged?.Invoke(viewModel, e.NewValue as NavigationItem);
        }

        /// <summary>A bottom tab that holds a tabbed page shows its tabs as the top tabs; any other tab opens its page in the designer.</summary>
        private static void OnSelectedBottomTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AppViewModel)d;
            if (e.NewValue is Tab tab)
            {
                viewModel.TopTabs = tab.TabbedPageControl?.Tabs;
                viewModel.TopTabsVisible = viewModel.TopTabs != null;
                if (tab.TabbedPageControl == null)
                    viewModel.OpenContentPage(tab.Page);
            }
            viewModel.SelectedTabChanged?.Invoke(viewModel, e.NewValue as Tab);
        }

        /// <summary>A top tab opens its page in the designer.</summary>
        private static void OnSelectedTopTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = (AppViewModel)d;
            if (e.NewValue is Tab tab)
                viewModel.OpenContentPage(tab.Page);
            viewModel.SelectedTabChanged?.Invoke(viewModel, e.NewValue as Tab);
        }

        /// <summary>The selection frames on the design surface take the app's accent color.</summary>
        private static void OnAppAccentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamlDesignService.UpdateAdornerColor((Color)e.NewValue);
        }

        /// <summary>Sources hold variables and devices; these find the source that holds one.</summary>
        internal BaseDeviceSource GetSource(BaseDeviceVariable variable)
        {
            return DeviceSources.FirstOrDefault(source => source.Variables.Contains(variable));
        }

        internal BaseDeviceSource GetSource(Device device)
        {
            return DeviceSources.FirstOrDefault(source => source.Devices.Contains(device));
        }

        private static int SortPageRefsByName(PageReferenceBase first, PageReferenceBase second)
        {
            return string.Compare(first.GetCompareString(), second.GetCompareString());
        }

        private static int SortVariablesByName(BaseDeviceVariable first, BaseDeviceVariable second)
        {
            return string.Compare(first.Name, second.Name);
        }

        private static int SortDevicesByName(Device first, Device second)
        {
            return string.Compare(first.Name, second.Name);
        }

        private static int SortScenesByName(Scene first, Scene second)
        {
            return string.Compare(first.Name, second.Name);
        }

        /// <summary>Writes one project file; an existing file is replaced.</summary>
        public void WriteXmlFile(XmlSerializer serializer, string path, object value)
        {
            // Written to a temporary file first, so a failed write leaves the old file intact.
            var tempPath = path + ".tmp";
            using (var stream = new FileStream(tempPath, FileMode.Create))
            using (var writer = XmlWriter.Create(stream, Designer.SerializationHelper.CreateXmlWriterSettings()))
            {
                serializer.Serialize(writer, value);
            }
            if (File.Exists(path))
                File.Replace(tempPath, path, null);
            else
                File.Move(tempPath, path);
        }

        public void QuickPublish()
        {
            PublishManager.QuickPublish();
        }

        /// <summary>A new app bar button goes into the primary commands of the content page on the design surface.</summary>
        public void AddAppBarButton()
        {
            var root = XamlDesignService.GetDesignSurface()?.DesignContext?.RootItem;
            if (root?.Component is AlveMex.Controls.ContentPage)
            {
                var item = XamlDesignService.RegisterComponentForDesigner(new AlveMex.Controls.AppBarButton { Text = "New Button", Icon = "Mic" });
                root.Properties[nameof(AlveMex.Controls.ContentPage.PrimaryCommands)].CollectionElements.Add(item);
                XamlDesignService.SelectDesignItem(item);
            }
        }

        /// <summary>Removes the app bar button selected on the design surface.</summary>
        public void DeleteAppBarButton()
        {
            var item = XamlDesignService.GetSelectedDesignItem();
            if (item?.Component is AlveMex.Controls.AppBarButton && item.ParentProperty != null && item.ParentProperty.IsCollection)
            {
                item.ParentProperty.CollectionElements.Remove(item);
            }
        }

        public void DeleteBottomTab()
        {
            if (RootTabbedPage?.Tabs != null && SelectedBottomTab != null && RootTabbedPage.Tabs.Remove(SelectedBottomTab))
            {
                SelectedBottomTab = null;
                IsFileDirty = true;
            }
        }

        public void DeleteTopTab()
        {
            if (TopTabs != null && SelectedTopTab != null && TopTabs.Contains(SelectedTopTab))
            {
                TopTabs.Remove(SelectedTopTab);
                SelectedTopTab = null;
                IsFileDirty = true;
            }
        }

        public void DeleteNavigationItem(object item)
        {
            if (StartPage?.MenuItems != null && item is NavigationItem navigationItem && StartPage.MenuItems.Remove(navigationItem))
            {
                SelectedNavigationItem = null;
                IsFileDirty = true;
            }
        }

        public void ShowHelp()
        {
            Designer.Services.HelpService.ShowHelp();
        }

        /// <summary>The Windows Runtime is there from Windows 10 on.</summary>
        private static bool CheckWindowsRuntimeSupport()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(10);
        }

        /// <summary>
        /// Loads the Windows Runtime projection the speech and media players use; when it cannot
        /// be loaded, those features stay off.
        /// </summary>
        private void LoadWindowsRuntimeAssemblies()
        {
            try
            {
                Assembly.Load("Microsoft.Windows.SDK.NET");
            }
            catch (Exception)
            {
                SupportsWindowsRuntime = false;
            }
        }

        public IList<object> NavigationItems
        {
            get { return (IList<object>)GetValue(NavigationItemsProperty); }
            set { SetValue(NavigationItemsProperty, value); }
        }

        public bool IsGroupCollectionPageOpen
        {
            get { return (bool)GetValue(IsGroupCollectionPageOpenProperty); }
            set { SetValue(IsGroupCollectionPageOpenProperty, value); }
        }

        public DesignType DesignType
        {
            get { return (DesignType)GetValue(DesignTypeProperty); }
            set { SetValue(DesignTypeProperty, value); }
        }

        public DocumentMode DocumentMode
        {
            get { return (DocumentMode)GetValue(DocumentModeProperty); }
            set { SetValue(DocumentModeProperty, value); }
        }

        public object DesignSurface
        {
            get { return (object)GetValue(DesignSurfaceProperty); }
            set { SetValue(DesignSurfaceProperty, value); }
        }

        public int BackstageTabIndex
        {
            get { return (int)GetValue(BackstageTabIndexProperty); }
            set { SetValue(BackstageTabIndexProperty, value); }
        }

        public bool IsXamlControl
        {
            get { return (bool)GetValue(IsXamlControlProperty); }
            set { SetValue(IsXamlControlProperty, value); }
        }

        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { SetValue(IsSettingsVisibleProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public bool HasImageLicense
        {
            get { return (bool)GetValue(HasImageLicenseProperty); }
            set { SetValue(HasImageLicenseProperty, value); }
        }

        public bool IsXamlItemFocused
        {
            get { return (bool)GetValue(IsXamlItemFocusedProperty); }
            set { SetValue(IsXamlItemFocusedProperty, value); }
        }

        public bool ShowWait
        {
            get { return (bool)GetValue(ShowWaitProperty); }
            set { SetValue(ShowWaitProperty, value); }
        }

        public VoiceCommands VoiceCommands
        {
            get { return (VoiceCommands)GetValue(VoiceCommandsProperty); }
            set { SetValue(VoiceCommandsProperty, value); }
        }

        public string ApplicationTitle
        {
            get { return (string)GetValue(ApplicationTitleProperty); }
            set { SetValue(ApplicationTitleProperty, value); }
        }

        public string FullProjectName
        {
            get { return (string)GetValue(FullProjectNameProperty); }
            set { SetValue(FullProjectNameProperty, value); }
        }

        public string DesignTitle
        {
            get { return (string)GetValue(DesignTitleProperty); }
            set { SetValue(DesignTitleProperty, value); }
        }

        public string ProjectSize
        {
            get { return (string)GetValue(ProjectSizeProperty); }
            set { SetValue(ProjectSizeProperty, value); }
        }

        public string ProjectCreatedDate
        {
            get { return (string)GetValue(ProjectCreatedDateProperty); }
            set { SetValue(ProjectCreatedDateProperty, value); }
        }

        public string ProjectModifiedDate
        {
            get { return (string)GetValue(ProjectModifiedDateProperty); }
            set { SetValue(ProjectModifiedDateProperty, value); }
        }

        public string ProjectName
        {
            get { return (string)GetValue(ProjectNameProperty); }
            set { SetValue(ProjectNameProperty, value); }
        }

        public bool IsFileOpen
        {
            get { return (bool)GetValue(IsFileOpenProperty); }
            set { SetValue(IsFileOpenProperty, value); }
        }

        public bool IsFileDirty
        {
            get { return (bool)GetValue(IsFileDirtyProperty); }
            set { SetValue(IsFileDirtyProperty, value); }
        }

        public bool IsNavigationPaneOpen
        {
            get { return (bool)GetValue(IsNavigationPaneOpenProperty); }
            set { SetValue(IsNavigationPaneOpenProperty, value); }
        }

        public bool IsStartViewClosed
        {
            get { return (bool)GetValue(IsStartViewClosedProperty); }
            set { SetValue(IsStartViewClosedProperty, value); }
        }

        public bool DesignMode
        {
            get { return (bool)GetValue(DesignModeProperty); }
            set { SetValue(DesignModeProperty, value); }
        }

        public bool IsXamlDesignEnabled
        {
            get { return (bool)GetValue(IsXamlDesignEnabledProperty); }
            set { SetValue(IsXamlDesignEnabledProperty, value); }
        }

        public bool IsDarkBackground
        {
            get { return (bool)GetValue(IsDarkBackgroundProperty); }
            set { SetValue(IsDarkBackgroundProperty, value); }
        }

        public bool OrientationLock
        {
            get { return (bool)GetValue(OrientationLockProperty); }
            set { SetValue(OrientationLockProperty, value); }
        }

        public bool IsAppBarVisible
        {
            get { return (bool)GetValue(IsAppBarVisibleProperty); }
            set { SetValue(IsAppBarVisibleProperty, value); }
        }

        public bool IsStatusBarVisible
        {
            get { return (bool)GetValue(IsStatusBarVisibleProperty); }
            set { SetValue(IsStatusBarVisibleProperty, value); }
        }

        public bool IsNavigationBarVisible
        {
            get { return (bool)GetValue(IsNavigationBarVisibleProperty); }
            set { SetValue(IsNavigationBarVisibleProperty, value); }
        }

        public bool IsSafeAreaEnabled
        {
            get { return (bool)GetValue(IsSafeAreaEnabledProperty); }
            set { SetValue(IsSafeAreaEnabledProperty, value); }
        }

        public bool IsLegacy
        {
            get { return (bool)GetValue(IsLegacyProperty); }
            set { SetValue(IsLegacyProperty, value); }
        }

        public Color AppAccentColor
        {
            get { return (Color)GetValue(AppAccentColorProperty); }
            set { SetValue(AppAccentColorProperty, value); }
        }

        public bool IsLandscape
        {
            get { return (bool)GetValue(IsLandscapeProperty); }
            set { SetValue(IsLandscapeProperty, value); }
        }

        public bool IsLoaded
        {
            get { return (bool)GetValue(IsLoadedProperty); }
            set { SetValue(IsLoadedProperty, value); }
        }

        public DisplayProfile DesignProfile
        {
            get { return (DisplayProfile)GetValue(DesignProfileProperty); }
            set { SetValue(DesignProfileProperty, value); }
        }

        public DisplayProfile SimulatorProfile
        {
            get { return (DisplayProfile)GetValue(SimulatorProfileProperty); }
            set { SetValue(SimulatorProfileProperty, value); }
        }

        public bool TopTabsVisible
        {
            get { return (bool)GetValue(TopTabsVisibleProperty); }
            set { SetValue(TopTabsVisibleProperty, value); }
        }

        public bool BottomTabsVisible
        {
            get { return (bool)GetValue(BottomTabsVisibleProperty); }
            set { SetValue(BottomTabsVisibleProperty, value); }
        }

        public string RootPageName
        {
            get { return (string)GetValue(RootPageNameProperty); }
            set { SetValue(RootPageNameProperty, value); }
        }

        public TabbedPage RootTabbedPage
        {
            get { return (TabbedPage)GetValue(RootTabbedPageProperty); }
            set { SetValue(RootTabbedPageProperty, value); }
        }

        public NavigationPage StartPage
        {
            get { return (NavigationPage)GetValue(StartPageProperty); }
            set { SetValue(StartPageProperty, value); }
        }

        public object SelectedNavigationItem
        {
            get { return (object)GetValue(SelectedNavigationItemProperty); }
            set { SetValue(SelectedNavigationItemProperty, value); }
        }

        public Tab SelectedBottomTab
        {
            get { return (Tab)GetValue(SelectedBottomTabProperty); }
            set { SetValue(SelectedBottomTabProperty, value); }
        }

        public object SelectedObject
        {
            get { return (object)GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public string ProjectDirectory
        {
            get { return (string)GetValue(ProjectDirectoryProperty); }
            set { SetValue(ProjectDirectoryProperty, value); }
        }

        public ObservableCollection<BaseDeviceSource> DeviceSources
        {
            get { return (ObservableCollection<BaseDeviceSource>)GetValue(DeviceSourcesProperty); }
            set { SetValue(DeviceSourcesProperty, value); }
        }

        public ObservableCollection<PageReferenceBase> Pages
        {
            get { return (ObservableCollection<PageReferenceBase>)GetValue(PagesProperty); }
            set { SetValue(PagesProperty, value); }
        }

        public ObservableCollection<Tab> BottomTabs
        {
            get { return (ObservableCollection<Tab>)GetValue(BottomTabsProperty); }
            set { SetValue(BottomTabsProperty, value); }
        }

        public IList TopTabs
        {
            get { return (IList)GetValue(TopTabsProperty); }
            set { SetValue(TopTabsProperty, value); }
        }

        public object SelectedTopTab
        {
            get { return (object)GetValue(SelectedTopTabProperty); }
            set { SetValue(SelectedTopTabProperty, value); }
        }

        public ObservableCollection<ResourceBase> Brushes
        {
            get { return (ObservableCollection<ResourceBase>)GetValue(BrushesProperty); }
            set { SetValue(BrushesProperty, value); }
        }

        public ExtendedObservableCollection<GroupCollection> Groups
        {
            get { return (ExtendedObservableCollection<GroupCollection>)GetValue(GroupsProperty); }
            set { SetValue(GroupsProperty, value); }
        }

        public ObservableCollection<Scene> Scenes
        {
            get { return (ObservableCollection<Scene>)GetValue(ScenesProperty); }
            set { SetValue(ScenesProperty, value); }
        }

        public ObservableCollection<Shortcut> Shortcuts
        {
            get { return (ObservableCollection<Shortcut>)GetValue(ShortcutsProperty); }
            set { SetValue(ShortcutsProperty, value); }
        }

        public bool QuickPublishEnable
        {
            get { return (bool)GetValue(QuickPublishEnableProperty); }
            set { SetValue(QuickPublishEnableProperty, value); }
        }

        public string QuickPublishDisplayString
        {
            get { return (string)GetValue(QuickPublishDisplayStringProperty); }
            set { SetValue(QuickPublishDisplayStringProperty, value); }
        }

        public bool NavigationPageFocused
        {
            get { return (bool)GetValue(NavigationPageFocusedProperty); }
            set { SetValue(NavigationPageFocusedProperty, value); }
        }

        public bool TabbedPageFocused
        {
            get { return (bool)GetValue(TabbedPageFocusedProperty); }
            set { SetValue(TabbedPageFocusedProperty, value); }
        }

        public string BackgroundImage
        {
            get { return (string)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public IEnumerable PrimaryCommands
        {
            get { return (IEnumerable)GetValue(PrimaryCommandsProperty); }
            set { SetValue(PrimaryCommandsProperty, value); }
        }
            #region Project files and simulator (the members the other parts call)

        /// <summary>Opens a project archive, the way the recent-file list opens one.</summary>
        public void LoadFile(string filePath)
        {
            SaveProjectAsAction(filePath);
        }

        /// <summary>
        /// Extracts the project archive into a new temporary project folder and loads it; the
        /// archive is saved back there by SaveAs.
        /// </summary>
        private async System.Threading.Tasks.Task SaveFileAsync(string name, Func<Stream> openStream, bool isExistingFile)
        {
            try
            {
                string projectDirectory = GenerateUniqueTempPath();
                await System.Threading.Tasks.Task.Run(() =>
                {
                    using (Stream stream = openStream())
                    {
                        Controls.App.ExtractToDirectory(stream, projectDirectory);
                    }
                });
                LoadProjectDirectory(projectDirectory, name);
                IsFileDirty = !isExistingFile;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, StringTable.Get(1892158397), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                ShowWait = false;
            }
        }

        /// <summary>
        /// A new project: an empty project folder, every project file at its default, the chosen
        /// platform, screen size and theme.
        /// </summary>
        public void CreateNewProject(MobileOS platform, double width, double height, bool isDarkBackground)
        {
            // The open project is closed first, as when a project is opened.
            if (!Close(true))
                return;
            string projectDirectory = GenerateUniqueTempPath();
            Directory.CreateDirectory(projectDirectory);
            // The image and page folders are read and written from the first load on.
            Directory.CreateDirectory(Path.Combine(projectDirectory, GeneralResources.GeneralResources.ImageFolder));
            Directory.CreateDirectory(Path.Combine(projectDirectory, GeneralResources.GeneralResources.PageFolder));
            LoadProjectDirectory(projectDirectory, null);
            // The settings of a new project have no profiles; SaveDesignData writes these into them.
            DesignProfile = new DisplayProfile { Platform = platform, Width = width, Height = height };
            SimulatorProfile = new DisplayProfile { Platform = platform, Width = width, Height = height };
            Project.IsDarkBackground = isDarkBackground;
            IsDarkBackground = isDarkBackground;
            FullProjectName = null;
            IsFileDirty = true;
        }

        private void LoadProjectDirectory(string projectDirectory, string name)
        {
            ProjectDirectory = projectDirectory;
            Controls.App.SetProjectPath(projectDirectory);
            Controls.App.LoadData();
            string pagesFile = Path.Combine(projectDirectory, PageReferences.FileName);
            if (File.Exists(pagesFile))
            {
                using (Stream stream = File.OpenRead(pagesFile))
                {
                    PageReferences.Load(stream);
                }
            }
            else
            {
                PageReferences.LoadDefault();
            }
            Project = DesignerSettings.Current;
            // The view model holds these while the project is open; SaveDesignData writes them back.
            ZoomLevel = Project.ZoomLevel;
            IsLandscape = Project.IsLandscape;
            OrientationLock = Project.OrientationLock;
            IsLegacy = Project.IsLegacy;
            IsDarkBackground = Project.IsDarkBackground;
            AppAccentColor = (Color)ColorConverter.ConvertFromString(Project.AccentColor);
            DesignProfile = Project.DesignProfile;
            SimulatorProfile = Project.SimulatorProfile;
            Devices = AlveMex.Data.Devices.Current;
            CurrentPages = PageReferences.Current;
            CurrentResources = AlveMex.Data.ResourceDictionary.Current;
            CurrentGroups = AlveMex.Data.Groups.Current;
            CurrentScenes = AlveMex.Data.Scenes.Current;
            CurrentShortcuts = AlveMex.Data.Shortcuts.Current;
            CurrentVoiceCommands = AlveMex.Data.VoiceCommands.Current;
            ProjectName = name;
            ApplicationTitle = string.Format(StringTable.Get(1892158445), ProjectName, StringTable.Get(1892158461));
            RefreshBasicProjectData();
            UpdateQuickPublishStatus();
            IsFileOpen = true;
        }

        /// <summary>
        /// Saves the design data into the project folder and runs the project in the simulator,
        /// starting on the open start page and navigation item.
        /// </summary>
        public async void StartDebugging()
        {
            SaveDesignData(true);
            await Controls.App.Run(ProjectDirectory, StartPage, SelectedNavigationItem, RootPageName ?? currentPageName, IsNavigationPaneOpen, IsSettingsVisible);
        }

        public async void StopDebugging()
        {
            await Controls.App.Stop();
        }

        /// <summary>The licence text of the project's images (the licence file of the image folder).</summary>
        public string ImageLicense { get; private set; }

        private void LoadImageLicense(string file)
        {
            ImageLicense = File.ReadAllText(file);
        }

        /// <summary>The icon names an editor offers: the names of the app's font symbols.</summary>
        public IEnumerable<string> GetAvailableIcons()
        {
            return Enum.GetNames(typeof(FontSymbol));
        }

        private void SaveRootTabbedPage()
        {
            SaveTabbedPage(RootPageName, RootTabbedPage);
        }

        /// <summary>Writes a tabbed page and the tabbed pages its tabs hold (loaded by LoadTabbedPage) to their files.</summary>
        private void SaveTabbedPage(string pageName, TabbedPage page)
        {
            WriteXmlFile(new XmlSerializer(typeof(TabbedPage)), GetPagePath(pageName), page);
            foreach (Tab tab in page.Tabs)
            {
                if (tab.TabbedPageControl != null)
                    SaveTabbedPage(tab.Page, tab.TabbedPageControl);
            }
        }

        /// <summary>
        /// The root tabbed page's tabs are the bottom tabs; a new root starts with no top tabs. A root
        /// that is no tabbed page (a content page or tile) opens in the designer; under a tabbed root
        /// the designer is empty until a tab is chosen.
        /// </summary>
        private void RefreshTabs()
        {
            BottomTabs = RootTabbedPage?.Tabs;
            BottomTabsVisible = BottomTabs != null;
            TopTabs = null;
            TopTabsVisible = false;
            if (RootTabbedPage == null)
                OpenContentPage(RootPageName);
            else
                UnloadAndSaveDesigner();
        }

        /// <summary>Drops the bindings to the tabbed page that is being closed.</summary>
        private void DeleteTabbedPageProperties(TabbedPage page)
        {
            BindingOperations.ClearBinding(this, TitleProperty);
        }

        /// <summary>The bar, safe-area and background settings again from the pages that remain (design surface, start page).</summary>
        private void SetViewProperties()
        {
            BindPropertyToRoot(IsAppBarVisibleProperty, new VisibilityConverter2());
            BindPropertyToRoot(IsStatusBarVisibleProperty, new VisibilityConverter2());
            BindPropertyToRoot(IsNavigationBarVisibleProperty, new VisibilityConverter2());
            BindPropertyToRoot(IsSafeAreaEnabledProperty, new VisibilityConverter2());
            BindPropertyToRoot(BackgroundImageProperty, new BackgroundImageConverter());
        }

        /// <summary>Opening or closing the navigation pane changes the design.</summary>
        private static void OnIsNavigationPaneOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AppViewModel)d).OnDesignChanged(EventArgs.Empty);
        }

        /// <summary>The tabbed page (the root or one a tab holds) whose tabs include the tab; null when none does.</summary>
        public TabbedPage GetTabbedPage(Tab tab)
        {
            return FindTabbedPage(RootTabbedPage, tab);
        }

        private static TabbedPage FindTabbedPage(TabbedPage page, Tab tab)
        {
            if (page == null)
                return null;
            if (page.Tabs.Contains(tab))
                return page;
            return page.Tabs.Select(t => FindTabbedPage(t.TabbedPageControl, tab)).FirstOrDefault(p => p != null);
        }

        /// <summary>The room collection that holds the room.</summary>
        public GroupCollection GetGroupCollection(Group group)
        {
            return Groups.FirstOrDefault(c => c.Groups != null && c.Groups.Contains(group));
        }

        /// <summary>The room that holds the device.</summary>
        public Group GetGroup(GroupDevice device)
        {
            return Groups.Where(c => c.Groups != null).SelectMany(c => c.Groups).FirstOrDefault(g => g.Devices != null && g.Devices.Contains(device));
        }

        /// <summary>Removes the tab from the tabbed page that holds it.</summary>
        public void DeleteTab(Tab tab)
        {
            GetTabbedPage(tab)?.Tabs.Remove(tab);
        }

        private void RefreshPageReferences()
        {
            RefreshNavigatePagesList();
        }

        private void RefreshVariableReferences()
        {
            RefreshVariableList();
        }

        private void RefreshDeviceReferences()
        {
            RefreshVariableList();
        }

        private void OnVariableNameUpdated()
        {
            RefreshVariableList();
        }

        /// <summary>The device source just added or pasted is the one shown and edited.</summary>
        private void ShowDeviceSource(BaseDeviceSource source)
        {
            SetSelectedObject(source);
        }

        /// <summary>Removes the page folder with the pages in it; their page files are deleted.</summary>
        public void DeletePageFolder(IList container, PageFolder folder)
        {
            if (folder.Pages != null)
            {
                foreach (var page in folder.Pages.ToArray())
                {
                    if (page is PageFolder subFolder)
                        DeletePageFolder(folder.Pages, subFolder);
                    else if (page is PageReference pageReference)
                        DeletePageReference(folder.Pages, pageReference);
                }
            }
            container.Remove(folder);
            IsFileDirty = true;
        }

        /// <summary>Removes the page reference and deletes its page file.</summary>
        public void DeletePageReference(IList container, PageReference page)
        {
            string path = GetPagePath(page);
            if (File.Exists(path))
                File.Delete(path);
            container.Remove(page);
            IsFileDirty = true;
        }

        public void DeleteGroupCollection(GroupCollection groupCollection)
        {
            Groups.Remove(groupCollection);
        }

        public void DeleteGroup(Group group)
        {
            GetGroupCollection(group)?.Groups.Remove(group);
        }

        public void DeleteGroupDevice(GroupDevice device)
        {
            GetGroup(device)?.Devices.Remove(device);
        }

        /// <summary>Removes the source from the simulator's device service and from the project.</summary>
        public void DeleteDeviceSource(BaseDeviceSource source)
        {
            Controls.App.DeleteDeviceSource(source);
            DeviceSources.Remove(source);
            RefreshVariableList();
        }

        public void DeleteVariable(BaseDeviceVariable variable)
        {
            GetSource(variable)?.Variables.Remove(variable);
            RefreshVariableList();
        }

        public void DeleteDevice(Device device)
        {
            GetSource(device)?.Devices.Remove(device);
            RefreshVariableList();
        }

        /// <summary>Copies the files into the project's script folder (an existing file of the same name is replaced).</summary>
        public void CopyScriptsToProject(IEnumerable<string> files)
        {
            CopyFilesToProject(files, GeneralResources.GeneralResources.ScriptFolder);
            RefreshPluginsList();
        }

        /// <summary>Copies the files into the project's image folder (an existing file of the same name is replaced).</summary>
        public void CopyImagesToProject(IEnumerable<string> files)
        {
            CopyFilesToProject(files, GeneralResources.GeneralResources.ImageFolder);
            RefreshImageList();
            ReloadDesigner();
        }

        private void CopyFilesToProject(IEnumerable<string> files, string folder)
        {
            string directory = Path.Combine(ProjectDirectory, folder);
            Directory.CreateDirectory(directory);
            foreach (string file in files)
                File.Copy(file, Path.Combine(directory, Path.GetFileName(file)), true);
            IsFileDirty = true;
        }

        public void AddNewImage()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true, Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*" };
            if (dialog.ShowDialog(Application.Current.MainWindow) == true)
                CopyImagesToProject(dialog.FileNames);
        }

        /// <summary>
        /// A new device object of the source: picked from the devices the source reports, or edited
        /// with the source's device editor (RefreshMethod in AppViewModel.AsyncActions.cs).
        /// </summary>
        public void CreateNewDeviceObject(BaseDeviceSource source)
        {
            RefreshMethod(source);
        }

        /// <summary>
        /// A new source of the kind chosen in the Add Device Source menu, edited with its source editor. A kind
        /// that is only a description (Denon, Integra, Marantz, Onkyo, Pioneer, UPnP, Wemo, Yamaha) is searched
        /// for as the app's Add Device does, and the sources found are added.
        /// </summary>
        public async void CreateNewDeviceSource(ISourceInfo sourceType)
        {
            if (!(sourceType is BaseDeviceSource))
            {
                try
                {
                    await Controls.App.RefreshHostAddressListIfNeeded();
                    var result = await TaskExtensions.WithBusyIndicatorResult(AlveMex.App.DeviceManager.AutomaticallyAddDevices(sourceType, System.Threading.CancellationToken.None));
                    if (result == null)
                        return;
                    if (!result.NewDevices.Any())
                        throw new Exception(string.IsNullOrEmpty(result.Error) ? "Failed to find any new devices.  Please make sure they are powered on." : result.Error);
                    AddDevices(result.NewSources.Select(s => s.Data));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            var source = (BaseDeviceSource)Activator.CreateInstance(sourceType.GetType());
            source.Name = CreateSourceName(sourceType.GetType().Name);
            if (ShowEditorDialog(source, () => Controls.App.CreateSourceEditor(source), DeviceSources.Select(p => p.Name), true))
                PasteDeviceSource(source);
        }

        public void EditExistingDeviceSource(BaseDeviceSource source)
        {
            if (ShowEditorDialog(source, () => Controls.App.CreateSourceEditor(source), DeviceSources.Where(p => p != source).Select(p => p.Name), true))
                RefreshVariableList();
        }

        /// <summary>Reads the source's device objects into its device list.</summary>
        public async void SyncrhonizeDevices(BaseDeviceSource source)
        {
            try
            {
                await TaskExtensions.WithBusyIndicator(Controls.App.SyncDeviceObjects(source));
                RefreshAfterSynchronizeDevices();
                IsFileDirty = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>Writes the tile and details page of every device type into the project's pages; a page missing from the page list is added to it.</summary>
        public void AutoGeneratePages()
        {
            foreach (var template in Controls.App.AutoGenerateTemplates())
            {
                WriteXmlFile(new XmlSerializer(template.Value.GetType()), GetPagePath(template.Key), template.Value);
                if (!Pages.OfType<PageReference>().Any(p => p.FileName == template.Key))
                    Pages.Add(new PageReference { FileName = template.Key });
            }
            RefreshNavigatePagesList();
            IsFileDirty = true;
        }

        /// <summary>A plugin written in the script editor.</summary>
        public void AddNewPlugin()
        {
            ImportPluginFromCode();
        }

        public void ImportPluginFromFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Plugins|*.plugin|All files|*.*" };
            if (dialog.ShowDialog(Application.Current.MainWindow) == true)
                ImportPlugin(File.ReadAllText(dialog.FileName));
        }

        public void ImportPluginFromCode()
        {
            var window = new global::App.Converters.ScriptEditorWindow { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
                ImportPlugin(window.Text);
        }

        /// <summary>The plugin source is made from the code (its settings edited, the code saved in the script folder) and added to the project.</summary>
        private async void ImportPlugin(string code)
        {
            try
            {
                var plugin = await Controls.App.CreatePlugin(code);
                if (plugin != null)
                {
                    AddDevices(new[] { plugin });
                    RefreshPluginsList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>Opens the plugin's code in the script editor; Save writes it back to the file.</summary>
        public void EditScript(global::App.Converters.FileLocation plugin)
        {
            var window = new global::App.Converters.ScriptEditorWindow { Owner = Application.Current.MainWindow, Text = File.ReadAllText(plugin.Path) };
            if (window.ShowDialog() == true)
                File.WriteAllText(plugin.Path, window.Text);
        }

        public void LoadDesignerForView(string path)
        {
            OpenNewRootPage(Path.GetFileName(path), false);
        }

        #endregion
    }
}
