// Stand-in for the ICSharpCode.WpfDesign property grid: the selected items' properties sorted into categories, each shown with the editor registered for it ([PropertyEditor], [TypeEditor]), a collection editor or a text box.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ICSharpCode.WpfDesign.PropertyGrid
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TypeEditorAttribute : Attribute
    {
        public TypeEditorAttribute(Type supportedPropertyType)
        {
            SupportedPropertyType = supportedPropertyType;
        }

        public Type SupportedPropertyType { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(Type propertyDeclaringType, string propertyName)
        {
            PropertyDeclaringType = propertyDeclaringType;
            PropertyName = propertyName;
        }

        public Type PropertyDeclaringType { get; }

        public string PropertyName { get; }
    }

    public class Category : INotifyPropertyChanged
    {
        bool isExpanded;

        public Category(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        public ObservableCollection<PropertyNode> Properties { get; } = new ObservableCollection<PropertyNode>();

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        public override string ToString() => Name;
    }

    /// <summary>One property of the selected items; Value writes to all of them.</summary>
    public class PropertyNode : INotifyPropertyChanged
    {
        FrameworkElement editor;

        public PropertyNode(DesignItemProperty[] properties, Category category)
        {
            Properties = properties;
            Category = category;
            foreach (var property in properties)
                property.ValueChanged += (s, e) =>
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DesignItemProperty[] Properties { get; }

        public DesignItemProperty FirstProperty => Properties[0];

        /// <summary>The design item of the value, when the value is an object.</summary>
        public DesignItem ValueItem => FirstProperty.Value;

        public string Name => FirstProperty.Name;

        public Category Category { get; }

        public object Value
        {
            get => FirstProperty.ValueOnInstance;
            set
            {
                foreach (var property in Properties)
                    property.SetValue(value);
            }
        }

        public FrameworkElement Editor
        {
            get
            {
                if (editor == null)
                {
                    editor = EditorManager.CreateEditor(FirstProperty);
                    editor.DataContext = this;
                }
                return editor;
            }
        }
    }

    public static class EditorManager
    {
        static readonly Dictionary<Type, Type> typeEditors = new Dictionary<Type, Type>();
        static readonly List<(PropertyEditorAttribute Attribute, Type Editor)> propertyEditors = new List<(PropertyEditorAttribute, Type)>();
        static Type defaultTextBoxEditorType;
        static Type defaultComboBoxEditorType;

        /// <summary>Takes the editors the assembly marks with [TypeEditor] and [PropertyEditor].</summary>
        public static void RegisterAssembly(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => typeof(FrameworkElement).IsAssignableFrom(t) && !t.IsAbstract))
            {
                foreach (var attribute in type.GetCustomAttributes<TypeEditorAttribute>())
                    typeEditors[attribute.SupportedPropertyType] = type;
                foreach (var attribute in type.GetCustomAttributes<PropertyEditorAttribute>())
                    propertyEditors.Add((attribute, type));
            }
        }

        public static void SetDefaultTextBoxEditorType(Type type) => defaultTextBoxEditorType = type;

        public static void SetDefaultComboBoxEditorType(Type type) => defaultComboBoxEditorType = type;

        /// <summary>A property editor for the property wins over a type editor for its type; an enum gets a combo box and anything else a text box.</summary>
        public static FrameworkElement CreateEditor(DesignItemProperty property)
        {
            // A collection no editor is registered for gets the collection editor.
            if (property.IsCollection && FindEditorType(property.DesignItem.ComponentType, property.ReturnType, property.Name) == null)
                return new Designer.PropertyGrid.CollectionEditor();
            return CreateEditor(property.DesignItem.ComponentType, property.ReturnType, property.Name);
        }

        /// <summary>The editor for a property of a plain object (the designer's property panel).</summary>
        public static FrameworkElement CreateEditor(object component, Type propertyType, string propertyName)
        {
            return CreateEditor(component?.GetType() ?? typeof(object), propertyType, propertyName);
        }

        static Type FindEditorType(Type componentType, Type returnType, string propertyName)
        {
            var editorType = propertyEditors.LastOrDefault(p => p.Attribute.PropertyName == propertyName && p.Attribute.PropertyDeclaringType.IsAssignableFrom(componentType)).Editor;
            if (editorType == null)
                typeEditors.TryGetValue(returnType, out editorType);
            if (editorType == null)
                editorType = typeEditors.FirstOrDefault(t => t.Key.IsAssignableFrom(returnType) && t.Key != typeof(object)).Value;
            return editorType;
        }

        static FrameworkElement CreateEditor(Type componentType, Type returnType, string propertyName)
        {
            var editorType = FindEditorType(componentType, returnType, propertyName);
            if (editorType != null)
                return (FrameworkElement)Activator.CreateInstance(editorType);
            if (returnType.IsEnum)
            {
                var combo = defaultComboBoxEditorType != null ? (ComboBox)Activator.CreateInstance(defaultComboBoxEditorType) : new ComboBox();
                combo.ItemsSource = Enum.GetValues(returnType);
                combo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(nameof(PropertyNode.Value)));
                return combo;
            }
            if (returnType == typeof(bool) || returnType == typeof(bool?))
            {
                var check = new CheckBox();
                check.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(PropertyNode.Value)));
                return check;
            }
            var text = defaultTextBoxEditorType != null ? (FrameworkElement)Activator.CreateInstance(defaultTextBoxEditorType) : new TextBox();
            if (text is TextBox textBox && BindingOperations.GetBinding(textBox, TextBox.TextProperty) == null)
                textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(PropertyNode.Value)) { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            return text;
        }
    }
}

