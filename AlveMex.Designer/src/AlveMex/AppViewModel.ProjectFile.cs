/*
 * Manages the designer's open project. The project lives as working files under ProjectDirectory,
 * and SaveAs zips that directory into the project file. RefreshBasicProjectData binds the view
 * model's collections to the Current* data objects, reloads the derived lists and rewires change
 * handlers so NavigationItems stays current. Editing methods change those collections and set
 * IsFileDirty. SaveDesignData copies view-model state back into the data objects and serializes
 * them before SaveAs zips the directory. Close prompts on unsaved changes, deletes the working
 * directory and resets every bound property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using Xamarin.Essentials;
using App.Converters;

namespace AlveMex
{
    public partial class AppViewModel : DependencyObject
    {
        /// <summary>
        /// Depth-first search of the page tree that returns the list directly holding the folder,
        /// so callers get the folder's siblings. Each entry is compared with Equals, and
        /// sub-folders are searched recursively as they are met. It returns null when no level
        /// holds the folder.
        /// </summary>
        private IList<Data.PageReferenceBase> FindContainingList(Data.PageFolder folder, IList<Data.PageReferenceBase> pages)
        {
            foreach (Data.PageReferenceBase page in pages)
            {
                if (page.Equals(folder))
                {
                    return pages;
                }
                Data.PageFolder subFolder = page as Data.PageFolder;
                if (subFolder != null)
                {
                    IList<Data.PageReferenceBase> found = this.FindContainingList(folder, subFolder.Pages);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Checks a proposed name for any supported object against the names already in use for its
        /// kind, via the three-argument overload. It returns an action the caller runs afterwards
        /// to refresh references to the old name, or null when the kind needs none. Some branches
        /// also apply side effects right away.
        /// </summary>
        public Action ValidateName(object obj, string name)
        {
            Action refresh = null;
            Data.Device device;
            Data.PageFolder folder;
            if (obj is Data.BaseDeviceSource)
            {
                Data.BaseDeviceSource source = obj as Data.BaseDeviceSource;
                // Settings are copied while the source still has its old name, since that name is
                // the lookup key passed first.
                this.ValidateName(name, source.Name, DeviceSources.Select<Data.BaseDeviceSource, string>(item => item.Name));
                Controls.App.CopyDeviceSettingsForNameChange(((Data.BaseDeviceSource)obj).Name, name);
            }
            else if (obj is Data.BaseDeviceVariable)
            {
                Data.BaseDeviceVariable variable = obj as Data.BaseDeviceVariable;
                this.ValidateName(name, variable.Name, Variables);
                refresh = new Action(this.RefreshVariableReferences);
            }
            else if (obj is Data.Device)
            {
                device = obj as Data.Device;
                this.ValidateName(name, device.Name, DeviceNames);
                // Group entries refer to devices by name, so every group in every collection that
                // names the old device is pointed at the new name here, before the device itself
                // is renamed.
                foreach (Data.GroupCollection collection in Data.Groups.Current.Collections)
                {
                    foreach (Data.Group group in collection.Groups)
                    {
                        foreach (Data.GroupDevice groupDevice in group.Devices)
                        {
                            if (groupDevice.DeviceName == device.Name)
                            {
                                groupDevice.DeviceName = name;
                            }
                        }
                    }
                }
                refresh = new Action(this.RefreshDeviceReferences);
            }
            else if (obj is Data.PageFolder)
            {
                folder = obj as Data.PageFolder;
                // Folder names only have to be unique among folders in the same list, so only
                // PageFolder siblings are collected; pages in the same list are ignored.
                IEnumerable<string> siblingNames = this.FindContainingList(folder, Pages).OfType<Data.PageFolder>().Select<Data.PageFolder, string>(item => item.Name);
                this.ValidateName(name, folder.Name, siblingNames);
                refresh = new Action(this.RefreshPageReferences);
            }
            else if (obj is Data.GroupCollection)
            {
                Data.GroupCollection groupCollection = obj as Data.GroupCollection;
                this.ValidateName(name, groupCollection.Name, Groups.Select<Data.GroupCollection, string>(item => item.Name));
            }
            else if (obj is Data.Group)
            {
                Data.Group group = obj as Data.Group;
                this.ValidateName(name, group.Name, GetGroupNames());
            }
            else if (obj is Data.Scene)
            {
                Data.Scene scene = obj as Data.Scene;
                this.ValidateName(name, scene.Name, DeviceNames);
            }
            else if (obj is Data.Shortcut)
            {
                Data.Shortcut shortcut = obj as Data.Shortcut;
                this.ValidateName(name, shortcut.Name, Shortcuts.Select<Data.Shortcut, string>(item => item.Name));
            }
            else if (obj is Data.VoiceCommand)
            {
                Data.VoiceCommand voiceCommand = obj as Data.VoiceCommand;
                this.ValidateName(name, voiceCommand.Name, VoiceCommands.Commands.Select<Data.VoiceCommand, string>(item => item.Name));
            }
            else
            {
                // Objects of any other type are checked against an empty old name and no existing
                // names.
                this.ValidateName(name, string.Empty, new string[] { });
            }
            return refresh;
        }
        /// <summary>
        /// Rebuilds ImageNames from the files in a folder under ProjectDirectory named by a
        /// string-table entry. Two file names are special: one is loaded as the image license and
        /// sets HasImageLicense, and the other is deleted. Every other file is listed.
        /// </summary>
        public void RefreshImageList()
        {
            List<string> names = new List<string>();
            string imageFolder = Path.Combine(ProjectDirectory, StringTable.Get(1892158111));
            bool hasLicense = false;
            string fileName;
            // Directory.GetFiles throws when the folder is missing, which is why EnsureImageFolder
            // creates it before callers depend on the list.
            foreach (string file in Directory.GetFiles(imageFolder))
            {
                fileName = Path.GetFileName(file);
                if (fileName == StringTable.Get(1892155825))
                {
                    hasLicense = true;
                    this.LoadImageLicense(file);
                }
                else if (fileName == StringTable.Get(1892155782))
                {
                    File.Delete(file);
                }
                else
                {
                    names.Add(fileName);
                }
            }
            // HasImageLicense is only assigned when its value actually changes.
            if (HasImageLicense != hasLicense)
            {
                HasImageLicense = hasLicense;
            }
            // Names are sorted before they are added, so ImageNames is ordered by file name and
            // not by the order the file system returned them.
            names.Sort();
            // RootDirectory is a shared static and is set before any ImageItem is created, so each
            // new item resolves against the current project.
            ImageItem.RootDirectory = ProjectDirectory;
            ImageNames.Clear();
            foreach (string imageName in names)
            {
                ImageNames.Add(new ImageItem(imageName));
            }
        }
        /// <summary>
        /// Rebuilds Plugins from the files in a plugin folder under ProjectDirectory. The folder is
        /// created first if it is missing, so a project without one gets an empty list instead of
        /// an exception.
        /// </summary>
        public void RefreshPluginsList()
        {
            Plugins.Clear();
            string pluginFolder = Path.Combine(ProjectDirectory, StringTable.Get(1892155986));
            if (!Directory.Exists(pluginFolder))
            {
                Directory.CreateDirectory(pluginFolder);
            }
            // Files are ordered by full path. Since they all share one folder, this amounts to
            // ordering by file name.
            foreach (string file in Directory.GetFiles(pluginFolder).OrderBy(item => item))
            {
                global::App.Converters.FileLocation plugin = new global::App.Converters.FileLocation { FileName = Path.GetFileName(file) };
                plugin.SetDirectory(pluginFolder);
                Plugins.Add(plugin);
            }
        }
        public void RefreshControlsList()
        {
        }
        /// <summary>
        /// Both overloads build a page path from one string-table format, with ProjectDirectory as
        /// argument {0} and the page's file name as {1}.
        /// </summary>
        public string GetPagePath(Data.PageReference page)
        {
            return string.Format(StringTable.Get(1892156045), ProjectDirectory, page.FileName);
        }
        public string GetPagePath(string fileName)
        {
            return string.Format(StringTable.Get(1892156045), ProjectDirectory, fileName);
        }
        /// <summary>
        /// Sets the quick-publish state from the project's publish location. FTP, WPD and
        /// WindowsApp locations enable it and show a target description. Any other location
        /// disables it and shows a fixed message.
        /// </summary>
        public void UpdateQuickPublishStatus()
        {
            switch (Project.PublishSettings.Location)
            {
            case Data.PublishLocation.Ftp: 
                QuickPublishEnable = true;
                QuickPublishDisplayString = Project.FtpUrl;
                return;
            case Data.PublishLocation.Wpd: 
                QuickPublishEnable = true;
                QuickPublishDisplayString = string.Format(StringTable.Get(1892155798), Project.PublishSettings.WpdDeviceName, Project.PublishSettings.WpdPath);
                return;
            case Data.PublishLocation.WindowsApp: 
                QuickPublishEnable = true;
                QuickPublishDisplayString = string.Format(StringTable.Get(1892157030), new object[] { });
                return;
            default: 
                QuickPublishEnable = false;
                QuickPublishDisplayString = StringTable.Get(1892157006);
                return;
            }
        }
        /// <summary>
        /// Picks random names under the system temp folder until one is found that no existing
        /// directory uses. Only directories are checked, and the path is returned without being
        /// created.
        /// </summary>
        private string GenerateUniqueTempPath()
        {
            string path;
            do
            {
                path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            }
            while (Directory.Exists(path));
            return path;
        }
        /// <summary>
        /// Closes the open project. It returns false, and leaves everything loaded, when the user
        /// cancels the unsaved-changes prompt or when the requested save fails. It returns true
        /// after the working directory is deleted and all bound state is reset. Extension data is
        /// reset and, by default, a garbage collection is forced even when no file was open.
        /// </summary>
        public bool Close(bool clearGC = true)
        {
            // The running app is stopped first, and whatever Stop returns is discarded, so it is
            // not waited for.
            _ = Controls.App.Stop();
            if (IsFileOpen)
            {
                if (IsFileDirty)
                {
                    switch (System.Windows.MessageBox.Show(string.Format(StringTable.Get(1892157009), ProjectName), StringTable.Get(1892158217), System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Exclamation))
                    {
                    // No discards the unsaved edits: the code goes straight on to delete the
                    // working files.
                    case System.Windows.MessageBoxResult.No: 
                        break;
                    case System.Windows.MessageBoxResult.Yes: 
                        if (!Save())
                        {
                            return false;
                        }
                        break;
                    case System.Windows.MessageBoxResult.Cancel: 
                        return false;
                    }
                }
                // The designer is unloaded before the directory is deleted, so it no longer holds
                // the page that is being removed.
                XamlDesignService.Unload();
                if (ProjectDirectory != null)
                {
                    try
                    {
                        // ProjectDirectory holds only the working copy that SaveAs zips, so
                        // deleting it recursively does not touch the saved project file. Failures
                        // are ignored, so a locked file does not stop the close.
                        Directory.Delete(ProjectDirectory, true);
                    }
                    catch (Exception)
                    {
                    }
                }
                IsLoaded = false;
                currentPageName = null;
                RootPageName = null;
                AppAccentColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString(StringTable.Get(1892158179));
                ApplicationTitle = StringTable.Get(1892158461);
                BackstageTabIndex = 2;
                DesignProfile = null;
                SimulatorProfile = null;
                DesignMode = false;
                IsXamlDesignEnabled = false;
                DesignTitle = null;
                VoiceCommands = null;
                ProjectSize = null;
                ProjectCreatedDate = null;
                ProjectModifiedDate = null;
                FullProjectName = null;
                HasImageLicense = false;
                IsDarkBackground = true;
                IsFileOpen = false;
                IsLandscape = false;
                OrientationLock = false;
                IsLegacy = false;
                BottomTabsVisible = false;
                TopTabsVisible = false;
                TopTabs = null;
                BottomTabs = null;
                Scenes = null;
                Shortcuts = null;
                Groups = null;
                Brushes = null;
                DeviceSources = null;
                ProjectDirectory = null;
                ProjectName = null;
                QuickPublishDisplayString = null;
                QuickPublishEnable = false;
                ResetSelectedObject();
                SelectedTopTab = null;
                SelectedBottomTab = null;
                IPCameras.Clear();
                // Name lists get empty arrays instead of null, which keeps them enumerable for
                // anything still bound to them after close.
                NavigatePages = new string[0];
                MediaServers = new string[0];
                MediaRenderers.Clear();
                DeviceNames = new string[0];
                DeviceGroupNames = new string[0];
                Variables = new string[0];
                Pages = null;
                RootTabbedPage = null;
                ImageNames.Clear();
                Plugins.Clear();
                Views.Clear();
                IsFileOpen = false;
            }
            AlveMex.App.DesignerExtensions.ResetData();
            if (clearGC)
            {
                this.CollectGarbage();
            }
            return true;
        }
        private void CollectGarbage()
        {
            try
            {
                GC.Collect();
            }
            catch
            {
            }
        }
        public void SelectPage(Data.Tab pageGroup, Data.Tab page)
        {
            SetSelectedObject(page);
            SelectedTopTab = page;
            SelectedBottomTab = pageGroup;
            this.TempMethod();
        }
        /// <summary>
        /// Forces the designer to rebuild its tabs. BottomTabs is set to null and then back to the
        /// same collection, so the second assignment is a real change instead of a same-value set.
        /// The selected tabs are captured first and reapplied, because clearing the collection can
        /// clear them. The current page is then reopened.
        /// </summary>
        public void ReloadDesigner()
        {
            Data.Tab selectedBottomTab = SelectedBottomTab;
            object selectedTopTab = SelectedTopTab;
            ObservableCollection<Data.Tab> bottomTabs = BottomTabs;
            BottomTabs = null;
            BottomTabs = bottomTabs;
            SelectedBottomTab = selectedBottomTab;
            SelectedTopTab = selectedTopTab;
            if (currentPageName != null)
            {
                OpenContentPage(currentPageName);
            }
        }
        public void TempMethod()
        {
        }
        /// <summary>
        /// Clears tab and designer selection, then writes the current page from the designer and
        /// unloads it. Saving must come before Unload, because SavePage reads the content that the
        /// designer still holds.
        /// </summary>
        public void UnloadAndSaveDesigner()
        {
            SelectedBottomTab = null;
            SelectedTopTab = null;
            XamlDesignService.ClearSelection();
            if (currentPageName != null)
            {
                SavePage(currentPageName);
                XamlDesignService.Unload();
                currentPageName = null;
            }
        }
        /// <summary>
        /// Fills the project info fields from the saved file. The size is in kilobytes, found as
        /// Length / 1024: a 5120-byte file gives 5, formatted with string-table patterns. The dates
        /// use the current UI culture.
        /// </summary>
        private void ApplyFileInfo(string path)
        {
            FileInfo info = new FileInfo(path);
            ProjectSize = string.Format(StringTable.Get(1892156943), (info.Length / (double)1024).ToString(StringTable.Get(1892156955)));
            ProjectCreatedDate = info.CreationTime.ToString(StringTable.Get(1892156946), CultureInfo.CurrentUICulture);
            ProjectModifiedDate = info.LastWriteTime.ToString(StringTable.Get(1892156946), CultureInfo.CurrentUICulture);
            FullProjectName = path;
        }
        /// <summary>
        /// Reloads only the device-derived lists: cameras, media servers, media renderers and
        /// variables.
        /// </summary>
        public void RefreshAfterSynchronizeDevices()
        {
            this.LoadIPCameraList();
            this.LoadMediaServerList();
            this.LoadMediaRendererList();
            this.RefreshVariableList();
        }
        private void ClearDesignerState()
        {
            Controls.App.LoadDeviceServiceSources();
        }
        /// <summary>
        /// Re-binds the view model to freshly loaded project data. Handlers are first detached from
        /// the previous StartPage, its MenuItems and Groups, so the old objects no longer trigger
        /// navigation updates. The collections are then taken from the Current* objects and the
        /// derived lists are rebuilt. After that the start page is read from its page file, the
        /// handlers are attached to the new objects, and the first navigation item is selected.
        /// </summary>
        public void RefreshBasicProjectData()
        {
            if (StartPage != null)
            {
                StartPage.PropertyChanged -= new PropertyChangedEventHandler(this.OnStartPagePropertyChanged);
                if (StartPage.MenuItems != null)
                {
                    StartPage.MenuItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnMenuItemsCollectionChanged);
                }
            }
            if (Groups != null)
            {
                Groups.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnGroupsCollectionChanged);
            }
            DeviceSources = Devices.Sources;
            Pages = CurrentPages.References;
            Brushes = CurrentResources.Resources;
            Groups = CurrentGroups.Collections;
            Scenes = CurrentScenes.Items;
            Shortcuts = CurrentShortcuts.Items;
            VoiceCommands = CurrentVoiceCommands;
            this.LoadIPCameraList();
            this.LoadMediaServerList();
            this.LoadMediaRendererList();
            this.RefreshVariableList();
            this.RefreshImageList();
            this.RefreshPluginsList();
            this.RefreshControlsList();
            // The top-tab selection is cleared before the new start page is read, so no selection
            // from the previous data survives.
            SelectedTopTab = null;
            this.ClearDesignerState();
            StartPage = null;
            try
            {
                // The start page is parsed from a page file named by a string-table entry. A read
                // or parse failure is shown to the user and leaves StartPage null, which is
                // handled just below.
                StartPage = AlveMex.App.DesignerExtensions.GetPageDataFromXaml(File.ReadAllText(this.GetPagePath(StringTable.Get(1892158287)))) as Data.NavigationPage;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, StringTable.Get(1892158397), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            if (StartPage == null)
            {
                // The fallback page gets an empty MenuItems collection, because the subscription
                // and UpdateNavigationItemsList below both use MenuItems directly.
                StartPage = new Data.NavigationPage();
                StartPage.MenuItems = new ObservableCollection<Data.NavigationItem>();
            }
            IsSettingsVisible = StartPage.IsSettingsVisible == Data.BooleanEnum.True;
            this.RefreshNavigatePagesList();
            Groups.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnGroupsCollectionChanged);
            StartPage.MenuItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnMenuItemsCollectionChanged);
            StartPage.PropertyChanged += new PropertyChangedEventHandler(this.OnStartPagePropertyChanged);
            this.UpdateNavigationItemsList();
            // With at least one item, the first is selected and the navigation pane is closed.
            // With none, the bottom tab selection is cleared.
            if (NavigationItems.Count > 0)
            {
                SelectedNavigationItem = NavigationItems[0];
                this.CloseNavigationPane();
            }
            else
            {
                SelectedBottomTab = null;
            }
        }
        /// <summary>
        /// Reacts to two start-page properties named by string-table entries. One rebuilds
        /// NavigationItems and the other updates IsSettingsVisible. Other property changes are
        /// ignored.
        /// </summary>
        private void OnStartPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringTable.Get(1892157162))
            {
                this.UpdateNavigationItemsList();
                return;
            }
            if (e.PropertyName == StringTable.Get(1892157463))
            {
                IsSettingsVisible = StartPage.IsSettingsVisible == Data.BooleanEnum.True;
            }
        }
        private void OnGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateNavigationItemsList();
        }
        private void OnMenuItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateNavigationItemsList();
        }
        /// <summary>A navigation item's page was changed in the property grid: the items are listed again.</summary>
        public void CheckIfNavigationItemPageChanged()
        {
            UpdateNavigationItemsList();
        }

        /// <summary>
        /// Builds NavigationItems as a fresh array snapshot. When the start page shows groups, the
        /// group collections come first and then the menu items: 2 collections and 3 menu items
        /// give 5 entries, the collections at indexes 0 and 1. Otherwise only the menu items are
        /// listed. A null StartPage counts as groups hidden.
        /// </summary>
        public void UpdateNavigationItemsList()
        {
            Data.NavigationPage startPage = StartPage;
            bool showGroups;
            if (startPage == null)
            {
                showGroups = false;
            }
            else
            {
                showGroups = startPage.IsGroupsVisible == Data.BooleanEnum.True;
            }
            if (showGroups)
            {
                NavigationItems = Groups.Cast<object>().Concat<object>(StartPage.MenuItems).ToArray<object>();
                return;
            }
            NavigationItems = StartPage.MenuItems.Cast<object>().ToArray<object>();
        }
        /// <summary>
        /// Each Add method changes the live collection that SaveDesignData later copies into the
        /// data objects, and sets IsFileDirty so Close will prompt.
        /// </summary>
        public void AddScene(Data.Scene scene)
        {
            Scenes.Add(scene);
            this.RefreshVariableList();
            IsFileDirty = true;
        }
        public void AddShortcut(Data.Shortcut shortcut)
        {
            Shortcuts.Add(shortcut);
            IsFileDirty = true;
        }
        public void AddVoiceCommand(Data.VoiceCommand voiceCommand)
        {
            VoiceCommands.Commands.Add(voiceCommand);
            IsFileDirty = true;
        }
        /// <summary>
        /// Adds the source through the designer extensions instead of DeviceSources directly. It
        /// then shows and selects the source and refreshes variables, so the new source's variables
        /// can be referenced.
        /// </summary>
        public void PasteDeviceSource(Data.BaseDeviceSource deviceSource)
        {
            AlveMex.App.DesignerExtensions.AddNewDevice(deviceSource);
            this.ShowDeviceSource(deviceSource);
            this.RefreshVariableList();
            SetSelectedObject(deviceSource);
            IsFileDirty = true;
        }
        /// <summary>
        /// Adds sources that are not already present, each renamed by CreateSourceName to a free
        /// name. The sequence must not be empty, because First throws on an empty sequence. The
        /// first source is shown and selected even when it was already present and so was skipped.
        /// </summary>
        public void AddDevices(IEnumerable<Data.BaseDeviceSource> deviceSources)
        {
            Data.BaseDeviceSource firstSource = deviceSources.First<Data.BaseDeviceSource>();
            foreach (Data.BaseDeviceSource source in deviceSources)
            {
                if (!DeviceSources.Contains(source))
                {
                    source.Name = this.CreateSourceName(source.Name);
                    DeviceSources.Add(source);
                }
            }
            this.ShowDeviceSource(firstSource);
            this.RefreshVariableList();
            SetSelectedObject(firstSource);
            IsFileDirty = true;
        }
        /// <summary>
        /// Tries the requested name, then appends 1, 2, and so on until ValidateDeviceSourceName
        /// accepts it. Example: if "Hub" and "Hub1" are refused, the result is "Hub2". The counter
        /// has no upper bound.
        /// </summary>
        public string CreateSourceName(string requestedName)
        {
            string candidate = requestedName;
            int counter = 0;
            while (!ValidateDeviceSourceName(null, candidate, false, true))
            {
                counter++;
                candidate = requestedName + counter.ToString();
            }
            return candidate;
        }
        /// <summary>
        /// Adds the variable only when its exact runtime type equals the type the source expects,
        /// so a subclass of that type is refused. Otherwise an exception with a string-table
        /// message is thrown and nothing is changed.
        /// </summary>
        public void AddVariable(Data.BaseDeviceSource variableSource, Data.BaseDeviceVariable variable)
        {
            Type variableType = Controls.App.GetVariableType(variableSource);
            if (variable.GetType() == variableType)
            {
                variableSource.Variables.Add(variable);
                this.RefreshVariableList();
                SetSelectedObject(variable);
                IsFileDirty = true;
                return;
            }
            throw new Exception(StringTable.Get(1892157180));
        }
        /// <summary>
        /// Adds the device to the source, then refreshes variables and selects the new device.
        /// </summary>
        public void AddDevObject(Data.BaseDeviceSource variableSource, Data.Device devObject)
        {
            variableSource.Devices.Add(devObject);
            this.RefreshVariableList();
            SetSelectedObject(devObject);
            IsFileDirty = true;
        }
        /// <summary>
        /// Shows the new-project dialog and, on OK, creates a project with a design surface sized
        /// for the chosen platform. The background is dark when the second combo box shows a
        /// particular string-table entry.
        /// </summary>
        public void NewProject()
        {
            NewProjectDialog dialog = new NewProjectDialog();
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.DataContext = this;
            // The platform list is the project model's platforms; the first is chosen until the user picks another.
            dialog.FirstComboBox.ItemsSource = Enum.GetValues(typeof(Data.MobileOS));
            dialog.FirstComboBox.SelectedIndex = 0;
            Data.MobileOS platform;
            double width;
            double height;
            bool isDarkBackground;
            if (dialog.ShowDialog() == true)
            {
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, StringTable.Get(1892157069), StringTable.Get(1892158217), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                platform = (Data.MobileOS)dialog.FirstComboBox.SelectedItem;
                // Surface sizes: Android 360 x 740, iOS 414 x 896, any other platform 1080 x 1920.
                if (platform == Data.MobileOS.Android)
                {
                    width = 360.0;
                    height = 740.0;
                }
                else
                {
                    if (platform == Data.MobileOS.iOS)
                    {
                        width = 414.0;
                        height = 896.0;
                    }
                    else
                    {
                        width = 1080.0;
                        height = 1920.0;
                    }
                }
                isDarkBackground = (string)dialog.SecondComboBox.SelectedItem == StringTable.Get(1892158322);
                this.CreateNewProject(platform, width, height, isDarkBackground);
            }
        }
        /// <summary>
        /// On OK the chosen file is handed to LoadFile. Cancel does nothing, since Value is false
        /// and not null for a closed dialog.
        /// </summary>
        public void OpenProject()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = StringTable.Get(1892157326);
            if (dialog.ShowDialog().Value)
            {
                this.LoadFile(dialog.FileName);
            }
        }
        /// <summary>
        /// Saves to the current path. When FullProjectName is null, SaveAs asks the user for a
        /// path.
        /// </summary>
        public bool Save()
        {
            return this.SaveAs(FullProjectName);
        }
        /// <summary>
        /// Makes sure the image folder exists and is not empty. An empty folder gets one default
        /// image copied from the application resources, and the image list is rebuilt so it shows
        /// that image.
        /// </summary>
        private void EnsureImageFolder()
        {
            string imageFolder = Path.Combine(ProjectDirectory, StringTable.Get(1892158111));
            if (!Directory.Exists(imageFolder))
            {
                Directory.CreateDirectory(imageFolder);
            }
            if (Directory.GetFiles(imageFolder).Length == 0)
            {
                this.AddProjectImage(StringTable.Get(1892156527));
                this.RefreshImageList();
            }
        }
        /// <summary>
        /// Returns true when a specific image name, taken from the string table, is used as the
        /// default background or as the background of any group collection or of any group in it.
        /// It reads Data.Groups.Current and not this instance.
        /// </summary>
        public static bool UsingArchBackgroundImage(string defaultBackgroundImage)
        {
            if (defaultBackgroundImage == StringTable.Get(1892158115))
            {
                return true;
            }
            foreach (Data.GroupCollection collection in Data.Groups.Current.Collections)
            {
                if (collection.BackgroundImage == StringTable.Get(1892158115))
                {
                    return true;
                }
                if (collection.Groups != null)
                {
                    foreach (Data.Group group in collection.Groups)
                    {
                        if (group.BackgroundImage == StringTable.Get(1892158115))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public void AddDefaultImages(string projectDirectory, bool isAutoGenBackup, string backgroundImage)
        {
            bool includeBackground = isAutoGenBackup && (string.IsNullOrEmpty(backgroundImage) || backgroundImage.Contains(StringTable.Get(1892156535)) || UsingArchBackgroundImage(backgroundImage));
            string imageFolder = string.Format(StringTable.Get(1892156482), projectDirectory);
            Assembly assembly = typeof(AppViewModel).Assembly;
            ResourceManager resources = new ResourceManager(assembly.GetName().Name + StringTable.Get(1892156497), assembly);
            foreach (DictionaryEntry entry in resources.GetResourceSet(CultureInfo.CurrentUICulture, true, true).OfType<DictionaryEntry>())
            {
                string key = entry.Key as string;
                if (!key.ToLower().StartsWith(StringTable.Get(1892156456)))
                {
                    continue;
                }
                using (Stream resource = entry.Value as Stream)
                {
                    string fileName = key.Split(new char[] { '/' }).Last<string>();
                    bool copy = true;
                    if (fileName == StringTable.Get(1892156427))
                    {
                        copy = includeBackground;
                        fileName = StringTable.Get(1892158115);
                    }
                    else if (fileName == StringTable.Get(1892156445))
                    {
                        fileName = StringTable.Get(1892158168);
                    }
                    if (copy)
                    {
                        using (FileStream output = new FileStream(Path.Combine(imageFolder, fileName), FileMode.Create))
                        {
                            resource.CopyTo(output);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies a WPF application resource, found through a relative URI built from the image
        /// name, into the project folder of the shared Current instance. The stream is rewound
        /// first, so the copy starts at byte 0 even if the stream was read before.
        /// </summary>
        public void AddProjectImage(string image)
        {
            Stream source = Application.GetResourceStream(new Uri(string.Format(StringTable.Get(1892156640), image), UriKind.Relative)).Stream;
            using (FileStream target = File.Create(string.Format(StringTable.Get(1892156663), Current.ProjectDirectory, image)))
            {
                source.Seek(0L, SeekOrigin.Begin);
                source.CopyTo(target);
            }
        }
        /// <summary>
        /// Writes the project file. Current design data is flushed into the working directory
        /// first, because the zip is taken straight from that directory. A dialog is shown whenever
        /// either the argument or FullProjectName is null, so a first save always asks for a path.
        /// Cancelling returns false. Any exception is shown and returns false, and IsFileDirty then
        /// keeps its earlier value.
        /// </summary>
        public bool SaveAs(string projectPath = null)
        {
            try
            {
                this.SaveDesignData(true);
                this.EnsureImageFolder();
                if (projectPath == null || FullProjectName == null)
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = StringTable.Get(1892156634);
                    if (dialog.ShowDialog() != true)
                    {
                        return false;
                    }
                    projectPath = dialog.FileName;
                }
                FullProjectName = projectPath;
                ProjectName = Path.GetFileName(projectPath);
                ApplicationTitle = string.Format(StringTable.Get(1892158445), ProjectName, StringTable.Get(1892158461));
                // ZipFile.CreateFromDirectory fails when the target file already exists, so an
                // older file at that path is deleted first.
                if (File.Exists(FullProjectName))
                {
                    File.Delete(FullProjectName);
                }
                ZipFile.CreateFromDirectory(ProjectDirectory, FullProjectName);
                RecentFileList.AddEntry(FullProjectName);
                this.ApplyFileInfo(FullProjectName);
                IsFileDirty = false;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, StringTable.Get(1892158397), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
        /// <summary>
        /// Syncs the view-model state back into the project's data objects. The start page, the
        /// root tabbed page and the open page are written to disk whatever saveFiles is. Device
        /// sources are sorted by name in place. With saveFiles true, the version is stamped and the
        /// resources, settings, devices, groups, page references, voice commands, scenes and
        /// shortcuts are each serialized into ProjectDirectory.
        /// </summary>
        public void SaveDesignData(bool saveFiles = true)
        {
            this.WriteXmlFile(new XmlSerializer(typeof(Data.NavigationPage)), this.GetPagePath(StringTable.Get(1892158287)), StartPage);
            if (RootTabbedPage != null)
            {
                this.SaveRootTabbedPage();
            }
            if (currentPageName != null)
            {
                this.SavePage(currentPageName);
            }
            CollectionHelpers.Sort<Data.BaseDeviceSource>(this.DeviceSources, (first, second) => string.Compare(first.Name, second.Name));
            this.Project.ZoomLevel = this.ZoomLevel;
            this.Project.IsLandscape = this.IsLandscape;
            this.Project.OrientationLock = this.OrientationLock;
            this.Project.IsLegacy = this.IsLegacy;
            this.Project.IsDarkBackground = this.IsDarkBackground;
            this.Project.AccentColor = this.AppAccentColor.ToString();
            this.Project.DesignProfile = this.DesignProfile;
            this.Project.SimulatorProfile = this.SimulatorProfile;
            this.CurrentScenes.Items = this.Scenes;
            this.CurrentShortcuts.Items = this.Shortcuts;
            this.CurrentPages.References = this.Pages;
            this.CurrentGroups.Collections = this.Groups;
            this.CurrentResources.Resources = this.Brushes;
            this.Project.Version = AppInfo.VersionString;
            this.Devices.Sources = this.DeviceSources;
            // Scene action conditions are reset after the scene list has been copied into
            // CurrentScenes, and before the scenes are serialized.
            CurrentScenes?.ResetActionConditions();
            if (saveFiles)
            {
                this.Devices.Version = AppInfo.VersionString;
                this.WriteXmlFile(new XmlSerializer(typeof(Data.ResourceDictionary)), Path.Combine(this.ProjectDirectory, StringTable.Get(1892156594)), this.CurrentResources);
                Designer.SerializationHelper.Serialize<Data.DesignerSettings>(this.Project, ProjectDirectory, StringTable.Get(1892156549));
                Designer.SerializationHelper.Serialize<Data.Devices>(this.Devices, ProjectDirectory, StringTable.Get(1892156770));
                Designer.SerializationHelper.Serialize<Data.Groups>(this.CurrentGroups, ProjectDirectory, StringTable.Get(1892156784));
                Designer.SerializationHelper.Serialize<Data.PageReferences>(this.CurrentPages, ProjectDirectory, StringTable.Get(1892156743));
                Designer.SerializationHelper.Serialize<Data.VoiceCommands>(this.VoiceCommands, ProjectDirectory, StringTable.Get(1892156759));
                Designer.SerializationHelper.Serialize<Data.Scenes>(this.CurrentScenes, ProjectDirectory, StringTable.Get(1892156735));
                Designer.SerializationHelper.Serialize<Data.Shortcuts>(this.CurrentShortcuts, ProjectDirectory, StringTable.Get(1892156686));
            }
        }
        /// <summary>
        /// A page is written only when its file already exists, so this never creates new page
        /// files; the designer output is written to a temporary file and then replaces the
        /// existing file, so a failed write leaves the old page intact.
        /// </summary>
        public void SavePage(string pageName)
        {
            string pagePath = this.GetPagePath(pageName);
            if (File.Exists(pagePath))
            {
                // The temporary file sits next to the page, so File.Replace works within one
                // folder. With a null backup path, no copy of the old page is kept.
                string tempPath = pagePath + ".tmp";
                using (Stream stream = new FileStream(tempPath, FileMode.Create))
                using (XmlWriter writer = XmlWriter.Create(stream, Designer.SerializationHelper.CreateXmlWriterSettings()))
                {
                    // The using blocks end before the replace, so the writer is flushed and the
                    // temporary file is closed when File.Replace moves it.
                    XamlDesignService.Save(writer);
                }
                File.Replace(tempPath, pagePath, null);
            }
        }
        /// <summary>
        /// Stops the running app without waiting, as Close does. Whatever Stop returns is
        /// discarded.
        /// </summary>
        private void ShutdownServices()
        {
            _ = Controls.App.Stop();
        }
    }
}
