// Stand-in for AvalonDock (Xceed.Wpf.AvalonDock.Layout): the layout model (panels, panes, anchorables, documents) that DockingManager lays out.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/avalondock", "Xceed.Wpf.AvalonDock.Layout")]

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutElement : DependencyObject
    {
    }

    public abstract class LayoutGroup<T> : LayoutElement where T : LayoutElement
    {
        public ObservableCollection<T> Children { get; } = new ObservableCollection<T>();

        public Orientation Orientation { get; set; }

        /// <summary>Width (horizontal parent) or height (vertical parent) of this group; Star fills the rest.</summary>
        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);

        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    [ContentProperty(nameof(Children))]
    public class LayoutPanel : LayoutGroup<LayoutElement>
    {
    }

    [ContentProperty(nameof(Children))]
    public class LayoutAnchorablePaneGroup : LayoutGroup<LayoutAnchorablePane>
    {
    }

    [ContentProperty(nameof(Children))]
    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
    }

    [ContentProperty(nameof(Children))]
    public class LayoutDocumentPane : LayoutGroup<LayoutDocument>
    {
    }

    [ContentProperty(nameof(Children))]
    public class LayoutAnchorGroup : LayoutGroup<LayoutAnchorable>
    {
    }

    [ContentProperty(nameof(Children))]
    public class LayoutAnchorSide : LayoutElement
    {
        public ObservableCollection<LayoutAnchorGroup> Children { get; } = new ObservableCollection<LayoutAnchorGroup>();
    }

    [ContentProperty(nameof(Content))]
    public abstract class LayoutContent : LayoutElement
    {
        public string Title { get; set; }

        public string ContentId { get; set; }

        public object Content { get; set; }

        public bool CanClose { get; set; } = true;
    }

    public class LayoutAnchorable : LayoutContent
    {
    }

    public class LayoutDocument : LayoutContent
    {
    }

    [ContentProperty(nameof(RootPanel))]
    public class LayoutRoot : LayoutElement
    {
        public LayoutPanel RootPanel { get; set; }

        public LayoutAnchorSide BottomSide { get; set; }
    }
}
