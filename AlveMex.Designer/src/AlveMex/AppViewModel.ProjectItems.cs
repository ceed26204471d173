/*
 * Adds, edits, pastes and renames the designer's project items (group collections, groups, pages,
 * page folders, voice commands, menu items, tabs, scenes, shortcuts, variables and devices), and
 * rebuilds the sorted name lists that editors offer. Most add and edit commands build an item,
 * hand it with an editor to ShowEditorDialog, and attach it to its parent collection only when the
 * dialog returns true; that dialog also selects the object and sets IsFileDirty. Unique names come
 * from CreateName, which appends a counter, and page file names from CreateUniqueFileName, which
 * checks the Pages folder on disk. Page files are written or copied under ProjectDirectory\Pages,
 * after which RefreshNavigatePagesList re-sorts the page tree and rebuilds NavigatePages.
 */
using App.Converters;
using AlveMex.App;
using AlveMex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Application = System.Windows.Application;

namespace AlveMex
{
    public partial class AppViewModel : DependencyObject
    {
        #region Commands

        /// <summary>
        /// The Groups list is created before the dialog so the editor works on a usable item; the
        /// collection joins Groups only when the dialog is confirmed.
        /// </summary>
        public void AddNewGroupCollection()
        {
            var item = new GroupCollection()
            {
                Groups = new ExtendedObservableCollection<Group>()
            };
            // Existing collection names go to the editor, while the dialog itself gets an empty
            // name list.
            if (ShowEditorDialog(item, new Data.GroupCollectionEditor(item, Groups.Select(p => p.Name)), new string[0], true))
                Groups.Add(item);
        }

