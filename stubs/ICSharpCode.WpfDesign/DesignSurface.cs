// Stand-in for ICSharpCode.WpfDesign.Designer (surface and services): shows the loaded root component, selects what is clicked, places components with the create tool, moves them on a canvas by dragging, and copies, cuts, pastes and deletes as XAML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.Extensions;
using ICSharpCode.WpfDesign.XamlDom;

namespace ICSharpCode.WpfDesign.Designer
{
    public class DesignSurface : ContentControl
    {
        const string ClipboardFormat = "ICSharpCode.WpfDesign.Xaml";

        public DesignSurface()
        {
            Focusable = true;
            this.AddCommandHandler(ApplicationCommands.Delete, Delete, CanCopyOrCut);
            this.AddCommandHandler(ApplicationCommands.Copy, Copy, CanCopyOrCut);
            this.AddCommandHandler(ApplicationCommands.Cut, Cut, CanCopyOrCut);
            this.AddCommandHandler(ApplicationCommands.Paste, Paste, CanPaste);
            this.AddCommandHandler(ApplicationCommands.Undo, () => Undo.Undo(), () => Undo?.CanUndo == true);
            this.AddCommandHandler(ApplicationCommands.Redo, () => Undo.Redo(), () => Undo?.CanRedo == true);
        }

        public DesignContext DesignContext { get; private set; }

        UndoService Undo => DesignContext?.Services.GetService<UndoService>();

        public void LoadDesigner(XmlReader xamlReader, XamlLoadSettings loadSettings)
        {
            UnloadDesigner();
            foreach (var assembly in loadSettings.DesignerAssemblies)
                DefaultInitializer.RegisterAssembly(assembly);
            var context = new XamlDesignContext(XamlParser.Parse(xamlReader, loadSettings), loadSettings);
            DesignContext = context;
            Content = new Border { Child = context.RootItem.View, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
        }

        public void SaveDesigner(XmlWriter writer)
        {
            XamlWriter.Save(DesignContext.RootItem.Component, writer);
        }

        public void UnloadDesigner()
        {
            if (Content is Border border)
                border.Child = null;
            Content = null;
            DesignContext = null;
        }

        /// <summary>Selects the topmost component under the pointer, or places a component there when the create tool is active.</summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (DesignContext == null)
                return;
            Focus();
            var item = FindItem(e.OriginalSource as DependencyObject) ?? DesignContext.RootItem;
            var tools = DesignContext.Services.Tool;
            if (tools.CurrentTool is CreateComponentTool create)
            {
                var container = item.ContentProperty != null ? item : item.Parent ?? DesignContext.RootItem;
                var created = CreateComponentTool.AddItemWithDefaultSize(container, create.ComponentType, new Size(double.NaN, double.NaN));
                if (created?.View != null && container.View is Canvas canvas)
                {
                    var position = e.GetPosition(canvas);
                    created.Properties.GetAttachedProperty(Canvas.LeftProperty).SetValue(position.X);
                    created.Properties.GetAttachedProperty(Canvas.TopProperty).SetValue(position.Y);
                }
                tools.CurrentTool = tools.PointerTool;
                if (created != null)
                    item = created;
            }
            DesignContext.Services.Selection.SetSelectedComponents(new[] { item });
            // A component on a canvas is moved by dragging it.
            if (item.Parent?.View is Canvas parentCanvas && item.View != null)
            {
                dragItem = item;
                dragStart = e.GetPosition(parentCanvas);
                dragLeft = double.IsNaN(Canvas.GetLeft(item.View)) ? 0 : Canvas.GetLeft(item.View);
                dragTop = double.IsNaN(Canvas.GetTop(item.View)) ? 0 : Canvas.GetTop(item.View);
                dragMoved = false;
                CaptureMouse();
            }
            e.Handled = true;
        }

        DesignItem dragItem;
        Point dragStart;
        double dragLeft, dragTop;
        bool dragMoved;

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (dragItem == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var position = e.GetPosition((Canvas)dragItem.Parent.View);
            dragMoved = true;
            Canvas.SetLeft(dragItem.View, dragLeft + position.X - dragStart.X);
            Canvas.SetTop(dragItem.View, dragTop + position.Y - dragStart.Y);
        }

        /// <summary>The move ends as one change of Canvas.Left and Canvas.Top, which can be undone.</summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (dragItem == null)
                return;
            var item = dragItem;
            dragItem = null;
            ReleaseMouseCapture();
            if (!dragMoved)
                return;
            double left = Canvas.GetLeft(item.View), top = Canvas.GetTop(item.View);
            Canvas.SetLeft(item.View, dragLeft);
            Canvas.SetTop(item.View, dragTop);
            item.Properties.GetAttachedProperty(Canvas.LeftProperty).SetValue(left);
            item.Properties.GetAttachedProperty(Canvas.TopProperty).SetValue(top);
        }

