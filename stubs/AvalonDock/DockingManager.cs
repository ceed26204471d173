// Stand-in for AvalonDock (Xceed.Wpf.AvalonDock): lays the layout model out as grids with splitters and tab controls; the bottom anchor side sits below.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    [ContentProperty(nameof(Layout))]
    public class DockingManager : ContentControl
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            nameof(Layout), typeof(LayoutRoot), typeof(DockingManager), new PropertyMetadata(null, (d, e) => ((DockingManager)d).Rebuild()));

        public LayoutRoot Layout
        {
            get => (LayoutRoot)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        /// <summary>Each laid-out group with the grid that holds its children.</summary>
        internal readonly System.Collections.Generic.Dictionary<LayoutElement, Grid> Grids = new System.Collections.Generic.Dictionary<LayoutElement, Grid>();

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Rebuild();
        }

        /// <summary>Lays the model out again, e.g. after the serializer changed sizes.</summary>
        public void Rebuild()
        {
            Grids.Clear();
            foreach (var content in AllContents())
                if (content.Content is FrameworkElement fe && fe.Parent is ContentControl holder)
                    holder.Content = null;
            var dock = new DockPanel();
            if (Layout?.BottomSide != null)
            {
                var bottom = Build(Layout.BottomSide.Children.SelectMany(g => g.Children));
                DockPanel.SetDock(bottom, Dock.Bottom);
                dock.Children.Add(bottom);
            }
            if (Layout?.RootPanel != null)
                dock.Children.Add(Build(Layout.RootPanel));
            Content = dock;
        }

        internal System.Collections.Generic.IEnumerable<LayoutContent> AllContents() => Walk(Layout?.RootPanel).OfType<LayoutContent>()
            .Concat(Layout?.BottomSide?.Children.SelectMany(g => g.Children) ?? Enumerable.Empty<LayoutContent>());

        static System.Collections.Generic.IEnumerable<LayoutElement> Walk(LayoutElement element)
        {
            if (element == null)
                yield break;
            yield return element;
            if (element is LayoutPanel p)
                foreach (var c in p.Children.SelectMany(Walk)) yield return c;
            else if (element is LayoutAnchorablePaneGroup g)
                foreach (var c in g.Children.SelectMany(Walk)) yield return c;
            else if (element is LayoutAnchorablePane ap)
                foreach (var c in ap.Children) yield return c;
            else if (element is LayoutDocumentPane dp)
                foreach (var c in dp.Children) yield return c;
        }

        UIElement Build(LayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel panel:
                    return BuildGroup(panel, panel.Orientation, panel.Children.Cast<LayoutElement>().ToList());
                case LayoutAnchorablePaneGroup group:
                    return BuildGroup(group, group.Orientation, group.Children.Cast<LayoutElement>().ToList());
                case LayoutAnchorablePane pane:
                    return Build(pane.Children);
                case LayoutDocumentPane pane:
                    return Build(pane.Children);
            }
            return new Grid();
        }

        TabControl Build(System.Collections.Generic.IEnumerable<LayoutContent> contents)
        {
            var tabs = new TabControl();
            foreach (var content in contents)
                tabs.Items.Add(new TabItem { Header = content.Title, Content = content.Content, Tag = content });
            return tabs;
        }

        Grid BuildGroup(LayoutElement group, Orientation orientation, System.Collections.Generic.List<LayoutElement> children)
        {
            var grid = new Grid();
            Grids[group] = grid;
            for (var i = 0; i < children.Count; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter { ResizeBehavior = GridResizeBehavior.PreviousAndNext, HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Stretch };
                    Add(grid, orientation, splitter, new GridLength(4));
                }
                Add(grid, orientation, Build(children[i]), GetSize(children[i], orientation));
            }
            return grid;
        }

        static void Add(Grid grid, Orientation orientation, UIElement child, GridLength size)
        {
            if (orientation == Orientation.Horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                Grid.SetColumn(child, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
                Grid.SetRow(child, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(child);
        }

        internal static GridLength GetSize(LayoutElement element, Orientation parentOrientation)
        {
            var width = (GridLength?)element.GetType().GetProperty("DockWidth")?.GetValue(element) ?? new GridLength(1, GridUnitType.Star);
            var height = (GridLength?)element.GetType().GetProperty("DockHeight")?.GetValue(element) ?? new GridLength(1, GridUnitType.Star);
            return parentOrientation == Orientation.Horizontal ? width : height;
        }
    }
}
