// Stand-in for Fluent.Ribbon: the ribbon window, tabs, group boxes, buttons and backstage built on the plain WPF controls they resemble.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// A tab control of RibbonTabItems; the Menu (the backstage button) has a place of its own left of the
    /// tab headers, and the backstage's panel one over the selected tab's groups.
    /// </summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            nameof(Menu), typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null));

        public Ribbon()
        {
            Template = CreateTemplate();
        }

        public UIElement Menu
        {
            get => (UIElement)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }

        /// <summary>A tab control's template (the HeaderPanel of the tab headers, the selected content) with the menu's and the backstage panel's places.</summary>
        static ControlTemplate CreateTemplate()
        {
            var menu = new FrameworkElementFactory(typeof(ContentPresenter));
            menu.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(MenuProperty));
            var headers = new FrameworkElementFactory(typeof(TabPanel), "HeaderPanel");
            headers.SetValue(Panel.IsItemsHostProperty, true);
            var top = new FrameworkElementFactory(typeof(DockPanel));
            top.SetValue(DockPanel.DockProperty, Dock.Top);
            top.AppendChild(menu);
            top.AppendChild(headers);
            var selected = new FrameworkElementFactory(typeof(ContentPresenter), "PART_SelectedContentHost");
            selected.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(SelectedContentProperty));
            selected.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(SelectedContentTemplateProperty));
            var backstage = new FrameworkElementFactory(typeof(ContentPresenter));
            backstage.SetBinding(ContentPresenter.ContentProperty, new Binding("Menu.Panel") { RelativeSource = RelativeSource.TemplatedParent });
            var content = new FrameworkElementFactory(typeof(Grid));
            content.AppendChild(selected);
            content.AppendChild(backstage);
            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(top);
            root.AppendChild(content);
            return new ControlTemplate(typeof(Ribbon)) { VisualTree = root };
        }
    }

    /// <summary>A ribbon tab: its group boxes side by side.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Groups = new System.Collections.ObjectModel.ObservableCollection<RibbonGroupBox>();
            Groups.CollectionChanged += (s, e) =>
            {
                panel.Children.Clear();
                foreach (var group in Groups)
                    panel.Children.Add(group);
            };
            Content = panel;
        }

        public System.Collections.ObjectModel.ObservableCollection<RibbonGroupBox> Groups { get; }
    }

    public class RibbonGroupBox : HeaderedItemsControl
    {
    }

    /// <summary>
    /// The backstage: a toggle button whose content is shown in its Panel (placed by the ribbon) while IsOpen
    /// is true; a ribbon button clicked in the panel closes it.
    /// </summary>
    [ContentProperty(nameof(Child))]
    public class Backstage : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Backstage), new PropertyMetadata(false, (d, e) => ((Backstage)d).OnIsOpenChanged((bool)e.NewValue)));

        public Backstage()
        {
            Content = "File";
            Panel = new Border { Background = SystemColors.WindowBrush, Visibility = Visibility.Collapsed };
            Panel.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource is Button)
                    IsOpen = false;
            }));
        }

        public Border Panel { get; }

        public UIElement Child
        {
            get => Panel.Child;
            set => Panel.Child = value;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        void OnIsOpenChanged(bool isOpen)
        {
            IsChecked = isOpen;
            Panel.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsOpen = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsOpen = false;
        }
    }

    /// <summary>The backstage's tabs and buttons in one list down the left; a button is its own item and shows its own content.</summary>
    public class BackstageTabControl : TabControl
    {
        public BackstageTabControl()
        {
            TabStripPlacement = Dock.Left;
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is UIElement;
    }

    public class BackstageTabItem : TabItem
    {
    }

    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = HeaderHelper.Register(typeof(Button));

        public static readonly DependencyProperty SizeDefinitionProperty = DependencyProperty.Register(
            nameof(SizeDefinition), typeof(string), typeof(Button), new PropertyMetadata("Large"));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string SizeDefinition
        {
            get => (string)GetValue(SizeDefinitionProperty);
            set => SetValue(SizeDefinitionProperty, value);
        }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = HeaderHelper.Register(typeof(ToggleButton));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    public class CheckBox : System.Windows.Controls.CheckBox
    {
        public static readonly DependencyProperty HeaderProperty = HeaderHelper.Register(typeof(CheckBox));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }

    /// <summary>A button whose items drop down as a menu.</summary>
    public class DropDownButton : System.Windows.Controls.MenuItem
    {
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    static class HeaderHelper
    {
        /// <summary>The header of a ribbon button is what the button shows.</summary>
        public static DependencyProperty Register(System.Type owner) => DependencyProperty.Register(
            "Header", typeof(object), owner, new PropertyMetadata(null, (d, e) => ((ContentControl)d).Content = e.NewValue));
    }
}