        public void AddNewGroup(GroupCollection roomGroup)
        {
            var item = new Group()
            {
                Devices = new ExtendedObservableCollection<GroupDevice>()
            };
            // Every group name across all collections is passed, so a new group's name is checked
            // project-wide, not only within roomGroup.
            if (ShowEditorDialog(item, new Data.GroupEditor(item, Groups.SelectMany(p => p.Groups).Select(p => p.Name)), new string[0], true))
            {
                // A collection loaded without a Groups list gets one here before the first add.
                if (roomGroup.Groups == null)
                    roomGroup.Groups = new ExtendedObservableCollection<Group>();
                roomGroup.Groups.Add(item);
            }
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, and the devices appear
        /// in room only after CreateGroupResource completes.
        /// </summary>
        public async void AddNewGroupDevice(Group room)
        {
            var item = new GroupDevice();
            var editor = new GroupDeviceEditor(item, Groups);
            if (ShowEditorDialog(item, editor, new string[0], true))
            {
                // Only the names returned by the editor become new GroupDevice entries; the item
                // given to the dialog is never added to room.Devices itself.
                string[] devicesToAdd = await editor.CreateGroupResource();
                foreach (var name in devicesToAdd)
                    room.Devices.Add(new GroupDevice { DeviceName = name });
            }
        }

        /// <summary>
        /// Returns the stored page file name including ".xml", or null when the dialog is
        /// cancelled; open decides whether the new page is shown at once, and includeTile is passed
        /// on to the page editor.
        /// </summary>
        public string AddNewPage(IList parent, bool open = true, bool includeTile = true)
        {
            var page = new NewPage();
            page.Type = NewPageType.ContentPage;
            page.FileName = "NewFile.xml";
            if (ShowEditorDialog(page, new PageEditor(page, NavigatePages, includeTile), new string[0], true))
            {
                string fileName = page.FileName;
                var link = new PageReference();
                string newFilePath = null;
                // A trailing ".xml" is removed in any letter case so CreateUniqueFileName can
                // append its own; for example "Home.XML" becomes "Home", then "Home.xml", or
                // "Home1.xml" when Home.xml already exists.
                string fullFileName = fileName.ToUpper().EndsWith(".XML") ? fileName.Substring(0, fileName.Length - 4) : fileName;

                link.FileName = CreateUniqueFileName(fullFileName);
                // The reference joins the page tree before the file is written.
                parent.Add(link);
                newFilePath = string.Format(@"{0}\Pages\{1}", ProjectDirectory, link.FileName);

                // Each handled page type writes a starter document with XmlSerializer; a type
                // without a case here gets a reference but no file.
                switch (page.Type)
                {
                    case NewPageType.Tile:
                        var s = new XmlSerializer(typeof(AlveMexTilePage));
                        WriteXmlFile(s, newFilePath, new AlveMexTilePage()
                        {
                            DesignWidth = "800",
                            DesignHeight = "600",
                            ColumnSpan = 1,
                            Content = new Grid()
                        });
                        break;
                    case NewPageType.ContentPage:
                        var s2 = new XmlSerializer(typeof(AlveMexContentPage));
                        WriteXmlFile(s2, newFilePath, new AlveMexContentPage()
                        {
                            Title = "New Content Page",
                            Content = new Grid()
                        });
                        break;
                    case NewPageType.TabbedPage:
                        var s3 = new XmlSerializer(typeof(TabbedPage));
                        WriteXmlFile(s3, newFilePath, new TabbedPage()
                        {
                            Title = "New Tabbed Page",
                            Tabs = new System.Collections.ObjectModel.ObservableCollection<Tab>()
                            {
                                new Tab() { Title = "Tab #1"},
                                new Tab() { Title = "Tab #2"}
                            }
                        });
                        break;
                }
                // The tree is re-sorted and NavigatePages rebuilt so the new file name appears in
                // page pickers.
                RefreshNavigatePagesList();
                IsFileDirty = true;
                if (open)
                    OpenNewRootPage(link.FileName, false);
                return link.FileName;
            }
            return null;
        }

        public void AddNewPageFolder(IList parent)
        {
            // Only folder names at this level are collected, so the same folder name may still
            // exist inside other folders.
            string[] names = parent.OfType<PageFolder>().Select(p => p.Name).ToArray();
            var item = new PageFolder() { Pages = new System.Collections.ObjectModel.ObservableCollection<PageReferenceBase>() };
            if (ShowEditorDialog(item, new PageFolderEditor(item, names), new string[0], true))
            {
                parent.Add(item);
                RefreshNavigatePagesList();
            }
        }

        public void AddNewVoiceCommand()
        {
            var item = new VoiceCommand();
            // Here the existing command names go to the dialog rather than to the editor.
            if (ShowEditorDialog(item, new VoiceCommandEditor(item), VoiceCommands.Commands.Select(p => p.Name), true))
                AddVoiceCommand(item);
        }

        public void AddNewMenuItem()
        {
            // The navigation pane is opened first so the new menu item is visible once it is
            // added.
            IsNavigationPaneOpen = true;
            var item = new NavigationItem();
            item.Title = "New Menu Item";
            item.Icon = "Mic";
            // "[New Page]" acts as a marker: if the user leaves it, a page is created after the
            // dialog closes.
            item.Page = "[New Page]";
            if (ShowEditorDialog(item, new ItemsSourceEditor(item), new string[0], false))
            {
                // The page goes under the root Pages list without opening it and without the tile
                // option; if that page dialog is cancelled, AddNewPage returns null and the item
                // is still added with that value as its Page.
                if (item.Page == "[New Page]")
                {
                    string pageName = AddNewPage(this.Pages, false, false);
                    item.Page = pageName;
                }
                StartPage.MenuItems.Add(item);
            }
        }

        public void AddNewTab()
        {
            // Tabs can only be added while the open root page is a tabbed page.
            if (RootTabbedPage == null)
            {
                MessageBox.Show(Application.Current.MainWindow, "Only tabbed pages have tab properties", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var item = new Tab();
            item.Title = "New Menu Item";
            item.Icon = "Mic";
            item.Page = "[New Page]";
            if (ShowEditorDialog(item, new ItemsSourceEditor(item), new string[0], false))
            {
                // Unlike AddNewMenuItem, the tab is added before its new page is created.
                this.RootTabbedPage.Tabs.Add(item);
                if (item.Page == "[New Page]")
                {
                    string pageName = AddNewPage(this.Pages, false, false);
                    item.Page = pageName;
                }
            }
        }

        public void AddNewScene()
        {
            var scene = new Scene();
            // Scene names go to the editor; AddScene attaches the confirmed scene.
            if (ShowEditorDialog(scene, new SceneEditor(scene, Scenes.Select(p => p.Name)), new string[0], true))
            {
                AddScene(scene);
            }
        }

        public void AddNewShortcut()
        {
            var shortcut = new Shortcut();
            if (ShowEditorDialog(shortcut, new GenericObjectEditor(shortcut), Shortcuts.Select(p => p.Name), true))
                AddShortcut(shortcut);
        }

        public void EditGroupDevice(GroupDevice device)
        {
            // The edit methods return nothing; the editor writes into the given object, and
            // ShowEditorDialog sets IsFileDirty when the dialog is confirmed.
            ShowEditorDialog(device, new DeviceNamesEditor(device), new string[0], true);
        }

        public void EditScene(Scene scene)
        {
            ShowEditorDialog(scene, new GenericObjectEditor(scene), Scenes.Select(p => p.Name), true);
        }

        public void EditShortcut(Shortcut shortcut)
        {
            ShowEditorDialog(shortcut, new GenericObjectEditor(shortcut), Shortcuts.Select(p => p.Name), true);
        }

        #endregion Commands

        public void AddNewVariable(BaseDeviceSource source)
        {
            // A result equal to the base BaseDeviceVariable type means no concrete variable type
            // was chosen, and the else branch asks the user to select one.
            var type = Controls.App.GetVariableType(source);
            if (type != typeof(BaseDeviceVariable))
            {
                // The chosen type is created through its parameterless constructor.
                var variable = Activator.CreateInstance(type) as BaseDeviceVariable;
                // The full Variables array is passed as names the editor compares against.
                if (ShowEditorDialog(variable, Controls.App.CreateEditor(source, variable), Variables, true))
                {
                    AddVariable(source, variable);
                }
            }
            else
                MessageBox.Show(Application.Current.MainWindow, "Select a type of variable to create", "Select Type", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void EditExistingVariable(BaseDeviceVariable variable)
        {
            var source = GetSource(variable);
            if (ShowEditorDialog(variable, Controls.App.CreateEditor(source, variable), Variables, true))
            {
                // The lists are rebuilt so a renamed variable appears under its new name.
                RefreshVariableList();
            }
        }

        public void EditVoiceCommand(VoiceCommand voiceCommand)
        {
            ShowEditorDialog(voiceCommand, new VoiceCommandEditor(voiceCommand), VoiceCommands.Commands.Select(p => p.Name), true);
        }

        public void EditResources()
        {
            // The list editor works directly on Brushes with Brush as the only addable type; its
            // dialog result is ignored and IsFileDirty is not set here.
            var dlg = new ListEditorWindow();
            dlg.UseDropDownAddItemButton = true;
            dlg.AvailableActionTypes = new Dictionary<string, Type>();
            dlg.AvailableActionTypes.Add("Brush", typeof(SolidColorBrush));
            dlg.Actions = Brushes;
            dlg.ShowDialog();
        }

        public void EditExistingDevice(Device device)
        {
            var source = GetSource(device);
            // DeviceNames is passed as the names the editor compares against, and
            // RefreshVariableList rebuilds the attribute variables after a confirmed edit.
            if (ShowEditorDialog(device, Controls.App.CreateEditor(source, device), DeviceNames, true))
            {
                RefreshVariableList();
            }
        }

        #region Private Methods

        private bool ShowEditorDialog<T>(T vm, IEditor editor, IEnumerable<string> names, bool includeName)
        {
            // The ready editor is wrapped in a lambda so both overloads share one body; since the
            // caller has already built it, errors from its constructor are not caught by the other
            // overload.
            return ShowEditorDialog(vm, () => editor, names, includeName);
        }

        /// <summary>The editor is created inside the try, so an editor that can't be created shows its message.</summary>
        private bool ShowEditorDialog<T>(T vm, Func<IEditor> createEditor, IEnumerable<string> names, bool includeName)
        {
            bool? result;
            try
            {
                var editor = createEditor();
                var dlg = new EditorDialog(editor, new EditorOptions() { IsNameEntryVisible = includeName });
                dlg.Title = editor.Title;
                dlg.Owner = System.Windows.Application.Current.MainWindow;
                // The current selection is cleared before the dialog opens, and the edited object
                // is selected only on confirmation.
                ResetSelectedObject();
                result = dlg.ShowEditor(names);
                // A false or null dialog result both end in a return of false.
                if (result == true)
                {
                    SetSelectedObject(vm);
                    IsFileDirty = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box and reported as false, so callers handle a
                // failure the same way as a cancel.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return false;
        }

        #endregion Private Methods

        #region Copy/Paste

        /// <summary>
        /// The pasted collection and each of its groups get a counter suffix when their names clash
        /// with names already in the project, and each device is relinked by name before the
        /// collection is added.
        /// </summary>
        public void PasteGroupCollection(GroupCollection groupCollection)
        {
            groupCollection.Name = CreateName(groupCollection.Name, this.Groups.Select(p => p.Name));
            foreach (var group in groupCollection.Groups)
            {
                // GetGroupNames reads only groups already in Groups, since the pasted collection
                // is added after this loop.
                group.Name = CreateName(group.Name, GetGroupNames());
                ResolveGroupDevices(group);
            }
            Groups.Add(groupCollection);
            IsFileDirty = true;
        }

        private void ResolveGroupDevices(Group group)
        {
            foreach (var item in group.Devices)
            {
                // Each pasted device is relinked to the device with the same DeviceName through
                // Data.Devices.GetDevice.
                item.Device = Data.Devices.GetDevice(item.DeviceName);
            }
        }

        public void PasteGroup(GroupCollection parent, Group group)
        {
            // A parent loaded without a Groups list gets one before the pasted group is added.
            if (parent.Groups == null)
                parent.Groups = new ExtendedObservableCollection<Group>();
            group.Name = CreateName(group.Name, GetGroupNames());
            ResolveGroupDevices(group);
            parent.Groups.Add(group);
            IsFileDirty = true;
        }

        /// <summary>
        /// Copies a folder tree from another project: a renamed folder is added first, then nested
        /// folders are pasted into it recursively, and each page file is copied from
        /// directory\Pages under a unique name.
        /// </summary>
        public void PastePageFolder(IList parent, PageFolder pageGroup, string directory)
        {
            // Only sibling folder names at the target level are checked, so "Lights" pasted next
            // to an existing "Lights" becomes "Lights1".
            string nextPageName = CreateName(pageGroup.Name, parent.OfType<PageFolder>().Select(p => p.Name));
            var newPageFolder = new PageFolder() { Name = nextPageName, Pages = new System.Collections.ObjectModel.ObservableCollection<PageReferenceBase>() };
            parent.Add(newPageFolder);
            foreach (var page in pageGroup.Pages)
            {
                if (page is PageFolder)
                {
                    PastePageFolder(newPageFolder.Pages, page as PageFolder, directory);
                }
                else if (page is PageReference)
                {
                    PastePage(page as PageReference, newPageFolder.Pages, directory);
                }
            }
            IsFileDirty = true;
        }

        #endregion Copy/Paste

        #region Rename

        public void RenameImage(string oldFileName, string newFileName)
        {
            RenameFile(oldFileName, newFileName, GeneralResources.GeneralResources.ImageExtension, GeneralResources.GeneralResources.ImageFolder);
        }

        public void RenameScript(string oldFileName, string newFileName)
        {
            RenameFile(oldFileName, newFileName, GeneralResources.GeneralResources.ImageExtension, GeneralResources.GeneralResources.ScriptFolder);
        }

        public void RenamePageFileName(string oldFileName, string newFileName)
        {
            RenameFile(oldFileName, newFileName, GeneralResources.GeneralResources.PageExtension, GeneralResources.GeneralResources.PageFolder);
        }

        /// <summary>
        /// Does nothing when the name is unchanged; otherwise it checks the new name, moves the
        /// file within ProjectDirectory\folder, and updates any current-page, root-page and tab
        /// references that hold the old name.
        /// </summary>
        public void RenameFile(string oldFileName, string newFileName, string extension, string folder)
        {
            if (oldFileName != newFileName)
            {
                // Image names skip the extension and name check and are only tested for an
                // existing file; other names must end with the extension, and the part left after
                // removing every occurrence of it must pass NameProvider.IsValidName.
                if (extension == GeneralResources.GeneralResources.ImageExtension || (newFileName.EndsWith(extension) && NameProvider.IsValidName(newFileName.Replace(extension, string.Empty))))
                {
                    // Both failures throw a plain Exception with a user-facing message, so callers
                    // must catch it.
                    if (File.Exists(string.Format(@"{0}\{1}\{2}", ProjectDirectory, folder, newFileName)))
                        throw new Exception("A file with this name already exists in the project");
                }
                else
                    throw new Exception(string.Format("A file name ending with '{0}' must be entered for a new file name", extension));
                string oldResourceFile = string.Format(@"{0}\{1}\{2}", ProjectDirectory, folder, oldFileName);
                string newResourceFile = string.Format(@"{0}\{1}\{2}", ProjectDirectory, folder, newFileName);
                File.Move(oldResourceFile, newResourceFile);
                if (oldFileName == currentPageName)
                    currentPageName = newFileName;
                if (oldFileName == RootPageName)
                    RootPageName = newFileName;
                if (RootTabbedPage != null)
                    RenamePageInTabs(oldFileName, newFileName, RootTabbedPage.Tabs);
            }
        }

        /// <summary>
        /// Walks nested tabbed pages recursively so a renamed page is updated at every depth of
        /// tabs.
        /// </summary>
        private void RenamePageInTabs(string oldFileName, string newFileName, IEnumerable<Tab> tabs)
        {
            foreach (var tab in tabs)
            {
                if (tab.Page == oldFileName)
                    tab.Page = newFileName;
                if (tab.TabbedPageControl != null)
                    RenamePageInTabs(oldFileName, newFileName, tab.TabbedPageControl.Tabs);
            }
        }

        #endregion Rename

        /// <summary>
        /// Checks only files on disk, not unsaved references, and always returns a lowercase ".xml"
        /// name; with Home.xml and Home1.xml present, "Home" gives "Home2.xml".
        /// </summary>
        private string CreateUniqueFileName(string fileName)
        {
            string originalName = fileName;
            int i = 0;
            while (File.Exists(string.Format(@"{0}\Pages\{1}.xml", ProjectDirectory, fileName)))
            {
                i++;
                // The counter is appended to the original name each time, so names grow as Home1,
                // Home2, not Home12.
                fileName = originalName + i.ToString();
            }
            return fileName + ".xml";
        }

        public void PastePage(PageReference link, IList parent, string directory)
        {
            // directory is the source project's folder, so the file is read from that project's
            // Pages folder.
            string sourceFileName = string.Format(@"{0}\Pages\{1}", directory, link.FileName);
            PastePage(sourceFileName, parent);
        }

        public void PastePage(string sourceFileName, IList parent)
        {
            // A null parent ends the paste without any message.
            if (parent != null)
            {
                FileInfo fi = new FileInfo(sourceFileName);
                if (!File.Exists(sourceFileName))
                {
                    MessageBox.Show("Unable to create copy, " + fi.FullName + " doesn't exist", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The new name keeps the source's base name, with every occurrence of its
                // extension removed, and gets a counter when it clashes with a file already in
                // this project.
                var link = new PageReference() { FileName = CreateUniqueFileName(fi.Name.Replace(fi.Extension, string.Empty)) };
                parent.Add(link);
                File.Copy(sourceFileName, string.Format(@"{0}\Pages\{1}", ProjectDirectory, link.FileName));
                RefreshNavigatePagesList();
                IsFileDirty = true;
            }
        }

        public void LoadIPCameraList()
        {
            // IPCameras and MediaRenderers are cleared and refilled in DeviceSources order, so
            // entries for removed sources disappear.
            IPCameras.Clear();
            foreach (var source in DeviceSources.Where(p => p is IPCamera))
            {
                var controller = (IPCamera)source;
                IPCameras.Add(controller);
            }
        }

        public void LoadMediaRendererList()
        {
            MediaRenderers.Clear();
            foreach (var source in DeviceSources.Where(p => p is UpnpMediaRenderer1))
            {
                var renderer = (UpnpMediaRenderer1)source;
                MediaRenderers.Add(renderer);
            }
        }

        public void LoadMediaServerList()
        {
            List<string> items = new List<string>();
            foreach (var source in DeviceSources.Where(p => p is UpnpMediaServer1))
            {
                items.Add(source.Name);
            }
            items.Sort();
            // MediaServers is replaced by a new sorted array of source names rather than updated
            // in place.
            MediaServers = items.ToArray();
        }

        public void RefreshNavigatePagesList()
        {
            // Only page file names are collected; folder names never enter NavigatePages.
            List<string> navigatablePages = new List<string>();
            RefreshNavigatePagesList(Pages, navigatablePages);
            // Sorting happens in place at every level, so the tree the user sees is re-ordered as
            // a side effect of this refresh.
            Pages.Sort(SortPageRefsByName);
            navigatablePages.Sort();
            this.NavigatePages = navigatablePages.ToArray();
        }

        public void RefreshNavigatePagesList(IList source, List<string> target)
        {
            foreach (var page in source)
            {
                if (page is PageFolder)
                {
                    (page as PageFolder).Pages.Sort(SortPageRefsByName);
                    RefreshNavigatePagesList((page as PageFolder).Pages, target);
                }
                else if (page is PageReference)
                {
                    target.Add((page as PageReference).FileName);
                }
            }
        }

        public void RefreshVariableList()
        {
            // Builds three sorted arrays at once: device group names, all device and scene names,
            // and every bindable variable or member path.
            List<string> deviceGroups = new List<string>();
            List<string> deviceNames = new List<string>();

            var variables = new List<string>();
            // These fixed built-in entries are listed first and then sorted together with the
            // generated names.
            variables.Add("App.CurrentPage");
            variables.Add("ScreenReader.LastAction");
            variables.Add("ScreenReader.LastHint");
            variables.Add("ScreenReader.LastSpeech");
            variables.Add("Weather.Temperature");
            foreach (var source in DeviceSources)
            {
                // Each source's Variables and Devices lists are sorted in place here as a side
                // effect.
                source.Variables.Sort(SortVariablesByName);
                foreach (var variable in source.Variables)
                {
                    variables.Add(variable.Name);
                }
                source.Devices.Sort(SortDevicesByName);
                foreach (var device in source.Devices)
                {
                    // A DeviceGroup goes into both the group list and the device name list.
                    if (device is DeviceGroup)
                        deviceGroups.Add(device.Name);
                    deviceNames.Add(device.Name);
                    var deviceAttributes = device.GetAttributesArray();
                    foreach (var attribute in deviceAttributes)
                    {
                        // Attributes become "Device.Attribute" paths; for example a device "Lamp"
                        // with attribute "Level" adds "Lamp.Level".
                        variables.Add(device.Name + '.' + attribute);
                    }
                }
            }
            Scenes.Sort(SortScenesByName);
            foreach (var scene in this.Scenes)
            {
                deviceNames.Add(scene.Name);
                // Each scene adds six members; a scene "Evening" adds "Evening.IsActive",
                // "Evening.Activate()" and four more, and its name also joins DeviceNames.
                variables.Add(scene.Name + ".IsActive");
                variables.Add(scene.Name + ".Activate()");
                variables.Add(scene.Name + ".On()");
                variables.Add(scene.Name + ".Off()");
                variables.Add(scene.Name + ".Enable()");
                variables.Add(scene.Name + ".Disable()");
            }
            deviceGroups.Sort();
            deviceNames.Sort();
            variables.Sort();
            // The arrays are assigned only after all sorting, so bindings see complete lists.
            DeviceGroupNames = deviceGroups.ToArray();
            DeviceNames = deviceNames.ToArray();
            Variables = variables.ToArray();
        }

        public bool ValidateDeviceSourceName(BaseDeviceSource source, string name, bool isExistingDevice = true, bool suppressDuplicateMessage = false)
        {
            // An existing device keeping its own name is accepted before any other check.
            if (isExistingDevice && source.Name == name)
                return true; //Nothing has changed, that's ok

            // The duplicate check comes before the empty check, and suppressDuplicateMessage
            // silences only the duplicate message; an empty name always shows its message.
            if (this.DeviceSources.Where(p => p.Name == name).Count() > 0)
            {
                if (!suppressDuplicateMessage)
                    MessageBox.Show(string.Format("ERROR - Device {0} already exits", name), "Error", MessageBoxButton.OK);
                return false;
            }

            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show(string.Format("ERROR - {0} is not a valid name", name), "Error", MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        public IEnumerable<string> GetDeviceObjectNames()
        {
            // The result is lazy, so each enumeration reads the current DeviceSources.
            return this.DeviceSources.SelectMany(p => p.Devices).Select(p => p.Name);
        }

        /// <summary>
        /// Given a base name, returns a unique name. For example if 'Client' is passed in, might return 'Client1' etc.
        /// </summary>
        public string CreateName(string requestedName, IEnumerable<string> currentNames)
        {
            string name = requestedName;
            //Rename as necessary so that the name is unique
            int i = 0;
            // currentNames is enumerated on every pass; with "Client" and "Client1" taken, the
            // loop returns "Client2".
            while (currentNames.Contains(name))
            {
                i++;
                name = requestedName + i.ToString();
            }
            return name;
        }

        public void ValidateName(string newName, string currentName, IEnumerable<string> currentNames)
        {
            // An unchanged name is accepted without checks, and a null currentNames skips the
            // duplicate check but still runs ValidateName on the new name.
            if (currentName != newName)
            {
                if (currentNames != null && currentNames.Contains(newName))
                    throw new Exception(string.Format("ERROR - Device {0} already exits", newName));
                newName.ValidateName();
            }
        }

        public string[] GetGroupNames()
        {
            // Returns the names of groups from every collection, not the collection names, as a
            // snapshot array.
            return this.Groups.SelectMany(p => p.Groups).Select(p => p.Name).ToArray();
        }
    }
}
