// Stand-in for AvalonDock (Xceed.Wpf.AvalonDock.Layout.Serialization): writes the pane sizes of the layout, keyed by position, and reads them back.
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        readonly DockingManager manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            this.manager = manager;
        }

        /// <summary>Each group element holds the sizes its children now have on screen.</summary>
        public void Serialize(TextWriter writer)
        {
            var root = new XElement("LayoutRoot");
            if (manager.Layout?.RootPanel != null)
                root.Add(Write(manager.Layout.RootPanel));
            root.Save(writer);
        }

        XElement Write(LayoutElement element)
        {
            var e = new XElement(element.GetType().Name);
            if (element is LayoutContent content)
            {
                e.SetAttributeValue("ContentId", content.ContentId);
                return e;
            }
            var children = Children(element);
            var orientation = Orientation(element);
            e.SetAttributeValue("Orientation", orientation);
            manager.Grids.TryGetValue(element, out var grid);
            for (var i = 0; i < children.Length; i++)
            {
                var child = Write(children[i]);
                var size = DockingManager.GetSize(children[i], orientation);
                if (grid != null)
                {
                    var index = i * 2;
                    size = orientation == System.Windows.Controls.Orientation.Horizontal
                        ? (index < grid.ColumnDefinitions.Count ? grid.ColumnDefinitions[index].Width : size)
                        : (index < grid.RowDefinitions.Count ? grid.RowDefinitions[index].Height : size);
                }
                child.SetAttributeValue("Size", new GridLengthConverter().ConvertToInvariantString(size));
                e.Add(child);
            }
            return e;
        }

        /// <summary>Sizes are applied where the stored element matches the element at that position; a layout of another shape throws.</summary>
        public void Deserialize(TextReader reader)
        {
            var root = XElement.Load(reader);
            var panel = root.Elements().FirstOrDefault();
            if (panel == null || manager.Layout?.RootPanel == null || panel.Name.LocalName != nameof(LayoutPanel))
                throw new InvalidDataException("The stored layout does not match the window's layout.");
            Read(panel, manager.Layout.RootPanel);
            manager.Rebuild();
        }

        void Read(XElement stored, LayoutElement element)
        {
            var children = Children(element);
            var storedChildren = stored.Elements().ToArray();
            if (storedChildren.Length != children.Length)
                throw new InvalidDataException("The stored layout does not match the window's layout.");
            var orientation = Orientation(element);
            for (var i = 0; i < children.Length; i++)
            {
                if (storedChildren[i].Name.LocalName != children[i].GetType().Name)
                    throw new InvalidDataException("The stored layout does not match the window's layout.");
                var size = (string)storedChildren[i].Attribute("Size");
                if (size != null)
                {
                    var property = children[i].GetType().GetProperty(orientation == System.Windows.Controls.Orientation.Horizontal ? "DockWidth" : "DockHeight");
                    property?.SetValue(children[i], (GridLength)new GridLengthConverter().ConvertFromInvariantString(size));
                }
                Read(storedChildren[i], children[i]);
            }
        }

        static LayoutElement[] Children(LayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel p: return p.Children.ToArray();
                case LayoutAnchorablePaneGroup g: return g.Children.Cast<LayoutElement>().ToArray();
                case LayoutAnchorablePane ap: return ap.Children.Cast<LayoutElement>().ToArray();
                case LayoutDocumentPane dp: return dp.Children.Cast<LayoutElement>().ToArray();
            }
            return new LayoutElement[0];
        }

        static Orientation Orientation(LayoutElement element)
            => (Orientation?)element.GetType().GetProperty("Orientation")?.GetValue(element) ?? System.Windows.Controls.Orientation.Horizontal;
    }
}
