/*
 * Hosts the designer's main ribbon window. The constructor wires the platform and view lists, the
 * property grid, the logger and the outline with its clipboard commands. Toolbox toggle buttons
 * and drop-down menu items behave as one group of mutually exclusive tools, cleared through
 * UncheckToolItems whenever a new tool is picked or the pointer tool comes back. The docking
 * layout and window placement are restored from application settings once the window handle
 * exists, and written back only when the view model agrees to close. Keyboard focus changes are
 * routed to the view model to decide which object the property panel shows.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using AlveMex.Designer.Dialogs;
using AlveMex.Designer.PropertyGrid;
using AlveMex.Controls;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using Microsoft.Win32;
using AlveMex.Data;
using AlveMex.Designer.Services;
using System.Net.Http;
using System.Windows.Threading;
using Fluent;
using Button = Fluent.Button;
using MenuItem = Fluent.MenuItem;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using AlveMex.Designer.UserControls;
using DataObjectCopyingEventArgs = System.Windows.DataObjectCopyingEventArgs;

using Color = System.Windows.Media.Color;
using UserControl = System.Windows.Controls.UserControl;
using AlveMex.PortableDevices;
using System.Net.Http.Headers;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Xps.Serialization;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using Path = System.IO.Path;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Net.Sockets;

namespace AlveMex.Designer
{
    public partial class MainWindow : RibbonWindow
    {
        const string RecentItemsFile = "RecentItems.xml";
        
        /// <summary>
        /// Casts DataContext on each access, so it throws if the context is some other type and
        /// yields null if no context is set.
        /// </summary>
        AppViewModel ViewModel { get { return (AppViewModel)DataContext; } }

        public MainWindow()
        {
            InitializeComponent();
            // The platform lists offer the project model's platforms, the view list the document modes.
            designPlatformLB.ItemsSource = simulatorPlatformLB.ItemsSource = Enum.GetValues(typeof(MobileOS));
            documentModeLB.ItemsSource = Enum.GetValues(typeof(AlveMex.Designer.Data.DocumentMode));

            // Points the preferences store at the application's settings object before any service
            // reads preferences through it.
            Xamarin.Essentials.Preferences.Settings = Properties.Settings.Default;

            XamlDesignService.SetPropertyGrid(xamlPropertyGrid);

            XamlDesignService.PointerToolActivated += XamlDesignService_PointerToolActivated;

            AlveMex.Controls.App.Init(AppContainer, new Services.ObjectEditService());
            AlveMex.Controls.App.SetLogger(LogTextBox);
            
            // The outline comes from the design service, and the Cut, Copy and Paste handlers
            // below attach to the presenter holding it. Each command runs only when the service's
            // can-execute check passes.
            outlinePresenter.Content = XamlDesignService.GetOutline();

            outlinePresenter.AddCommandHandler(ApplicationCommands.Cut, () => XamlDesignService.Cut(), () => XamlDesignService.CanCopyOrCut());
            outlinePresenter.AddCommandHandler(ApplicationCommands.Copy, () => XamlDesignService.Copy(), () => XamlDesignService.CanCopyOrCut());
            outlinePresenter.AddCommandHandler(ApplicationCommands.Paste, () => XamlDesignService.Paste(), () => XamlDesignService.CanPaste());
        }

        private void XamlDesignService_PointerToolActivated(object? sender, EventArgs e)
        {
            // When the design service returns to the pointer tool, every toolbox item is cleared
            // with no exception, so no tool button stays lit.
            UncheckToolItems();
        }
        
        public void OpenPublishTab()
        {
            BackstageControl.SelectedItem = tPublish;
        }

        private void ToolboxItemDoubleClick(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("DOUBLE CLICK!!!!!!");
        }
        
        private void ToolboxItemClick(object sender, RoutedEventArgs e)
        {
            // Click has already flipped the button, so IsChecked here is the new state. The !
            // operator assumes a two-state button; a null value would throw on Value.
            var toggleButton = (Fluent.ToggleButton)e.Source;

            if (toggleButton.IsChecked!.Value)
            {
                // The clicked button is passed as the one to keep, so only the other items are
                // cleared and the tool choice stays exclusive.
                UncheckToolItems(toggleButton);
                
                if (XamlDesignService.IsRootItemValid())
                {
                    if (XamlDesignService.IsRootItemSet())
                    {
                        // Root is set. Switch into single item mode.

                        XamlDesignService.SetTool((Type)toggleButton.Tag);
                    }
                    else
                    {
                        // No root element is set yet. Add a single item and switch back to selection tool.
                        XamlDesignService.AddItemWithDefaultSize((Type)toggleButton.Tag);
                        // With no root yet, the item is placed once and the button is released,
                        // leaving the selection tool active.
                        toggleButton.IsChecked = false;
                    }
                }   
                else
                {
                    // When the root item is not valid, the selection is refused and the button is
                    // simply released.
                    toggleButton.IsChecked = false;
                }
            }
            else
            {
                // Unchecking the active tool by clicking it again returns the designer to its
                // default tool.
                XamlDesignService.ResetTool();
            }
        }
       
        /// <summary>
        /// Same flow as ToolboxItemClick, but for menu items inside toolbox drop-down buttons,
        /// whose IsChecked is a plain bool.
        /// </summary>
        private void ToolboxItemClick1(object sender, RoutedEventArgs e)
        {
            var toolboxItem = (MenuItem)e.Source;

            if (toolboxItem.IsChecked)
            {
                UncheckToolItems(toolboxItem);
                
                if (XamlDesignService.IsRootItemValid())
                {
                    if (XamlDesignService.IsRootItemSet())
                    {
                        // Root is set. Switch into single item mode.

                        XamlDesignService.SetTool((Type)toolboxItem.Tag);
                    }
                    else
                    {
                        // No root element is set yet. Add a single item and switch back to selection tool.
                        XamlDesignService.AddItemWithDefaultSize((Type)toolboxItem.Tag);
                        toolboxItem.IsChecked = false;
                    }
                }   
                else
                {
                    toolboxItem.IsChecked &= false;
                }
            }
            else
            {
                XamlDesignService.ResetTool();
            }
        }

        /// <summary>
        /// Clears every toolbox group listed below. Items are compared by reference, so passing
        /// null clears all of them.
        /// </summary>
        private void UncheckToolItems(object keepSelectedButton = null)
        {
            UncheckToolItems(pButtons, keepSelectedButton);
            UncheckToolItems(pImages, keepSelectedButton);
            UncheckToolItems(pGraphics, keepSelectedButton);
            UncheckToolItems(pLayout, keepSelectedButton);
            UncheckToolItems(pMedia, keepSelectedButton);
            UncheckToolItems(pNavigation, keepSelectedButton);
            UncheckToolItems(pText, keepSelectedButton);
            UncheckToolItems(pSelection, keepSelectedButton);
        }
        /// <summary>
        /// Only direct toggle buttons and menu items one level inside drop-down buttons are
        /// reached; other item types in the group are left alone.
        /// </summary>
        private void UncheckToolItems(Fluent.RibbonGroupBox groupBox, object keepSelectedButton = null)
        {
            foreach (var item in groupBox.Items.OfType<Fluent.ToggleButton>())
            {
                if (item != keepSelectedButton)
                    item.IsChecked = false;
            }
            foreach (var m in groupBox.Items.OfType<Fluent.DropDownButton>())
            {
                foreach (var item in m.Items.OfType<Fluent.MenuItem>())
                {
                    if (item != keepSelectedButton)
                        item.IsChecked = false;
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists at this point, which the placement restore below relies on.
            base.OnSourceInitialized(e);
            try
            {
                // The stored layout is an XML string in settings. Any failure, including an empty
                // or malformed value, is swallowed so the window still opens.
                var serializer = new XmlLayoutSerializer(dockManager);
                using (var stream = new StringReader(Properties.Settings.Default.DockingLayout))
                    serializer.Deserialize(stream);
            }
            catch
            {
            }
            
            WindowPlacement.SetPlacement(this, Properties.Settings.Default.MainWindowPlacement);
        }


        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {

            // Close(false) returning false cancels the shutdown. Recent files, placement, layout
            // and the final settings save all happen only when closing goes ahead.
            if (ViewModel.Close(false))
            {
                global::App.Converters.RecentFileList.SaveSettings();
                Properties.Settings.Default.MainWindowPlacement = WindowPlacement.GetPlacement(this);
                try
                {
                    var serializer = new XmlLayoutSerializer(dockManager);
                    using (var stream = new StringWriter())
                    {

                        serializer.Serialize(stream);
                        // The layout is kept as a string so that OnSourceInitialized can read it
                        // back through a StringReader.
                        Properties.Settings.Default.DockingLayout = stream.ToString();
                    }
                }
                catch
                {
                }
                Properties.Settings.Default.Save();
            }
            else
                e.Cancel = true;

        }

        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The recent file list is loaded before a startup file is opened.
            global::App.Converters.RecentFileList.LoadFromSettings();
            Xamarin.Essentials.AppInfo.WPFVersion = "4.5.0.0";
            // A file name passed at startup is stored in the application properties and opened
            // here before the view model's load routine runs.
            if (System.Windows.Application.Current.Properties["StartupFileName"] != null)
            {
                var fileName = System.Windows.Application.Current.Properties["StartupFileName"].ToString();
                ViewModel.LoadFile(fileName);
            }
            // Called without await, so the Loaded handler returns immediately.
            ViewModel.OnLoadedAsync();
        }

        private void HandleAboutButtonClick(object sender, RoutedEventArgs e)
        {
            new AboutBox().ShowDialog();
        }
        
        private void Grid_PreviewGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Focus only drives selection while in design mode and when the focused element is a
            // FrameworkElement.
            if (e.OriginalSource is System.Windows.FrameworkElement && ViewModel.DesignMode)
            {
                var elem = (System.Windows.FrameworkElement)e.OriginalSource;
                if (elem is DragTreeViewItem)
                {
                    var source = elem as DragTreeViewItem;

                    // Tree items bound to objects from the project data assembly are selected
                    // directly in the property panel.
                    if (source.DataContext.GetType().Assembly == typeof(PageGroup).Assembly)
                    {
                        ViewModel.SetSelectedObject(elem.DataContext);
                    }
                    else
                    {
                        var outline = outlinePresenter.Content as Outline;
                        // Check if the outline tree view is related to this event
                        if (source.ParentTree == outline.OutlineTreeView)
                        {
                            XamlDesignService.EnsureRootIsPrimarySelection();
                            ViewModel.SetXamlIsFocused(true);
                        }
                        else
                        {
                            ViewModel.ResetSelectedObject();
                        }
                    }
                }
                else if (elem.GetType().Assembly == typeof(PropertyGridView).Assembly)
                {
                    ViewModel.SetXamlIsFocused(true);
                }
                else
                {
                    // Combo box items are skipped so that opening a drop-down does not replace the
                    // selected object. Other elements are selected only when their DataContext
                    // comes from the settings model's assembly.
                    if (!(elem is ComboBoxItem))
                    {
                        var o = elem.DataContext;

                        if (o is not null && o.GetType().Assembly == typeof(DesignerSettings).Assembly)
                            ViewModel.SetSelectedObject(o);
                    }
                }
            }
        }

        /// <summary>
        /// This is an async void handler, so the try block is the only place a failed host address
        /// refresh is caught. The catch shows an error instead of letting the exception escape.
        /// </summary>
        private async void RibbonWindow_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                await AlveMex.Controls.App.RefreshHostAddressListIfNeeded();
            }
            catch
            {
                MessageBox.Show(this, "Network adapter error.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        void SystemVariablesButton_Click(object sender, RoutedEventArgs e)
        {
            // The editor works on copies of the project values. They are written back only when
            // the dialog returns true, so cancelling leaves the project unchanged.
            var editor = new AlveMex.Data.AdvancedSettingsEditor(ViewModel);
            editor.SettingsPassword = ViewModel.Project.SettingsPassword;
            editor.HideToasts = ViewModel.Project.HideToasts;
            editor.IsLegacy = ViewModel.IsLegacy;

            var r = new global::EditorDialog(editor) { Title = "Advanced Settings", Owner = System.Windows.Application.Current.MainWindow }.ShowEditor(new string[0]);

            if (r == true)
            {
                ViewModel.Project.SettingsPassword = editor.SettingsPassword;
                ViewModel.Project.HideToasts = editor.HideToasts;
                ViewModel.IsLegacy = editor.IsLegacy;
            }
        }

        void ResetLayout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reloads the layout from the default layout string kept in settings. Unlike
                // startup, a failure here is shown to the user.
                var serializer = new XmlLayoutSerializer(dockManager);
                using (var stream = new StringReader(Properties.Settings.Default.DefaultDockingLayout))
                    serializer.Deserialize(stream);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void Clipboard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
        private void openProjectControl_RecentFileClicked(object sender, string e)
        {
            // The result of Close(true) is not checked. The backstage is closed before the chosen
            // recent file is loaded.
            ViewModel.Close(true);
            BackstageRibbon.IsOpen = false;
            ViewModel.LoadFile(e);
        }
    }
}
