/*
 * Code-behind for the designer's main window: the constructor wires the design surface, outline,
 * device and XAML sources, and routes Cut, Copy and Paste to the designer host. Ribbon toggles and
 * menu items arm a create tool for the type held in their Tag, and ToggleViewGroup unchecks the
 * other items across eight ribbon groups; the shared armingCreateTool flag keeps the tool-changed
 * callback from unchecking the item that caused the change. Docking layout and window placement
 * are restored from application settings when the window source is initialized and written back on
 * close, but only if the view model agrees to close. Keyboard focus changes decide what the view
 * model treats as selected, based on the assembly of the focused element or its data context.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fluent;
using AlveMex;
using AlveMex.Data;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.Extensions;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using AlveMex.Designer.Properties;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Essentials;
using Xceed.Wpf.AvalonDock.Layout.Serialization;

namespace App.Converters
{
    public sealed partial class MainWindow3
    {

        public MainWindow3()
        {
            // InitializeComponent must run first so the named elements used below, such as
            // DesignSurfaceHost, MobileDevice, XamlEditor and ContentHost, exist.
            InitializeComponent();
            Preferences.Settings = AlveMex.Designer.Properties.Settings.Default;
            DesignerHost.SetPropertyGridView(DesignSurfaceHost);
            // Registering CurrentToolChanged here means tool switches reported by the designer
            // host reach the ribbon-clearing logic below.
            DesignerHost.AddCurrentToolChanged(CurrentToolChanged);
            SourceHelpers.Attach(MobileDevice, new MobileDeviceSource());
            SourceHelpers.Attach(XamlEditor);
            // Window_PreviewGotKeyboardFocus later casts ContentHost.Content back to Outline to
            // compare tree views, so it relies on the outline being placed here.
            ContentHost.Content = DesignerHost.GetOutline();
            // Each command gets an execute action and a check, so Cut, Copy and Paste are offered
            // only when the designer host reports them possible.
            ContentHost.AddCommandHandler(ApplicationCommands.Cut, () => DesignerHost.Cut(), () => DesignerHost.CanCut());
            ContentHost.AddCommandHandler(ApplicationCommands.Copy, () => DesignerHost.Copy(), () => DesignerHost.CanCopy());
            ContentHost.AddCommandHandler(ApplicationCommands.Paste, () => DesignerHost.Paste(), () => DesignerHost.CanPaste());
        }


        /// <summary>
        /// Casts DataContext on every call, so the window's DataContext must be an AppViewModel or
        /// the cast throws InvalidCastException.
        /// </summary>
        private AppViewModel ViewModel()
        {
            return (AppViewModel)DataContext;
        }

        /// <summary>
        /// True only while ToolboxItemClick or ToolboxItemClick1 is inside UseCreateTool; the
        /// try/finally there resets it even if that call throws.
        /// </summary>
        private bool armingCreateTool;

        /// <summary>
        /// Any tool change inside the designer, including a switch back to the pointer, clears
        /// every ribbon toggle so the ribbon never shows a stale tool as active. A change made
        /// while a ribbon toggle arms its own create tool keeps that toggle checked.
        /// </summary>
        private void CurrentToolChanged(object a, EventArgs e)
        {
            if (!armingCreateTool)
            {
                ToggleViewGroup(null);
            }
        }

        public void BackstageSelectLoadTab()
        {
            BackstageTabs.SelectedItem = HomeBackstageTab;
        }

        private void DesignerTool(object a, RoutedEventArgs e)
        {
            System.Console.WriteLine(@"DesignerTool");
        }

        private void ToolboxItemClick(object a, RoutedEventArgs e)
        {
            Fluent.ToggleButton item = (Fluent.ToggleButton)e.Source;
            if (item.IsChecked.Value == true)
            {
                // Unchecks every other toggle and menu item in the ribbon groups first, so only
                // the clicked one stays checked.
                ToggleViewGroup(item);
                if (DesignerHost.IsDesignerLoaded())
                {
                    // Three outcomes: with root content, the Tag type becomes the create tool and
                    // the toggle stays checked; without root content, a component of that type is
                    // added directly and the toggle unchecks; with no designer loaded, the toggle
                    // just unchecks.
                    if (DesignerHost.IsRootContentSet())
                    {
                        // Set before UseCreateTool so that if the resulting tool change reaches
                        // CurrentToolChanged during the call, it does not uncheck the toggle just
                        // checked.
                        armingCreateTool = true;
                        try
                        {
                            DesignerHost.UseCreateTool((Type)item.Tag);
                        }
                        finally
                        {
                            armingCreateTool = false;
                        }
                    }
                    else
                    {
                        DesignerHost.AddComponentOfType((Type)item.Tag);
                        item.IsChecked = false;
                    }
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            else
            {
                // Unchecking the active toggle returns the designer to the pointer tool;
                // armingCreateTool is false here, so if that raises a tool change,
                // CurrentToolChanged clears the ribbon too.
                DesignerHost.SwitchToPointerTool();
            }
        }
        private void ToolboxItemClick1(object a, RoutedEventArgs e)
        {
            // Same flow as ToolboxItemClick, for menu items inside drop-down buttons;
            // MenuItem.IsChecked is a plain bool, so no Value access is needed.
            Fluent.MenuItem item = (Fluent.MenuItem)e.Source;
            if (item.IsChecked)
            {
                ToggleViewGroup(item);
                if (DesignerHost.IsDesignerLoaded())
                {
                    if (DesignerHost.IsRootContentSet())
                    {
                        armingCreateTool = true;
                        try
                        {
                            DesignerHost.UseCreateTool((Type)item.Tag);
                        }
                        finally
                        {
                            armingCreateTool = false;
                        }
                    }
                    else
                    {
                        DesignerHost.AddComponentOfType((Type)item.Tag);
                        item.IsChecked = false;
                    }
                }
                else
                {
                    item.IsChecked = false;
                }
            }
            else
            {
                DesignerHost.SwitchToPointerTool();
            }
        }
        /// <summary>
        /// Passing null, as CurrentToolChanged does, matches no item and unchecks everything;
        /// passing an item keeps only that one checked. Only these eight groups are visited.
        /// </summary>
        private void ToggleViewGroup(object a)
        {
            ToggleViewGroup(DesignGroup, a);
            ToggleViewGroup(ArrangeGroup, a);
            ToggleViewGroup(TextGroup, a);
            ToggleViewGroup(ShapeGroup, a);
            ToggleViewGroup(LayoutGroup, a);
            ToggleViewGroup(SnapGroup, a);
            ToggleViewGroup(ViewModeGroup, a);
            ToggleViewGroup(AnnotationGroup, a);
        }
        private void ToggleViewGroup(RibbonGroupBox r, object e)
        {
            // Comparison is by reference, so only the exact element passed in is skipped. Only
            // direct ToggleButton items and MenuItems one level inside DropDownButtons are
            // reached.
            foreach (var ToggleButton in r.Items.OfType<Fluent.ToggleButton>())
            {
                if (ToggleButton != e)
                {
                    ToggleButton.IsChecked = false;
                }
            }
            foreach (var DropDownButton in r.Items.OfType<Fluent.DropDownButton>())
            {
                foreach (var element in DropDownButton.Items.OfType<Fluent.MenuItem>())
                {
                    if (element != e)
                    {
                        element.IsChecked = false;
                    }
                }
            }
        }
        protected override void OnSourceInitialized(EventArgs a)
        {
            base.OnSourceInitialized(a);
            try
            {
                // Restores the layout that Window_Closing stored; if the stored string is missing
                // or unreadable, the exception is swallowed and the layout defined in XAML stays.
                var layoutSerializer = new XmlLayoutSerializer(DockingManager);
                using (var reader = new System.IO.StringReader(AlveMex.Designer.Properties.Settings.Default.DockingLayout))
                    layoutSerializer.Deserialize(reader);
            }
            catch
            {

            }
            WindowPlacement.ApplyPlacement(this, AlveMex.Designer.Properties.Settings.Default.MainWindowPlacement);
        }
        private void Window_Closing(object a, CancelEventArgs e)
        {
            // The view model decides whether the window may close; settings are written only on
            // true, and on false the close is cancelled and nothing is saved.
            if (ViewModel().Close(false))
            {
                RecentFileList.SaveSettings();
                // Recent files, placement and docking layout all go into Settings.Default before
                // the single Save call, so a failure in layout serialization still lets the others
                // be saved.
                AlveMex.Designer.Properties.Settings.Default.MainWindowPlacement = WindowPlacement.GetPlacement(this);
                try
                {
                    var layoutSerializer = new XmlLayoutSerializer(DockingManager);
                    using (var writer = new System.IO.StringWriter())
                    {
                        layoutSerializer.Serialize(writer);
                        AlveMex.Designer.Properties.Settings.Default.DockingLayout = writer.ToString();
                    }
                }
                catch
                {

                }
                AlveMex.Designer.Properties.Settings.Default.Save();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void Window_Loaded(object a, RoutedEventArgs e)
        {
            // The recent-file list is loaded here and saved again in Window_Closing.
            RecentFileList.LoadFromSettings();
            Xamarin.Essentials.AppInfo.WPFVersion = "3.0.0.0";
            // AUTOLOAD_PROJECT is read from application-wide properties; when present, its string
            // value is loaded as a file path once the window has loaded.
            if (Application.Current.Properties["AUTOLOAD_PROJECT"] != null)
            {
                var p = Application.Current.Properties["AUTOLOAD_PROJECT"].ToString();
                ViewModel().LoadFile(p);
            }

        }

        private void AlveMex_Click(object a, RoutedEventArgs e)
        {
            AboutDialog dlg = new AboutDialog();
            dlg.ShowDialog();
        }

        private void Window_PreviewGotKeyboardFocus(object a, KeyboardFocusChangedEventArgs e)
        {
            // Runs only in design mode and only when focus moves to a FrameworkElement; the
            // assembly of the element or of its DataContext picks one of the branches below.
            if (e.OriginalSource is FrameworkElement f && ViewModel().DesignMode)
            {
                if (f is DragTreeViewItem)
                {
                    var dtvi = f as DragTreeViewItem;
                    // Tree items whose data comes from the PageGroup assembly become the selected
                    // object directly. Other tree items in the designer outline select the root
                    // and mark XAML as focused; items in any other tree clear the selection.
                    if (dtvi.DataContext.GetType().Assembly == typeof(PageGroup).Assembly)
                    {
                        ViewModel().SetSelectedObject(f.DataContext);
                    }
                    else
                    {
                        Outline ol = ContentHost.Content as Outline;
                        if (dtvi.ParentTree == ol.OutlineTreeView)
                        {
                            DesignerHost.SelectRootIfNotSelected();
                            ViewModel().SetXamlIsFocused(true);
                        }
                        else
                        {
                            ViewModel().ResetSelectedObject();
                        }
                    }
                }

                else if (f.GetType().Assembly == typeof(PropertyGridView).Assembly)
                {
                    // Focus moving into any element from the property grid assembly marks XAML as
                    // focused.
                    ViewModel().SetXamlIsFocused(true);

                }
                else if (!(f is ComboBoxItem))
                {
                    var obj = f.DataContext;
                    if (obj != null && obj.GetType().Assembly == typeof(DesignerSettings).Assembly)
                    {
                        ViewModel().SetSelectedObject(obj);
                    }
                }
            }
        }

        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                // Initialization starts once content has rendered; because the handler is async
                // void, failures are caught here, and any exception ends in the same error message
                // box.
                await SourceHelpers.InitializeAsync();
            }
            catch
            {
                MessageBox.Show(this,
                    "A Fatal error ocurred loading the Application",
                    "Fatal Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ProjectSettings_Click(object a, RoutedEventArgs e)
        {
            bool? dlgResult = false;
            // The dialog edits copies of three values; they are written back to the project and
            // view model only when the dialog returns true, so cancelling leaves them unchanged.
            var data = new ProjectSettingsModel(ViewModel());
            data.SettingsPassword = ViewModel().Project.SettingsPassword;
            data.HideToasts = ViewModel().Project.HideToasts;
            data.IsLegacy = ViewModel().IsLegacy;

            EditorDialog dialog = new EditorDialog(data, null)
            {
                Title = "Properties...",
                Owner = Application.Current.MainWindow
            };
            dlgResult = dialog.ShowEditor(new string[0]);
            if (dlgResult == true)
            {
                ViewModel().Project.SettingsPassword = data.SettingsPassword;
                ViewModel().Project.HideToasts = data.HideToasts;
                ViewModel().IsLegacy = data.IsLegacy;
            }
        }

        private void LayoutDefault_Click(object a, RoutedEventArgs e)
        {
            try
            {
                var layoutSerializer = new XmlLayoutSerializer(DockingManager);
                // Loads the default layout from settings; unlike OnSourceInitialized, a failure
                // here is shown to the user as a message box.
                using (var reader = new System.IO.StringReader(AlveMex.Designer.Properties.Settings.Default.DefaultDockingLayout))
                    layoutSerializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void FileOpen(object a, string path)
        {
            // Closes the current file with Close(true) and ignores its result, hides the backstage
            // panel, then loads the chosen path.
            ViewModel().Close(true);
            BackstagePanel.IsOpen = false;
            ViewModel().LoadFile(path);
        }


    }
}