namespace ICSharpCode.WpfDesign.Designer.PropertyGrid
{
    using ICSharpCode.WpfDesign.PropertyGrid;

    /// <summary>The property nodes of the selection, by category.</summary>
    public class PropertyGrid : INotifyPropertyChanged
    {
        IEnumerable<DesignItem> selectedItems;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Category> Categories { get; } = new ObservableCollection<Category>();

        /// <summary>The category of a property by name; null leaves it to the property's own category.</summary>
        public Func<string, Category> GetCustomCategory { get; set; }

        /// <summary>Which properties are shown; without it, the browsable ones.</summary>
        public Func<MemberDescriptor, bool> CustomFilter { get; set; }

        public DesignItem SingleItem => selectedItems?.Count() == 1 ? selectedItems.First() : null;

        public IEnumerable<DesignItem> SelectedItems
        {
            get => selectedItems;
            set
            {
                selectedItems = value?.ToList();
                Reload();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItems)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SingleItem)));
            }
        }

        /// <summary>Only properties all selected items have are shown.</summary>
        void Reload()
        {
            foreach (var category in Categories)
                category.Properties.Clear();
            var items = selectedItems?.ToList();
            if (items == null || items.Count == 0)
                return;
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(items[0].Component))
            {
                if (!(CustomFilter?.Invoke(descriptor) ?? descriptor.IsBrowsable))
                    continue;
                if (items.Any(i => TypeDescriptor.GetProperties(i.Component)[descriptor.Name] == null))
                    continue;
                var category = GetCustomCategory?.Invoke(descriptor.Name) ?? Categories.FirstOrDefault(c => c.Name == descriptor.Category);
                if (category == null)
                    Categories.Add(category = new Category(descriptor.Category) { IsExpanded = true });
                category.Properties.Add(new PropertyNode(items.Select(i => i.Properties[descriptor.Name]).ToArray(), category));
            }
        }
    }

    /// <summary>A tree of categories, each holding a row per property: the name and its editor. F1 asks for help.</summary>
    public class PropertyGridView : TreeView
    {
        public PropertyGridView()
        {
            PropertyGrid = new PropertyGrid();
            var row = new FrameworkElementFactory(typeof(DockPanel));
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding(nameof(PropertyNode.Name)));
            name.SetValue(FrameworkElement.WidthProperty, 120.0);
            row.AppendChild(name);
            var editor = new FrameworkElementFactory(typeof(ContentPresenter));
            editor.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(PropertyNode.Editor)));
            row.AppendChild(editor);
            var categoryHeader = new FrameworkElementFactory(typeof(TextBlock));
            categoryHeader.SetBinding(TextBlock.TextProperty, new Binding(nameof(Category.Name)));
            ItemTemplate = new HierarchicalDataTemplate(typeof(Category))
            {
                ItemsSource = new Binding(nameof(Category.Properties)),
                VisualTree = categoryHeader,
                ItemTemplate = new DataTemplate(typeof(PropertyNode)) { VisualTree = row },
            };
            var categoryStyle = new Style(typeof(TreeViewItem));
            categoryStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding(nameof(Category.IsExpanded)) { Mode = BindingMode.TwoWay }));
            ItemContainerStyle = categoryStyle;
            var categories = new CollectionViewSource { Source = PropertyGrid.Categories }.View;
            categories.Filter = c => ((Category)c).Properties.Count > 0;
            ItemsSource = categories;
            PropertyGrid.PropertyChanged += (s, e) => categories.Refresh();
        }

        public event EventHandler HelpButtonClicked;

        public PropertyGrid PropertyGrid { get; }

        public IEnumerable<DesignItem> SelectedItems
        {
            get => PropertyGrid.SelectedItems;
            set => PropertyGrid.SelectedItems = value;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.F1 && PropertyGrid.SingleItem != null)
            {
                HelpButtonClicked?.Invoke(this, EventArgs.Empty);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// The editor of a collection property: a button that opens its items in a list, to add (any
    /// creatable type of the element type), remove, and edit in a property grid.
    /// </summary>
    public class CollectionEditor : Button
    {
        public CollectionEditor()
        {
            Content = "(Collection)";
            Click += (s, e) => Open();
        }

        void Open()
        {
            if (!(DataContext is ICSharpCode.WpfDesign.PropertyGrid.PropertyNode node))
                return;
            var property = node.FirstProperty;
            var list = new ListBox { ItemsSource = property.CollectionElements, DisplayMemberPath = "ComponentType.Name" };
            var grid = new PropertyGridView();
            list.SelectionChanged += (s, e) => grid.SelectedItems = list.SelectedItem is DesignItem selected ? new[] { selected } : null;
            var elementType = property.ReturnType.GetInterfaces().Concat(new[] { property.ReturnType })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))?.GetGenericArguments()[0];
            var types = new ComboBox { DisplayMemberPath = nameof(Type.Name), MinWidth = 120 };
            types.ItemsSource = elementType?.Assembly.GetTypes().Where(t => elementType.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            types.SelectedIndex = 0;
            var add = new Button { Content = "Add", MinWidth = 70, Margin = new Thickness(4, 0, 0, 0) };
            add.Click += (s, e) =>
            {
                if (types.SelectedItem is Type type)
                {
                    var item = property.DesignItem.Services.Component.RegisterComponentForDesigner(Activator.CreateInstance(type));
                    property.CollectionElements.Add(item);
                    list.SelectedItem = item;
                }
            };
            var remove = new Button { Content = "Remove", MinWidth = 70, Margin = new Thickness(4, 0, 0, 0) };
            remove.Click += (s, e) =>
            {
                if (list.SelectedItem is DesignItem item)
                    property.CollectionElements.Remove(item);
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            buttons.Children.Add(types);
            buttons.Children.Add(add);
            buttons.Children.Add(remove);
            var left = new DockPanel { Width = 220 };
            DockPanel.SetDock(buttons, Dock.Bottom);
            left.Children.Add(buttons);
            left.Children.Add(list);
            var panel = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(left, Dock.Left);
            panel.Children.Add(left);
            panel.Children.Add(grid);
            new Window { Title = property.Name, Content = panel, Width = 600, Height = 400, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }
    }

    /// <summary>The editor of an enum-typed property: its values to choose from.</summary>
    public class ComboBoxEditor : ComboBox
    {
    }

    /// <summary>The property grid view for dialogs.</summary>
    public class CompactPropertyGridView : PropertyGridView
    {
    }
}