        DesignItem FindItem(DependencyObject element)
        {
            var components = DesignContext.Services.Component;
            for (; element != null && element != this; element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                var item = components.GetDesignItem(element);
                if (item != null)
                    return item;
            }
            return null;
        }

        IEnumerable<DesignItem> SelectedNonRoot()
            => DesignContext?.Services.Selection.SelectedItems.Where(i => i != DesignContext.RootItem && i.ParentProperty != null) ?? Enumerable.Empty<DesignItem>();

        public bool CanCopyOrCut() => SelectedNonRoot().Any();

        public void Copy()
        {
            var items = SelectedNonRoot().ToList();
            if (items.Count == 0)
                return;
            var xaml = "<Items xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">"
                + string.Concat(items.Select(i => XamlWriter.Save(i.Component))) + "</Items>";
            Clipboard.SetData(ClipboardFormat, xaml);
        }

        public void Cut()
        {
            Copy();
            Delete();
        }

        public void Delete()
        {
            foreach (var item in SelectedNonRoot().ToList())
            {
                if (item.ParentProperty.IsCollection)
                    item.ParentProperty.CollectionElements.Remove(item);
                else
                    item.ParentProperty.Reset();
            }
            DesignContext.Services.Selection.SetSelectedComponents(new[] { DesignContext.RootItem });
        }

        public bool CanPaste() => DesignContext != null && Clipboard.ContainsData(ClipboardFormat);

        /// <summary>Pasted components go into the content of the selected item, or of the root.</summary>
        public void Paste()
        {
            if (!(Clipboard.GetData(ClipboardFormat) is string xaml))
                return;
            var target = DesignContext.Services.Selection.PrimarySelection ?? DesignContext.RootItem;
            if (target.ContentProperty == null)
                target = target.Parent ?? DesignContext.RootItem;
            var content = target.ContentProperty;
            var root = ((XamlDesignItem)DesignContext.RootItem).XamlObject;
            var pasted = new List<DesignItem>();
            foreach (var element in XElementsOf(xaml))
            {
                var components = (XamlComponentService)DesignContext.Services.Component;
                var item = components.RegisterXamlComponentRecursive(XamlParser.ParseSnippet(root, element, null));
                if (content.IsCollection)
                    content.CollectionElements.Add(item);
                else
                    content.SetValue(item);
                pasted.Add(item);
            }
            DesignContext.Services.Selection.SetSelectedComponents(pasted);
        }

        static IEnumerable<string> XElementsOf(string xaml)
            => System.Xml.Linq.XElement.Parse(xaml).Elements().Select(e => e.ToString());
    }

    public static class ExtensionMethods
    {
        /// <summary>Binds a command on the element to an action, optionally with a can-execute test.</summary>
        public static void AddCommandHandler(this UIElement element, ICommand command, Action execute, Func<bool> canExecute = null)
        {
            var binding = new CommandBinding(command, (s, e) => execute());
            if (canExecute != null)
                binding.CanExecute += (s, e) => e.CanExecute = canExecute();
            element.CommandBindings.Add(binding);
        }
    }
}

namespace ICSharpCode.WpfDesign.Designer.Services
{
    public class PointerTool : ITool
    {
        public static readonly PointerTool Instance = new PointerTool();
    }

    public class CreateComponentTool : ITool
    {
        public CreateComponentTool(Type componentType)
        {
            ComponentType = componentType;
        }

        public Type ComponentType { get; }

        /// <summary>Creates a component, applies the registered defaults and initializers and adds it to the container's content. NaN sizes keep the component's own size.</summary>
        public static DesignItem AddItemWithDefaultSize(DesignItem container, Type componentType, Size size)
        {
            var content = container.ContentProperty;
            if (content == null)
                return null;
            var item = container.Services.Component.RegisterComponentForDesigner(Activator.CreateInstance(componentType));
            DefaultPropertyValues.Apply(item);
            DefaultInitializer.InitializeAll(item);
            if (!double.IsNaN(size.Width))
                item.Properties.GetProperty(FrameworkElement.WidthProperty).SetValue(size.Width);
            if (!double.IsNaN(size.Height))
                item.Properties.GetProperty(FrameworkElement.HeightProperty).SetValue(size.Height);
            if (content.IsCollection)
                content.CollectionElements.Add(item);
            else
                content.SetValue(item);
            return item;
        }
    }

    public class ToolService : IToolService
    {
        ITool current = Services.PointerTool.Instance;

        public event EventHandler CurrentToolChanged;

        public ITool PointerTool => Services.PointerTool.Instance;

