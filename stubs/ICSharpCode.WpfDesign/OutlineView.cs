// Stand-in for ICSharpCode.WpfDesign.Designer.OutlineView: the outline tree of the design items and a tree view whose items can be dragged onto each other.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace ICSharpCode.WpfDesign.Designer.OutlineView
{
    public interface IOutlineNode
    {
        DesignItem DesignItem { get; }

        ObservableCollection<IOutlineNode> Children { get; }
    }

    /// <summary>A design item and the items of its content property.</summary>
    public class OutlineNode : IOutlineNode
    {
        OutlineNode(DesignItem designItem)
        {
            DesignItem = designItem;
            var content = designItem.ContentProperty;
            if (content != null && content.IsCollection)
            {
                foreach (var child in content.CollectionElements)
                    Children.Add(Create(child));
                if (content.CollectionElements is System.Collections.Specialized.INotifyCollectionChanged changes)
                    changes.CollectionChanged += (s, e) =>
                    {
                        Children.Clear();
                        foreach (var child in content.CollectionElements)
                            Children.Add(Create(child));
                    };
            }
            else if (content?.Value != null)
                Children.Add(Create(content.Value));
        }

        public static IOutlineNode Create(DesignItem designItem) => new OutlineNode(designItem);

        public DesignItem DesignItem { get; }

        public ObservableCollection<IOutlineNode> Children { get; } = new ObservableCollection<IOutlineNode>();

        public string Name => DesignItem.Name ?? DesignItem.ComponentType.Name;

        public override string ToString() => Name;
    }

    /// <summary>Shows the node tree; selecting a node selects its design item.</summary>
    public class Outline : ContentControl
    {
        public static readonly DependencyProperty RootProperty = DependencyProperty.Register(
            nameof(Root), typeof(IOutlineNode), typeof(Outline), new PropertyMetadata(null, (d, e) => ((Outline)d).OnRootChanged()));

        public Outline()
        {
            OutlineTreeView = new OutlineTreeView();
            var template = new HierarchicalDataTemplate { ItemsSource = new Binding(nameof(IOutlineNode.Children)) };
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(OutlineNode.Name)));
            template.VisualTree = text;
            OutlineTreeView.ItemTemplate = template;
            OutlineTreeView.SelectedItemChanged += (s, e) =>
            {
                if (e.NewValue is IOutlineNode node)
                    node.DesignItem.Services?.Selection?.SetSelectedComponents(new[] { node.DesignItem });
            };
            Content = OutlineTreeView;
        }

        public IOutlineNode Root
        {
            get => (IOutlineNode)GetValue(RootProperty);
            set => SetValue(RootProperty, value);
        }

        public DragTreeView OutlineTreeView { get; }

        void OnRootChanged() => OutlineTreeView.ItemsSource = Root == null ? null : new[] { Root };
    }

    /// <summary>Moves a dragged node into the content collection of the node it is dropped on.</summary>
    public class OutlineTreeView : DragTreeView
    {
        protected override bool CanInsert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            var content = (target.DataContext as IOutlineNode)?.DesignItem.ContentProperty;
            return content != null && content.IsCollection && items.All(i => i != target && i.DataContext is IOutlineNode);
        }

        protected override void Insert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
            var elements = ((IOutlineNode)target.DataContext).DesignItem.ContentProperty.CollectionElements;
            foreach (var item in items)
            {
                var designItem = ((IOutlineNode)item.DataContext).DesignItem;
                designItem.ParentProperty?.CollectionElements.Remove(designItem);
                var index = after == null ? 0 : elements.IndexOf(((IOutlineNode)after.DataContext).DesignItem) + 1;
                elements.Insert(index, designItem);
            }
        }
    }

    /// <summary>A tree view whose items can be dragged onto another item; Ctrl copies.</summary>
    public class DragTreeView : TreeView
    {
        Point dragStart;
        DragTreeViewItem dragItem;

        protected override DependencyObject GetContainerForItemOverride() => new DragTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is DragTreeViewItem;

        public DragTreeView()
        {
            AllowDrop = true;
        }

        /// <summary>The selected items (the selected item of the tree, or none).</summary>
        public System.Collections.ObjectModel.ObservableCollection<DragTreeViewItem> Selection { get; } = new System.Collections.ObjectModel.ObservableCollection<DragTreeViewItem>();

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            Selection.Clear();
            var item = SelectedItem as DragTreeViewItem ?? ItemOf(e.OriginalSource as DependencyObject);
            if (item != null && item.IsSelected)
                Selection.Add(item);
            base.OnSelectedItemChanged(e);
        }

        protected virtual bool CanInsert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy) => true;

        protected virtual void Insert(DragTreeViewItem target, DragTreeViewItem[] items, DragTreeViewItem after, bool copy)
        {
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
            dragItem = ItemOf(e.OriginalSource as DependencyObject);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed || dragItem == null)
                return;
            var delta = e.GetPosition(this) - dragStart;
            if (System.Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && System.Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            var item = dragItem;
            dragItem = null;
            DragDrop.DoDragDrop(this, new DataObject(typeof(DragTreeViewItem), item), DragDropEffects.Move | DragDropEffects.Copy);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = Accept(e) != null ? (Copy(e) ? DragDropEffects.Copy : DragDropEffects.Move) : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var target = Accept(e);
            if (target != null)
                Insert(target, new[] { (DragTreeViewItem)e.Data.GetData(typeof(DragTreeViewItem)) }, null, Copy(e));
            e.Handled = true;
        }

        static bool Copy(DragEventArgs e) => (e.KeyStates & DragDropKeyStates.ControlKey) != 0;

        DragTreeViewItem Accept(DragEventArgs e)
        {
            var target = ItemOf(e.OriginalSource as DependencyObject);
            var source = e.Data.GetData(typeof(DragTreeViewItem)) as DragTreeViewItem;
            return target != null && source != null && CanInsert(target, new[] { source }, null, Copy(e)) ? target : null;
        }

        static DragTreeViewItem ItemOf(DependencyObject element)
        {
            while (element != null && !(element is DragTreeViewItem))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as DragTreeViewItem;
        }
    }

    public class DragTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new DragTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is DragTreeViewItem;

        /// <summary>The drag tree view this item belongs to.</summary>
        public DragTreeView ParentTree
        {
            get
            {
                DependencyObject element = this;
                while (element != null && !(element is DragTreeView))
                    element = ItemsControl.ItemsControlFromItemContainer(element) ?? VisualTreeHelper.GetParent(element);
                return element as DragTreeView;
            }
        }
    }
}
