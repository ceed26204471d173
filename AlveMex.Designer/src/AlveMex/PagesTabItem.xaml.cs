/*
 * Drives the designer's project explorer tree, where project items such as device sources,
 * devices, variables, pages, groups, scenes, scripts, images, shortcuts and voice commands can be
 * added, opened, renamed, copied, pasted and deleted. The constructor builds the add-device-source
 * submenu from a static list of source instances. It also ties the Copy, Paste and Delete
 * application commands on ViewTree to matching Can/Handle method pairs. Each action reads
 * ViewTree.Selection, chooses a branch from the selected tree item or the type of its DataContext,
 * and passes the work to the AppViewModel found in DataContext. The clipboard holds either a file
 * drop list (scripts, images, page files) or serialized ClipboardData text. CanPaste finds element
 * markers in that text by substring, and HandlePaste deserializes it.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AlveMex.Controls;
using AlveMex.Data;
using AlveMex.Designer;
using AlveMex.Designer.Controls;
using AlveMex.Designer.Data;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using ICSharpCode.WpfDesign.UIExtensions;
using ImageContentSource = App.Converters.ImageItem;
using PluginData = App.Converters.FileLocation;
using TreeViewItemContentControl = App.Converters.EditableTreeItem;
using ViewFileInfo = FileLocation;

namespace AlveMex
{
    /// <summary>
    /// Interaction logic for PagesTabItem.xaml
    /// </summary>
    public partial class PagesTabItem : UserControl
    {
        /// <summary>
        /// Casts DataContext again on every access. Every handler below therefore needs DataContext
        /// to be an AppViewModel; any other value makes the cast throw.
        /// </summary>
        private AppViewModel ViewModel => (AppViewModel)DataContext;

        /// <summary>
        /// Static, so all instances share it. Each element becomes one entry of the
        /// add-device-source submenu, in this order. The clicked entry's instance is the object
        /// passed to CreateNewDeviceSource. TuyaClient appears twice: once with App set to
        /// TuyaApp.SmartLife and once with its default settings.
        /// </summary>
        private static readonly List<ISourceInfo> visibleDevices = new List<ISourceInfo>
        {
            new AlexaVoiceService(),
            new ArloClient(),
            new AugustHomeClient(),
            new EvolutionConnexClient(),
            new InfinityTouchClient(),
            new CrestronController(),
            new DenonDevice(),
            new Directv(),
            new DoorBird(),
            new EcobeeThermostat(),
            new Ewelink(),
            new FghcClient(),
            new GlobalCacheClient(),
            new Data.GoogleCast(),
            new HeosClient(),
            new HomeAssistant(),
            new HomeSeerClient(),
            new LyricThermostat(),
            new HoneywellTccClient(),
            new HoneywellTccIntl(),
            new HubitatHub(),
            new InsteonHub(),
            new IntegraDevice(),
            new IPCamera(),
            new KasaClient(),
            new KnxClient(),
            new WebOSTV(),
            new LifxClient(),
            new HarmonyHub(),
            new CasetaClient(),
            new LutronTelnetClient(),
            new MarantzDevice(),
            new MqttClient(),
            new MyQGateway(),
            new NetatmoClient(),
            new NexiaClient(),
            new OnkyoDevice(),
            new Data.Onvif(),
            new LightifyClient(),
            new HueBridge(),
            new PioneerDevice(),
            new RussoundController(),
            new TuyaClient { App = TuyaApp.SmartLife },
            new SmartThingsHub(),
            new Sonos(),
            new TuyaClient(),
            new Dlna(),
            new VeraController(),
            new VirtualDevice(),
            new WeMoDevice(),
            new WinkHub(),
            new YamahaDevice(),
            new ZipatoClient(),
        };

        public PagesTabItem()
        {
            // Must run first, because PopulateDeviceMenu fills AddDeviceSourceMenuItem and the
            // command handlers attach to ViewTree, and both are created from the XAML here.
            InitializeComponent();

            PopulateDeviceMenu();

            // Each registration pairs a command with the method that runs it and the predicate
            // that enables it. Keyboard shortcuts and menu entries bound to these commands
            // therefore go through the same checks.
            ViewTree.AddCommandHandler(ApplicationCommands.Copy, HandleCopy, CanCopy);
            ViewTree.AddCommandHandler(ApplicationCommands.Paste, HandlePaste, CanPaste);
            ViewTree.AddCommandHandler(ApplicationCommands.Delete, HandleDelete, CanDelete);
        }

        /// <summary>
        /// Refuses deletion if any selected item is a fixed category root or the page reference
        /// named exactly "MainPage.xaml". One blocked item disables Delete for the whole selection.
        /// An empty selection returns true, and HandleDelete then returns without asking.
        /// </summary>
        private bool CanDelete()
        {
            var selectedItems = ViewTree.Selection.ToArray();
            foreach (var item in selectedItems)
            {
                if (item == devicesTreeViewItem ||
                    item == imagesTreeViewItem ||
                    item == pagesTreeViewItem ||
                    item == roomsTreeViewItem ||
                    item == resourcesTreeViewItem ||
                    item == resourceItemsTreeViewItem ||
                    item == scenesTreeViewItem ||
                    item == scriptsTreeViewItem ||
                    item == shortcutsTreeViewItem ||
                    item == voiceCommandsTreeViewItem)
                {
                    return false;
                }

                // Items that are not FrameworkElements, or whose DataContext is not a
                // PageReference, fail this test and pass the check. The comparison is exact, so
                // only a FileName of precisely "MainPage.xaml" is protected here.
                var pageReference = (item as FrameworkElement)?.DataContext as PageReference;
                if (pageReference != null)
                {
                    if (pageReference.FileName == "MainPage.xaml")
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool CanCopy()
        {
            // Only the first selected item is tested against the resource items node. The node
            // blocks copying only when it sits at the head of the selection.
            var first = ViewTree.Selection.FirstOrDefault();
            if (first == resourceItemsTreeViewItem)
            {
                return false;
            }

            // Maps every selected item to its parent tree item, then removes duplicates. Copy is
            // allowed only when all items share one parent and that parent is a TreeViewItem. For
            // example, two scenes under the Scenes node give one parent and return true; a scene
            // plus a shortcut give two parents and return false. An empty selection gives a count
            // of zero and also returns false.
            var parents = ViewTree.Selection.Select(x => ViewTree.GetTreeViewItemParent(x)).Distinct();
            if (parents.Count() == 1 && parents.FirstOrDefault() is TreeViewItem)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks once for the whole selection, then removes each item according to the type of its
        /// DataContext. List refreshes that depend on files are run once after the loop.
        /// </summary>
        private void HandleDelete()
        {
            var selectedItems = ViewTree.Selection.ToArray();
            if (selectedItems.Length == 0)
            {
                return;
            }

            // The wording switches between singular and plural only; the buttons and the rest of
            // the flow stay the same.
            string message = (selectedItems.Length == 1) ? "The selected item will be deleted permanently." : "The selected items will be deleted permanently.";
            MessageBoxResult result = MessageBox.Show(message,
                                                      "AlveMex",
                                                      MessageBoxButton.YesNo,
                                                      MessageBoxImage.Warning);

            // Only an explicit Yes goes on. No closes the dialog with nothing removed and the
            // dirty flag untouched.
            if (result == MessageBoxResult.Yes)
            {
                var isImageDeleted = false;
                var isPluginDeleted = false;

                // Items whose DataContext matches none of the branches are skipped without notice.
                // Such items still count toward the dirty flag and the selection reset after the
                // loop.
                foreach (var selectedItem in selectedItems)
                {
                    var dataContext = ((FrameworkElement)selectedItem).DataContext;
                    if (dataContext is PageFolder)
                    {
                        // The list that holds the folder is found from the tree's structure, not
                        // from the object itself. If no container is found, the folder stays in
                        // place.
                        var pagesContainer = ViewTree.GetPageContainer(selectedItem);
                        if (pagesContainer != null)
                        {
                            ViewModel.DeletePageFolder(pagesContainer, dataContext as PageFolder);
                            // The navigation page list is refreshed after each page removal, so a
                            // selection of three pages refreshes it three times.
                            ViewModel.RefreshNavigatePagesList();
                        }
                    }
                    else if (dataContext is PageReference)
                    {
                        var pagesContainer = ViewTree.GetPageContainer(selectedItem);
                        if (pagesContainer != null)
                        {
                            // Same pattern as for folders: the containing list comes from the
                            // tree, and nothing happens when it is null.
                            ViewModel.DeletePageReference(pagesContainer, dataContext as PageReference);
                            ViewModel.RefreshNavigatePagesList();
                        }
                    }
                    else if (dataContext is GroupCollection)
                    {
                        ViewModel.DeleteGroupCollection(dataContext as GroupCollection);
                    }
                    else if (dataContext is Group)
                    {
                        ViewModel.DeleteGroup(dataContext as Group);
                    }
                    else if (dataContext is GroupDevice)
                    {
                        ViewModel.DeleteGroupDevice(dataContext as GroupDevice);
                    }
                    else if (dataContext is Scene)
                    {
                        // Scenes are removed straight from the collection instead of through a
                        // ViewModel delete method, and the variable list is refreshed after each
                        // removal.
                        ViewModel.Scenes.Remove(dataContext as Scene);
                        ViewModel.RefreshVariableList();
                    }
                    else if (dataContext is Shortcut)
                    {
                        ViewModel.Shortcuts.Remove(dataContext as Shortcut);
                    }
                    else if (dataContext is VoiceCommand)
                    {
                        // Voice commands live one level down, in the Commands list of
                        // ViewModel.VoiceCommands.
                        ViewModel.VoiceCommands.Commands.Remove(dataContext as VoiceCommand);

                    }
                    else if (dataContext is PluginData)
                    {
                        // The script file is deleted from disk. The flag makes the plugin list
                        // refresh once after the loop.
                        File.Delete((dataContext as PluginData).Path);
                        isPluginDeleted = true;
                    }
                    else if (dataContext is ImageContentSource)
                    {
                        // Errors while deleting an image file are swallowed. The flag is then not
                        // set for that item, so a failed delete alone does not trigger the image
                        // refresh.
                        try
                        {
                            File.Delete((dataContext as ImageContentSource).FullPath);
                            isImageDeleted = true;
                        }
                        catch
                        {
                        }
                    }

                    else if (dataContext is BaseDeviceSource)
                    {
                        ViewModel.DeleteDeviceSource(dataContext as BaseDeviceSource);
                    }
                    else if (dataContext is BaseDeviceVariable)
                    {
                        ViewModel.DeleteVariable(dataContext as BaseDeviceVariable);
                    }
                    else if (dataContext is Device)
                    {
                        ViewModel.DeleteDevice(dataContext as Device);
                    }
                }
                // The designer is reloaded only when at least one image file was actually removed.
                // Pages that show that image then load again without it.
                if (isImageDeleted)
                {
                    ViewModel.RefreshImageList();
                    ViewModel.ReloadDesigner();
                }
                if (isPluginDeleted)
                {
                    ViewModel.RefreshPluginsList();
                }
                // Runs on every confirmed delete, even if no branch matched. The project is marked
                // modified and the current selection is cleared.
                ViewModel.IsFileDirty = true;
                ViewModel.ResetSelectedObject();
            }
        }

        /// <summary>
        /// Chooses the clipboard format from the type of the first selected item and casts every
        /// other item to that type. Any exception, including a failed cast, is reported in a
        /// message box.
        /// </summary>
        private void HandleCopy()
        {
            try
            {
                // Copies the DataContext objects, not the tree items, so what reaches the
                // clipboard is the project data behind each node.
                var items = this.ViewTree.Selection.Select(x => ((FrameworkElement)x).DataContext).ToArray();
                var first = items.FirstOrDefault();

                // An empty selection, or a first node with no DataContext, leaves the clipboard
                // unchanged.
                if (items.Length == 0 || first is null)
                {
                    return;
                }

                // File-backed items go out as a file drop list of their paths. They can then be
                // pasted into another project, and HandlePaste copies the files themselves.
                if (first is PluginData)
                {
                    var paths = new StringCollection();
                    foreach (PluginData item in items)
                    {
                        paths.Add(item.Path);
                    }
                    Clipboard.SetFileDropList(paths);
                }
                else if (first is ImageContentSource)
                {
                    var paths = new StringCollection();
                    foreach (ImageContentSource item in items)
                    {
                        paths.Add(item.FullPath);
                    }
                    Clipboard.SetFileDropList(paths);
                }
                else if (first is PageReference)
                {
                    var paths = new StringCollection();
                    foreach (PageReference item in items)
                    {
                        // The page file path is built from ImageContentSource.RootDirectory, then
                        // "\Pages\", then the page's FileName. For example, a root of "Proj" and a
                        // FileName of "Home.xaml" give "Proj\Pages\Home.xaml".
                        var path = string.Format("{0}\\Pages\\{1}", ImageContentSource.RootDirectory, item.FileName);
                        paths.Add(path);
                    }
                    Clipboard.SetFileDropList(paths);
                }
                else
                {
                    // All other objects are serialized together with the current project directory
                    // as Location. When pasting pages, that Location is passed on to
                    // PastePageFolder and PastePage.
                    ClipboardData data = new ClipboardData
                    {
                        Location = ViewModel.ProjectDirectory,
                        Items = items
                    };
                    // Stored as plain text. CanPaste decides what can take it by searching this
                    // text for element names.
                    Clipboard.SetText(SerializationHelper.Serialize(data));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "AlveMex", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Decides from the first selected item and the kind of clipboard content. Text is checked
        /// before file drop lists, so when the clipboard reports text, the file branch is never
        /// reached.
        /// </summary>
        private bool CanPaste()
        {
            try
            {
                var selectedItem = ViewTree.Selection.FirstOrDefault();
                if (selectedItem != null)
                {
                    if (Clipboard.ContainsText())
                    {
                        // The check is a substring match, not a parse. Trailing spaces and closing
                        // brackets tell markers apart: "<Device " is not found in "<Devices>" or
                        // "<DeviceScene ", and "<Group " is not found in "<GroupCollection " or
                        // "<GroupDevice>".
                        var text = Clipboard.GetText();

                        // The devices root accepts only text that contains a <Devices> or
                        // <Variables> marker.
                        if (selectedItem == devicesTreeViewItem)  // Devices root
                        {
                            return (text.Contains("<Devices>") || text.Contains("<Variables>"));
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is BaseDeviceSource) // Device Source
                        {
                            // A device source node takes any device-related content: whole
                            // sources, devices, groups, device scenes or variables. Text that
                            // matches none of these falls through to the final return false.
                            if (text.Contains("<Devices>") || text.Contains("<Variables>"))
                            {
                                return true;
                            }
                            else if (text.Contains("<Device ") || text.Contains("<Group ") || text.Contains("<DeviceScene "))
                            {
                                return true;
                            }
                            else if (text.Contains("Variable Name=\""))
                            {
                                return true;
                            }
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is Device) // Device
                        {
                            return text.Contains("<Device ") || text.Contains("<Group ") || text.Contains("<DeviceScene ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is BaseDeviceVariable) // Variable
                        {
                            return text.Contains("Variable Name=\"");
                        }
                        else if (selectedItem == pagesTreeViewItem || (selectedItem as FrameworkElement).DataContext is PageFolder) // Pages
                        {
                            return text.Contains("<PageFolder ") || text.Contains("<PageReference ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is PageReference)
                        {
                            return text.Contains("<PageReference ");
                        }
                        else if (selectedItem == roomsTreeViewItem) // Groups
                        {
                            return text.Contains("<GroupCollection ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is GroupCollection)
                        {
                            return text.Contains("<GroupCollection ") || text.Contains("<Group ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is Group)
                        {
                            return text.Contains("<Group ") || text.Contains("<GroupDevice>");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is GroupDevice)
                        {
                            return text.Contains("<GroupDevice>");
                        }
                        else if (selectedItem == shortcutsTreeViewItem) // Shortcuts
                        {
                            return text.Contains("<Shortcut ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is Scene)
                        {
                            return text.Contains("<Scene ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is Shortcut)
                        {
                            return text.Contains("<Shortcut ");
                        }
                        else if (selectedItem == voiceCommandsTreeViewItem) // VoiceCommands
                        {
                            return text.Contains("<VoiceCommand ");
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is VoiceCommand)
                        {
                            return text.Contains("<VoiceCommand ");
                        }
                    }

                    else if (Clipboard.ContainsFileDropList())
                    {
                        if (selectedItem == imagesTreeViewItem)
                        {
                            return true;
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is ImageContentSource)
                        {
                            return true;
                        }

                        if (selectedItem == scriptsTreeViewItem)
                        {
                            return true;
                        }
                        else if ((selectedItem as FrameworkElement).DataContext is PluginData)
                        {
                            return true;
                        }

                        if (selectedItem == pagesTreeViewItem || (selectedItem as FrameworkElement).DataContext is PageFolder || (selectedItem as FrameworkElement).DataContext is PageReference)
                        {
                            return true;
                        }
                    }
                }

                // Reached when nothing is selected, the clipboard holds neither text nor files, or
                // no branch matched the selection.
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "AlveMex", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Acts on the first selected item. File drop lists are handled before serialized text,
        /// which is the reverse of the order used in CanPaste. Any exception stops the remaining
        /// work and is shown in a message box.
        /// </summary>
        private void HandlePaste()
        {
            try
            {
                var selectedItem = ViewTree.Selection.FirstOrDefault();
                if (selectedItem != null)
                {
                    if (Clipboard.ContainsFileDropList()) // Files
                    {
                        if (selectedItem == scriptsTreeViewItem || (selectedItem as FrameworkElement).DataContext is PluginData) // Scripts
                        {
                            // Script and image files are handed to the ViewModel as plain path
                            // strings.
                            ViewModel.CopyScriptsToProject(Clipboard.GetFileDropList().Cast<string>());
                        }
                        else if (selectedItem == imagesTreeViewItem || (selectedItem as FrameworkElement).DataContext is ImageContentSource) // Images
                        {
                            ViewModel.CopyImagesToProject(Clipboard.GetFileDropList().Cast<string>());
                        }
                        else if (selectedItem == pagesTreeViewItem || (selectedItem as FrameworkElement).DataContext is PageFolder || (selectedItem as FrameworkElement).DataContext is PageReference) // Pages
                        {
                            // The target list is the selected folder's Pages, the list that holds
                            // the selected page, or the root Pages collection, in that order of
                            // checks.
                            IList pagesContainer = null;
                            if ((selectedItem as FrameworkElement).DataContext is PageFolder)
                            {
                                pagesContainer = ((selectedItem as FrameworkElement).DataContext as PageFolder).Pages;
                            }
                            else if ((selectedItem as FrameworkElement).DataContext is PageReference)
                            {
                                pagesContainer = ViewTree.GetPageContainer(selectedItem);

                            }
                            else if (selectedItem == pagesTreeViewItem)
                            {
                                pagesContainer = ViewModel.Pages;
                            }

                            if (pagesContainer != null)
                            {
                                foreach (var fileName in Clipboard.GetFileDropList().Cast<string>())
                                {
                                    // Lowercasing makes the checks ignore case, so "Home.XAML"
                                    // passes the extension test.
                                    string value = fileName.ToLower();
                                    if (!value.EndsWith(".xaml"))
                                    {
                                        // Throwing stops the loop. Files earlier in the list have
                                        // already been pasted and stay pasted.
                                        throw new Exception("Pages directory only supports files with '.xaml' extension.");
                                    }

                                    // Any name that ends with mainpage.xaml is rejected, so
                                    // "OldMainPage.xaml" is refused as well.
                                    if (value.EndsWith("MainPage.xaml".ToLower()))
                                    {
                                        throw new Exception("'MainPage.xaml' cannot be replaced or deleted.");
                                    }

                                    ViewModel.PastePage(fileName, pagesContainer);
                                }
                            }
                        }
                    }
		            else
		            {
		                // Reads the clipboard text back into ClipboardData. A null result means
		                // the text is not in that format, and the paste does nothing.
		                var data = SerializationHelper.DeserializeClipboardData();
		                if (data != null)
		                {
		                    // The first item's type picks the branch, and the rest are cast to
		                    // that type. An empty or null Items list matches no branch.
		                    var first = data.Items?.FirstOrDefault();
		                    if (first is BaseDeviceSource)
		                    {
		                        foreach (BaseDeviceSource source in data.Items)
		                        {
		                            // CreateName receives the names already in use, so a pasted
		                            // source can sit beside the original. Its devices and
		                            // variables are renamed against the project-wide name lists
		                            // before PasteDeviceSource adds them.
		                            source.Name = ViewModel.CreateName(source.Name, ViewModel.DeviceSources.Select(x => x.Name));
		                            foreach (var deviceObject in source.Devices)
		                            {
		                                deviceObject.Name = ViewModel.CreateName(deviceObject.Name, ViewModel.DeviceNames.Select(x => x));
		                            }
		                            foreach (var variable in source.Variables)
		                            {
		                                variable.Name = ViewModel.CreateName(variable.Name, ViewModel.Variables.Select(x => x));
		                            }
		                            ViewModel.PasteDeviceSource(source);
		                        }
		                    }
		                    else if (first is Device)
		                    {
		                        // pasting device object
		                        BaseDeviceSource source = null;

		                        // The target source is either the selected source or the one that
		                        // owns the selected device. Any other selection leaves source
		                        // null, and the devices are not added.
		                        if ((selectedItem as FrameworkElement).DataContext is BaseDeviceSource)
		                        {
		                            source = (selectedItem as FrameworkElement).DataContext as BaseDeviceSource;
		                        }
		                        else if ((selectedItem as FrameworkElement).DataContext is Device)
		                        {
		                            source = ViewModel.GetSource((selectedItem as FrameworkElement).DataContext as Device);
		                        }

		                        if (source != null)
		                        {
		                            foreach (var deviceObject in data.Items.Cast<Device>())
		                            {
		                                deviceObject.Name = ViewModel.CreateName(deviceObject.Name, ViewModel.DeviceNames.Select(x => x));
		                                ViewModel.AddDevObject(source, deviceObject);
		                            }
		                        }
		                    }
		                    else if (first is BaseDeviceVariable)
		                    {
		                        // Same lookup as for devices, using the source that owns a
		                        // selected variable.
		                        BaseDeviceSource source = null;

		                        if ((selectedItem as FrameworkElement).DataContext is BaseDeviceSource)
		                        {
		                            source = (selectedItem as FrameworkElement).DataContext as BaseDeviceSource;
		                        }
		                        else if ((selectedItem as FrameworkElement).DataContext is BaseDeviceVariable)
		                        {
		                            source = ViewModel.GetSource((selectedItem as FrameworkElement).DataContext as BaseDeviceVariable);
		                        }

		                        foreach (var variable in data.Items.Cast<BaseDeviceVariable>())
		                        {
		                            variable.Name = ViewModel.CreateName(variable.Name, ViewModel.Variables.Select(x => x));
		                            ViewModel.AddVariable(source, variable);
		                        }
		                    }
		                    else if (first is PageReference || first is PageFolder)
		                    {
		                        // Uses the same container rules as pasting page files.
		                        IList pagesContainer = null;
		                        if ((selectedItem as FrameworkElement).DataContext is PageFolder)
		                        {
		                            pagesContainer = ((selectedItem as FrameworkElement).DataContext as PageFolder).Pages;
		                        }
		                        else if ((selectedItem as FrameworkElement).DataContext is PageReference)
		                        {
		                            pagesContainer = ViewTree.GetPageContainer(selectedItem);
		                        }
		                        else if (selectedItem == pagesTreeViewItem)
		                        {
		                            pagesContainer = ViewModel.Pages;
		                        }

		                        if (pagesContainer != null)
		                        {
		                            foreach (var page in data.Items)
		                            {
		                                if (page is PageFolder)
		                                {
		                                    // data.Location is the directory of the project the
		                                    // items were copied from, recorded by HandleCopy.
		                                    ViewModel.PastePageFolder(pagesContainer, page as PageFolder, data.Location);
		                                }
		                                else if (page is PageReference)
		                                {
		                                    ViewModel.PastePage(page as PageReference, pagesContainer, data.Location);
		                                }
		                            }
		                        }
		                    }
		                    else if (first is Scene)
		                    {
		                        // Scenes, shortcuts and voice commands are added to their
		                        // project-wide lists whatever is selected, each given a unique
		                        // name first.
		                        foreach (Scene scene in data.Items)
		                        {
		                            scene.Name = ViewModel.CreateName(scene.Name, ViewModel.Scenes.Select(x => x.Name));
		                            ViewModel.AddScene(scene);
		                        }
		                    }
		                    else if (first is Shortcut)
		                    {
		                        foreach (Shortcut shortcut in data.Items)
		                        {
		                            shortcut.Name = ViewModel.CreateName(shortcut.Name, ViewModel.Shortcuts.Select(x => x.Name));
		                            ViewModel.AddShortcut(shortcut);
		                        }
		                    }
		                    else if (first is VoiceCommand)
		                    {
		                        foreach (VoiceCommand voiceCommand in data.Items)
		                        {
		                            voiceCommand.Name = ViewModel.CreateName(voiceCommand.Name, ViewModel.VoiceCommands.Commands.Select(x => x.Name));
		                            ViewModel.AddVoiceCommand(voiceCommand);
		                        }
		                    }
		                    else if (first is GroupCollection)
		                    {
		                        // Group collections are passed to PasteGroupCollection with their
		                        // names as they are.
		                        foreach (GroupCollection groupCollection in data.Items)
		                        {
		                            ViewModel.PasteGroupCollection(groupCollection);
		                        }
		                    }
		                    else if (first is Group)
		                    {
		                        GroupCollection groupCollection = null;

		                        if ((selectedItem as FrameworkElement).DataContext is GroupCollection)
		                        {
		                            groupCollection = (selectedItem as FrameworkElement).DataContext as GroupCollection;
		                        }
		                        else if ((selectedItem as FrameworkElement).DataContext is Group)
		                        {
		                            // When a group is selected, its owning collection becomes the
		                            // target. Nothing is pasted if neither a collection nor a
		                            // group is selected.
		                            groupCollection = ViewModel.GetGroupCollection((selectedItem as FrameworkElement).DataContext as Group);
		                        }

		                        if (groupCollection != null)
		                        {
		                            foreach (Group group in data.Items)
		                            {
		                                ViewModel.PasteGroup(groupCollection, group);
		                            }
		                        }
		                    }
		                    else if (first is GroupDevice)
		                    {
		                        Group group = null;

		                        if ((selectedItem as FrameworkElement).DataContext is Group)
		                        {
		                            group = (selectedItem as FrameworkElement).DataContext as Group;
		                        }
		                        else if ((selectedItem as FrameworkElement).DataContext is GroupDevice)
		                        {
		                            group = ViewModel.GetGroup((selectedItem as FrameworkElement).DataContext as GroupDevice);
		                        }

		                        if (group != null)
		                        {
		                            foreach (GroupDevice groupDevice in data.Items)
		                            {
		                                // Group devices are added straight into the group's
		                                // Devices list. No ViewModel method runs here, so the
		                                // project is marked modified explicitly.
		                                group.Devices.Add(groupDevice);
		                            }
		                            ViewModel.IsFileDirty = true;
		                        }
		                    }
		                }
		            }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "AlveMex", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the context menu each time it opens. First every Control entry is collapsed,
        /// except those headed Cut, Copy, Paste, Delete or Rename. Then the entries that suit a
        /// single selection are shown again.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            foreach (var item in explorerContextMenu.Items)
            {
                // Separator derives from Control, so separators are collapsed here too.
                // Non-Control entries are left as they are.
                if (item is Control)
                {
                    bool defaultHandling = true;
                    if (item is MenuItem)
                    {
                        var menuItem = item as MenuItem;
                        var header = menuItem.Header as string;
                        if (header != null)
                        {
                            // The match is on exact header strings. Changing any of these headers
                            // in the XAML would make that entry collapse along with the rest.
                            if (header == "Cut" || header == "Copy" || header == "Paste" || header == "Delete" || header == "Rename")
                            {
                                defaultHandling = false;
                            }
                        }
                    }

                    if (defaultHandling)
                    {
                        (item as Control).Visibility = Visibility.Collapsed;
                    }
                }
            }

            var selectedItems = ViewTree.Selection.ToArray();
            // Rename is enabled only when exactly one item is selected and IsEditableItem accepts
            // its DataContext.
            RenameMenuItem.IsEnabled = selectedItems.Length == 1 && TreeViewItemContentControl.IsEditableItem((selectedItems[0] as FrameworkElement).DataContext);
            // With zero or several items selected, no add or open entries are restored. Only the
            // clipboard and rename entries remain.
            if (selectedItems.Length == 1)
            {
                var selectedItem = selectedItems[0];
                if (CanOpen())
                {
                    OpenMenuItem.Visibility = Visibility.Visible;
                    OpenSeparator.Visibility = Visibility.Visible;
                }
                else
                {
                    OpenMenuItem.Visibility = Visibility.Collapsed;
                    OpenSeparator.Visibility = Visibility.Collapsed;
                }

                if (selectedItem == devicesTreeViewItem)  // Devices root
                {
                    AddDeviceSourceMenuItem.Visibility = Visibility.Visible;
                    AddPluginMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if ((selectedItem as FrameworkElement).DataContext is BaseDeviceSource) // Device Source
                {
                    var source = (selectedItem as FrameworkElement).DataContext as BaseDeviceSource;
                    if (!ViewModel.IsLegacy && Controls.App.GetSupportsDeviceObjects(source))
                    {
                        if (Controls.App.GetSupportsAutoGenData(source))
                        {
                            SynchronizeDevicesMenuItem.Visibility = Visibility.Visible;
                            if (source is Data.Plugin)
                            {
                                AddDeviceMenuItem.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            AddDeviceMenuItem.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        AddVariableMenuItem.Visibility = Visibility.Visible;
                    }
                    // A device source node also offers adding another source or plugin, like the
                    // devices root.
                    AddDeviceSourceMenuItem.Visibility = Visibility.Visible;
                    AddPluginMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == imagesTreeViewItem) // Images
                {
                    AddImageMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == pagesTreeViewItem || (selectedItem as FrameworkElement).DataContext is PageFolder) // Pages
                {
                    AddPageGroupMenuItem.Visibility = Visibility.Visible;
                    AddPageMenuItem.Visibility = Visibility.Visible;
                    // Synchronize Templates is offered only on the pages root, not on folders.
                    if (selectedItem == pagesTreeViewItem)
                    {
                        SynchronizeTemplatesMenuItem.Visibility = Visibility.Visible;
                    }
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == roomsTreeViewItem) // Groups
                {
                    AddGroupCollectionMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if ((selectedItem as FrameworkElement).DataContext is GroupCollection)
                {
                    AddGroupMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if ((selectedItem as FrameworkElement).DataContext is Group)
                {
                    AddGroupDeviceMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == scenesTreeViewItem) // Scenes
                {
                    AddSceneMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == scriptsTreeViewItem) // Scripts
                {
                    AddScriptMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == shortcutsTreeViewItem) // Shortcuts
                {
                    AddShortcutMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if (selectedItem == voiceCommandsTreeViewItem) // VoiceCommands
                {
                    AddVoiceCommandMenuItem.Visibility = Visibility.Visible;
                    ClipboardSeparator.Visibility = Visibility.Visible;
                }
                else if ((selectedItem as FrameworkElement).DataContext is PluginData)
                {
                    OpenInFileExplorerMenuItem.Visibility = Visibility.Visible;
                }
            }
        }

        private void AddDeviceMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the first selected item and does nothing unless its DataContext is a device
            // source.
            var source = (ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext as BaseDeviceSource;
            if (source != null)
            {
                ViewModel.CreateNewDeviceObject(source);
            }
        }

        private void AddVariableMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var source = (ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext as BaseDeviceSource;
            if (source != null)
            {
                ViewModel.AddNewVariable(source);
            }
        }

        private void AddImageMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewImage();
        }

        /// <summary>
        /// A new page folder goes into the root Pages list or into the selected folder's Pages. Any
        /// other selection is ignored.
        /// </summary>
        private void AddPageGroupMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var selectedItem = ViewTree.Selection.FirstOrDefault();
            if (selectedItem != null)
            {
                IList pagesContainer = null;
                if (selectedItem == pagesTreeViewItem)
                {
                    pagesContainer = ViewModel.Pages;
                }
                else if ((selectedItem as FrameworkElement).DataContext is PageFolder)
                {
                    pagesContainer = ((selectedItem as FrameworkElement).DataContext as PageFolder).Pages;
                }
                if (pagesContainer != null)
                {
                    ViewModel.AddNewPageFolder(pagesContainer);
                }
            }
        }

        private void SynchronizeTemplatesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AutoGeneratePages();
        }

        private void AddPageMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var selectedItem = ViewTree.Selection.FirstOrDefault();
            if (selectedItem != null)
            {
                IList pagesContainer = null;
                if (selectedItem == pagesTreeViewItem)
                {
                    pagesContainer = ViewModel.Pages;
                }
                else if ((selectedItem as FrameworkElement).DataContext is PageFolder)
                {
                    pagesContainer = ((selectedItem as FrameworkElement).DataContext as PageFolder).Pages;
                }
                if (pagesContainer != null)
                {
                    // New pages go into the same container choice as new page folders.
                    ViewModel.AddNewPage(pagesContainer, true, true);
                }
            }
        }

        private void AddGroupCollectionMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewGroupCollection();
        }

        private void AddGroupMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var groupCollection = (ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext as GroupCollection;
            if (groupCollection != null)
            {
                ViewModel.AddNewGroup(groupCollection);
            }
        }

        private void AddGroupDeviceMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var group = (ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext as Group;
            if (group != null)
            {
                ViewModel.AddNewGroupDevice(group);
            }
        }

        private void AddSceneMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewScene();
        }

        private void AddShortcutMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewShortcut();
        }

        private void AddVoiceCommandMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewVoiceCommand();
        }

        private void AddScriptMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddNewPlugin();
        }

        /// <summary>
        /// Performs the same call as SynchronizeTemplatesMenuItem_Click.
        /// </summary>
        private void AutoGeneratePagesMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AutoGeneratePages();
        }

        private void SynchronizeDevicesMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var deviceSource = (ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext as BaseDeviceSource;
            if (deviceSource != null)
            {
                // Only runs when the first selected item is a device source.
                ViewModel.SyncrhonizeDevices(deviceSource);
            }
        }

        /// <summary>
        /// Enter toggles expansion on items that have children and opens leaf items that CanOpen
        /// accepts. F2 starts in-place renaming for a single editable item, the same way as the
        /// Rename menu entry.
        /// </summary>
        private void OnTreeViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var container = ViewTree.Selection.FirstOrDefault();
                if (container == null)
                {
                    return;
                }
                if (container.HasItems)
                {
                    container.IsExpanded = !container.IsExpanded;
                }
                else
                {
                    if (CanOpen())
                    {
                        OpenItem();
                    }
                }
            }
            else if (e.Key == Key.F2 && ViewTree.Selection.Count() == 1)
            {
                // Searches the tree item's visual children for the editable content control. A
                // null result, or CanEdit returning false, leaves the item unchanged.
                TreeViewItemContentControl treeViewItemContent = ViewTree.Selection.First().TryFindChild<TreeViewItemContentControl>();
                if (treeViewItemContent != null && treeViewItemContent.CanEdit())
                {
                    treeViewItemContent.IsInEditMode = true;
                }
            }
        }

        private void OpenItemOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // CanOpen runs first and requires exactly one selected item, so the selection is not
            // null when HasItems is read. Items with children are not opened by double-click.
            if (CanOpen() && !ViewTree.Selection.FirstOrDefault().HasItems)
            {
                OpenItem();
            }
        }

        /// <summary>
        /// True only for a single selection that is either the resource items node or an item whose
        /// DataContext is one of the listed types. The same check decides whether the Open entry is
        /// shown and whether Enter opens an item.
        /// </summary>
        private bool CanOpen()
        {
            if (ViewTree.Selection.Count() == 1)
            {
                var selectedItem = ViewTree.Selection.FirstOrDefault();
                if (selectedItem == resourceItemsTreeViewItem)
                {
                    return true;
                }

                var context = (selectedItem as FrameworkElement)?.DataContext;
                return context is BaseDeviceSource || context is BaseDeviceVariable || context is Device || context is ImageContentSource || context is PageReference || context is GroupDevice || context is Scene || context is PluginData || context is Shortcut  || context is VoiceCommand;
            }

            return false;
        }

        private void OpenMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenItem();
        }

        private void OpenInFileExplorerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if ((ViewTree.Selection.FirstOrDefault() as FrameworkElement)?.DataContext is PluginData)
            {
                // Opens the project's Scripts folder through the shell, not the folder of the
                // selected file.
                ProcessStartInfo processStartInfo = new ProcessStartInfo()
                {
                    FileName = Path.Combine(ViewModel.ProjectDirectory, "Scripts"),
                    UseShellExecute = true
                };
                Process.Start(processStartInfo);
            }
        }

        /// <summary>
        /// Sends the first selected item to its editor based on its DataContext type. The resource
        /// items node is checked by identity before any type test.
        /// </summary>
        private void OpenItem()
        {
            var selectedItem = ViewTree.Selection.FirstOrDefault();
            var value = (selectedItem as FrameworkElement)?.DataContext;

            if (selectedItem == resourceItemsTreeViewItem)
            {
                ViewModel.EditResources();
            }
            else if (value is Device)
            {
                ViewModel.EditExistingDevice(value as Device);
            }
            else if (value is BaseDeviceVariable)
            {
                ViewModel.EditExistingVariable(value as BaseDeviceVariable);
            }
            else if (value is BaseDeviceSource)
            {
                ViewModel.EditExistingDeviceSource(value as BaseDeviceSource);
            }
            else if (value is ImageContentSource)
            {
                // Images are opened through the shell, so they open in the program Windows
                // associates with that file type.
                ProcessStartInfo processStartInfo = new ProcessStartInfo()
                {
                    FileName = (value as ImageContentSource).FullPath,
                    UseShellExecute = true
                };
                Process.Start(processStartInfo);
            }
            else if (value is PluginData)
            {
                ViewModel.EditScript(value as PluginData);
            }
            else if (value is PageReference)
            {
                // The page is opened by its FileName, with false as the second argument.
                ViewModel.OpenNewRootPage((value as PageReference).FileName, false);
            }
            else if (value is GroupDevice)
            {
                ViewModel.EditGroupDevice(value as GroupDevice);
            }
            else if (value is Scene)
            {
                ViewModel.EditScene(value as Scene);
            }
            else if (value is Shortcut)
            {
                ViewModel.EditShortcut(value as Shortcut);
            }
            else if (value is VoiceCommand)
            {
                ViewModel.EditVoiceCommand(value as VoiceCommand);
            }
            else if (value is ViewFileInfo)
            {
                ViewFileInfo viewFile = value as ViewFileInfo;
                ViewModel.LoadDesignerForView(viewFile.Path);
            }
        }

        /// <summary>
        /// Turns each instance in visibleDevices into a submenu entry whose header shows the
        /// source's description and its icon. The icon comes from a pack URI under
        /// Assets/company_logos in the application.
        /// </summary>
        private void PopulateDeviceMenu()
        {
            foreach (var device in visibleDevices)
            {
                // The negative margins and fixed width stretch the custom header across the menu
                // item's icon and gutter areas.
                DeviceMenuItem deviceMenuItem = new DeviceMenuItem()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                    Margin = new Thickness(-35, 0, -60, 0),
                    Background = new System.Windows.Media.SolidColorBrush { Color = Colors.White },
                    Width = 360,
                    Text = Controls.App.GetDeviceDescription(device),
                    Icon = "pack://application:,,,/Assets/company_logos/" + Controls.App.GetDeviceIcon(device),
                };

                MenuItem menu = new MenuItem()
                {
                    Header = deviceMenuItem
                };

                // The lambda captures the foreach variable, which C# creates fresh for each
                // iteration. Each entry therefore passes its own instance when clicked.
                menu.Click += (a, b) => ViewModel.CreateNewDeviceSource(device);

                AddDeviceSourceMenuItem.Items.Add(menu);

                // A separator follows any entry whose instance is a Data.Plugin.
                if (device is Data.Plugin)
                {
                    Separator separator = new Separator()
                    {
                        Margin = new Thickness(-60, 0, 0, 0)
                    };
                    AddDeviceSourceMenuItem.Items.Add(separator);
                }
            }
        }

        private void RenameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Uses First(), which needs a non-empty selection. The entry is enabled only when
            // exactly one editable item is selected, as set when the menu opens.
            TreeViewItemContentControl treeViewItemContent = ViewTree.Selection.First().TryFindChild<TreeViewItemContentControl>();
            if (treeViewItemContent != null && treeViewItemContent.CanEdit())
            {
                treeViewItemContent.IsInEditMode = true;
            }
        }

        private void ImportPluginFromFileMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ImportPluginFromFile();
        }

        private void ImportPluginFromCodeMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ImportPluginFromCode();
        }
    }
}
