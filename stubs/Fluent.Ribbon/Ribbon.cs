// Stand-in for Fluent.Ribbon: the ribbon window, tabs, group boxes, buttons and backstage built on the plain WPF controls they resemble.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>A tab control of RibbonTabItems; the Menu (the backstage) is shown above the tabs.</summary>
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(
            nameof(Menu), typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null));

        public UIElement Menu
        {
            get => (UIElement)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Menu is FrameworkElement menu && menu.Parent == null && GetTemplateChild("HeaderPanel") is Panel header)
                header.Children.Insert(0, menu);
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

    /// <summary>The backstage: its content is shown while IsOpen is true.</summary>
    [ContentProperty(nameof(Content))]
    public class Backstage : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Backstage), new PropertyMetadata(false, (d, e) => ((Backstage)d).IsChecked = (bool)e.NewValue));

        readonly Window window = new Window { Title = "File", Width = 800, Height = 600 };

        public Backstage()
        {
            base.Content = "File";
            Checked += (s, e) => IsOpen = true;
            Unchecked += (s, e) => IsOpen = false;
            window.Closing += (s, e) => { e.Cancel = true; IsOpen = false; };
            // The real backstage sits in the ribbon window's tree and shares its data context.
            window.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
        }

        public new object Content
        {
            get => window.Content;
            set => window.Content = value;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            window.Owner = Window.GetWindow(this);
            window.Show();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            window.Hide();
        }
    }

    public class BackstageTabControl : TabControl
    {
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