        public ITool CurrentTool
        {
            get => current;
            set
            {
                current = value ?? PointerTool;
                CurrentToolChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class SelectionService : ISelectionService
    {
        List<DesignItem> selected = new List<DesignItem>();

        public event EventHandler<DesignItemCollectionEventArgs> SelectionChanged;

        public ICollection<DesignItem> SelectedItems => selected.AsReadOnly();

        public DesignItem PrimarySelection => selected.FirstOrDefault();

        public void SetSelectedComponents(ICollection<DesignItem> components)
        {
            selected = components?.Where(c => c != null).ToList() ?? new List<DesignItem>();
            SelectionChanged?.Invoke(this, new DesignItemCollectionEventArgs(SelectedItems));
        }
    }

    /// <summary>Each change made through design items is one step that can be undone and redone.</summary>
    public class UndoService
    {
        readonly Stack<(Action Undo, Action Redo)> undo = new Stack<(Action, Action)>();
        readonly Stack<(Action Undo, Action Redo)> redo = new Stack<(Action, Action)>();
        bool replaying;

        public event EventHandler UndoStackChanged;

        public bool CanUndo => undo.Count > 0;

        public bool CanRedo => redo.Count > 0;

        internal void Record(Action undoAction, Action redoAction)
        {
            if (replaying)
                return;
            undo.Push((undoAction, redoAction));
            redo.Clear();
            UndoStackChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Undo() => Replay(undo, redo, s => s.Undo);

        public void Redo() => Replay(redo, undo, s => s.Redo);

        void Replay(Stack<(Action Undo, Action Redo)> from, Stack<(Action Undo, Action Redo)> to, Func<(Action Undo, Action Redo), Action> pick)
        {
            if (from.Count == 0)
                return;
            var step = from.Pop();
            replaying = true;
            try
            {
                pick(step)();
            }
            finally
            {
                replaying = false;
            }
            to.Push(step);
            UndoStackChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The designer's options; the stand-in has none to set.</summary>
    public class OptionService
    {
    }
}

namespace ICSharpCode.WpfDesign.Designer.Xaml
{
    public class XamlLoadSettings : XamlParserSettings
    {
        public IList<Assembly> DesignerAssemblies { get; } = new List<Assembly>();
    }

    public class XamlDesignItem : DesignItem
    {
        internal XamlDesignItem(XamlObject xamlObject, DesignContext context) : base(xamlObject.Instance, context)
        {
            XamlObject = xamlObject;
        }

        public XamlObject XamlObject { get; }
    }

    public class XamlComponentService : IComponentService
    {
        readonly DesignContext context;
        readonly XamlDocument document;
        readonly Dictionary<object, DesignItem> items = new Dictionary<object, DesignItem>(ReferenceEqualityComparer.Instance);

        public XamlComponentService(DesignContext context, XamlDocument document)
        {
            this.context = context;
            this.document = document;
        }

        public DesignItem GetDesignItem(object component)
            => component != null && items.TryGetValue(component, out var item) ? item : null;

        public DesignItem RegisterComponentForDesigner(object component)
            => GetDesignItem(component) ?? RegisterXamlComponentRecursive(new XamlObject(document, document.RootElement, component));

        public XamlDesignItem RegisterXamlComponentRecursive(XamlObject xamlObject)
        {
            if (GetDesignItem(xamlObject.Instance) is XamlDesignItem known)
                return known;
            var item = new XamlDesignItem(xamlObject, context);
            items[xamlObject.Instance] = item;
            // Components held in the content (and its collection) are registered with their parent now, so clicks on them find their item.
            var content = item.ContentProperty;
            if (content != null && content.IsCollection)
                _ = content.CollectionElements.Count;
            else if (content?.ValueOnInstance is DependencyObject child)
                RegisterXamlComponentRecursive(new XamlObject(document, xamlObject, child)).SetParent(item, content);
            return item;
        }
    }

    public class XamlDesignContext : DesignContext
    {
        public XamlDesignContext(XamlDocument document, XamlLoadSettings settings)
        {
            Document = document;
            var components = new XamlComponentService(this, document);
            Services.AddService(typeof(IComponentService), components);
            Services.AddService(typeof(ISelectionService), new SelectionService());
            Services.AddService(typeof(IToolService), new ToolService());
            Services.AddService(typeof(UndoService), new UndoService());
            Services.AddService(typeof(OptionService), new OptionService());
            RootItem = components.RegisterXamlComponentRecursive(document.RootElement);
        }

        public XamlDocument Document { get; }
    }
}

namespace ICSharpCode.WpfDesign.Designer.Extensions
{
    /// <summary>The rectangle drawn around the selected component; the brush is shared by all of them.</summary>
    public class SelectedElementRectangleExtension
    {
        public static SolidColorBrush Brush { get; } = new SolidColorBrush(Colors.DodgerBlue);
    }
}
