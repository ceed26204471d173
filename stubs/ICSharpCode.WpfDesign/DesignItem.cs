// Stand-in for ICSharpCode.WpfDesign (design items): a design item wraps one live component; its properties read and write the component through WPF property descriptors, with undo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace ICSharpCode.WpfDesign.Interfaces
{
    public interface IObservableList<T> : IList<T>, System.Collections.Specialized.INotifyCollectionChanged
    {
    }
}

namespace ICSharpCode.WpfDesign
{
    public class DesignItem : INotifyPropertyChanged
    {
        readonly Dictionary<string, DesignItemProperty> properties = new Dictionary<string, DesignItemProperty>();

        protected DesignItem(object component, DesignContext context)
        {
            Component = component;
            Context = context;
            Properties = new DesignItemPropertyCollection(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Component { get; }

        public Type ComponentType => Component.GetType();

        public UIElement View => Component as UIElement;

        public DesignContext Context { get; }

        public ServiceContainer Services => Context?.Services;

        public DesignItem Parent { get; private set; }

        public DesignItemProperty ParentProperty { get; private set; }

        public DesignItemPropertyCollection Properties { get; }

        /// <summary>The properties of the component that hold a set value.</summary>
        public IEnumerable<DesignItemProperty> AllSetProperties =>
            TypeDescriptor.GetProperties(Component).Cast<PropertyDescriptor>().Select(p => Properties[p.Name]).Where(p => p.IsSet).ToList();

        /// <summary>The property named by the component's [ContentProperty], or null.</summary>
        public DesignItemProperty ContentProperty
        {
            get
            {
                var attribute = ComponentType.GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault();
                return attribute?.Name == null ? null : Properties[attribute.Name];
            }
        }

        public string Name
        {
            get => Properties["Name"].ValueOnInstance as string;
            set => Properties["Name"].SetValue(value);
        }

        /// <summary>A copy of the component (its set properties; collection elements copied in turn), registered in the same context.</summary>
        public DesignItem Clone()
        {
            var item = Services.Component.RegisterComponentForDesigner(Activator.CreateInstance(ComponentType));
            foreach (var property in AllSetProperties)
            {
                if (property.IsCollection)
                {
                    foreach (var element in property.CollectionElements)
                        item.Properties[property.Name].CollectionElements.Add(element.Clone());
                }
                else if (!(TypeDescriptor.GetProperties(Component)[property.Name]?.IsReadOnly ?? false))
                    item.Properties[property.Name].SetValue(property.ValueOnInstance);
            }
            return item;
        }

        /// <summary>True for the root item of its context: the page being designed.</summary>
        public bool IsAlveMexPage() => Context != null && Context.RootItem == this;

        internal void SetParent(DesignItem parent, DesignItemProperty property)
        {
            Parent = parent;
            ParentProperty = property;
            OnPropertyChanged(nameof(Parent));
        }

        internal DesignItemProperty GetOrCreateProperty(string name, Func<DesignItemProperty> create)
        {
            if (!properties.TryGetValue(name, out var property))
                properties[name] = property = create();
            return property;
        }

        internal void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public override string ToString() => Name ?? ComponentType.Name;
    }

    public class DesignItemPropertyCollection
    {
        readonly DesignItem owner;

        internal DesignItemPropertyCollection(DesignItem owner)
        {
            this.owner = owner;
        }

        /// <summary>A property of the component by its CLR name; an unknown name throws.</summary>
        public DesignItemProperty this[string name] => GetProperty(name);

        public DesignItemProperty this[DependencyProperty dependencyProperty] => GetProperty(dependencyProperty);

        public DesignItemProperty GetProperty(string name)
        {
            return owner.GetOrCreateProperty(name, () =>
            {
                var descriptor = TypeDescriptor.GetProperties(owner.Component)[name]
                    ?? throw new ArgumentException("The type " + owner.ComponentType.Name + " has no property " + name + ".", nameof(name));
                return new DesignItemProperty(owner, descriptor, DependencyPropertyDescriptor.FromProperty(descriptor)?.DependencyProperty);
            });
        }

        public DesignItemProperty GetProperty(DependencyProperty dependencyProperty)
        {
            if (dependencyProperty.OwnerType.IsAssignableFrom(owner.ComponentType))
                return GetProperty(dependencyProperty.Name);
            return GetAttachedProperty(dependencyProperty);
        }

        public DesignItemProperty GetAttachedProperty(DependencyProperty dependencyProperty)
        {
            return owner.GetOrCreateProperty(dependencyProperty.OwnerType.FullName + "." + dependencyProperty.Name,
                () => new DesignItemProperty(owner, null, dependencyProperty));
        }
    }

    public class DesignItemProperty : INotifyPropertyChanged
    {
        readonly PropertyDescriptor descriptor;
        DesignItemCollection collectionElements;

        internal DesignItemProperty(DesignItem designItem, PropertyDescriptor descriptor, DependencyProperty dependencyProperty)
        {
            DesignItem = designItem;
            this.descriptor = descriptor;
            DependencyProperty = dependencyProperty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ValueChanged;

        public DesignItem DesignItem { get; }

        public DependencyProperty DependencyProperty { get; }

        public string Name => descriptor?.Name ?? DependencyProperty.Name;

        public Type ReturnType => descriptor?.PropertyType ?? DependencyProperty.PropertyType;

        public bool IsCollection => ReturnType != typeof(string) && typeof(IList).IsAssignableFrom(ReturnType);

        /// <summary>True when the component holds a local value for this property.</summary>
        public bool IsSet
        {
            get
            {
                if (DependencyProperty != null && DesignItem.Component is DependencyObject d)
                    return d.ReadLocalValue(DependencyProperty) != DependencyProperty.UnsetValue;
                return descriptor.ShouldSerializeValue(DesignItem.Component) || (IsCollection && CollectionElements.Count > 0);
            }
        }

        public object ValueOnInstance
        {
            get
            {
                if (descriptor != null)
                    return descriptor.GetValue(DesignItem.Component);
                return (DesignItem.Component as DependencyObject)?.GetValue(DependencyProperty);
            }
            set => SetValueOnInstance(value);
        }

        /// <summary>The design item of the value, when the value is an object rather than text or a number.</summary>
        public DesignItem Value
        {
            get
            {
                var value = ValueOnInstance;
                if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || DesignItem.Services?.Component == null)
                    return null;
                var item = DesignItem.Services.Component.GetDesignItem(value) ?? DesignItem.Services.Component.RegisterComponentForDesigner(value);
                if (item.Parent == null)
                    item.SetParent(DesignItem, this);
                return item;
            }
        }

        public string TextValue
        {
            get
            {
                var value = ValueOnInstance;
                if (value == null || value is string)
                    return (string)value;
                var converter = TypeDescriptor.GetConverter(ReturnType);
                return converter.CanConvertTo(typeof(string)) ? converter.ConvertToInvariantString(value) : value.ToString();
            }
        }

        public Interfaces.IObservableList<DesignItem> CollectionElements
        {
            get
            {
                if (!IsCollection)
                    throw new InvalidOperationException(Name + " is not a collection property.");
                return collectionElements ??= new DesignItemCollection(this);
            }
        }

        /// <summary>Sets a value (a design item sets its component; text is converted to the property type, another value through its own converter) as one undoable step.</summary>
        public void SetValue(object value)
        {
            if (value is DesignItem item)
            {
                item.SetParent(DesignItem, this);
                value = item.Component;
            }
            else if (value is string text && ReturnType != typeof(string) && ReturnType != typeof(object))
            {
                var converter = TypeDescriptor.GetConverter(ReturnType);
                if (converter.CanConvertFrom(typeof(string)))
                    value = converter.ConvertFromInvariantString(text);
            }
            else if (value != null && ReturnType.IsPrimitive && value.GetType() != ReturnType && value is IConvertible)
                value = Convert.ChangeType(value, ReturnType, System.Globalization.CultureInfo.InvariantCulture);
            else if (value != null && !ReturnType.IsInstanceOfType(value) && TypeDescriptor.GetConverter(value).CanConvertTo(ReturnType))
                value = TypeDescriptor.GetConverter(value).ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, value, ReturnType);
            var oldValue = IsSet ? ValueOnInstance : DependencyProperty.UnsetValue;
            SetValueOnInstance(value);
            DesignItem.Services?.GetService<Designer.Services.UndoService>()?.Record(
                () => Restore(oldValue), () => SetValueOnInstance(value));
        }

        public void Reset()
        {
            var oldValue = IsSet ? ValueOnInstance : DependencyProperty.UnsetValue;
            Restore(DependencyProperty.UnsetValue);
            DesignItem.Services?.GetService<Designer.Services.UndoService>()?.Record(
                () => Restore(oldValue), () => Restore(DependencyProperty.UnsetValue));
        }

        void Restore(object value)
        {
            if (value != DependencyProperty.UnsetValue)
                SetValueOnInstance(value);
            else if (DependencyProperty != null && DesignItem.Component is DependencyObject d)
            {
                d.ClearValue(DependencyProperty);
                Changed();
            }
            else if (descriptor.CanResetValue(DesignItem.Component))
            {
                descriptor.ResetValue(DesignItem.Component);
                Changed();
            }
        }

        void SetValueOnInstance(object value)
        {
            if (descriptor != null)
                descriptor.SetValue(DesignItem.Component, value);
            else
                ((DependencyObject)DesignItem.Component).SetValue(DependencyProperty, value);
            Changed();
        }

        void Changed()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValueOnInstance)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSet)));
            DesignItem.OnPropertyChanged(Name);
        }
    }

    /// <summary>The design items of a collection property, kept in step with the component's list.</summary>
    sealed class DesignItemCollection : ObservableCollection<DesignItem>, Interfaces.IObservableList<DesignItem>
    {
        readonly DesignItemProperty property;
        bool loading;

        public DesignItemCollection(DesignItemProperty property)
        {
            this.property = property;
            var services = property.DesignItem.Services?.Component;
            loading = true;
            if (List != null && services != null)
                foreach (var element in List)
                {
                    var item = services.GetDesignItem(element) ?? services.RegisterComponentForDesigner(element);
                    item.SetParent(property.DesignItem, property);
                    Add(item);
                }
            loading = false;
        }

        IList List => property.ValueOnInstance as IList;

        /// <summary>A collection property that holds no list yet (a new trigger's Actions or Setters) gets one on the first add.</summary>
        IList CreateList()
        {
            property.ValueOnInstance = Activator.CreateInstance(property.ReturnType);
            return List;
        }

        protected override void InsertItem(int index, DesignItem item)
        {
            base.InsertItem(index, item);
            if (loading)
                return;
            (List ?? CreateList()).Insert(index, item.Component);
            item.SetParent(property.DesignItem, property);
            Record(() => RemoveAt(IndexOf(item)), () => Insert(index, item));
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            List.RemoveAt(index);
            item.SetParent(null, null);
            Record(() => Insert(index, item), () => Remove(item));
        }

        protected override void SetItem(int index, DesignItem item)
        {
            var old = this[index];
            base.SetItem(index, item);
            List[index] = item.Component;
            item.SetParent(property.DesignItem, property);
            Record(() => this[index] = old, () => this[index] = item);
        }

        protected override void ClearItems()
        {
            var old = this.ToList();
            base.ClearItems();
            List.Clear();
            Record(() => old.ForEach(Add), Clear);
        }

        void Record(Action undo, Action redo)
            => property.DesignItem.Services?.GetService<Designer.Services.UndoService>()?.Record(undo, redo);
    }

    public class DesignItemCollectionEventArgs : EventArgs
    {
        public DesignItemCollectionEventArgs(ICollection<DesignItem> items)
        {
            Items = items;
        }

        public ICollection<DesignItem> Items { get; }
    }

    public class DesignContext
    {
        public DesignContext()
        {
            Services = new ServiceContainer();
        }

        public ServiceContainer Services { get; }

        public DesignItem RootItem { get; protected internal set; }
    }

    public class ServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceInterface, object serviceInstance) => services[serviceInterface] = serviceInstance;

        public object GetService(Type serviceType) => services.TryGetValue(serviceType, out var service) ? service : null;

        public T GetService<T>() where T : class => GetService(typeof(T)) as T;

        public ISelectionService Selection => GetService<ISelectionService>();

        public IToolService Tool => GetService<IToolService>();

        public IComponentService Component => GetService<IComponentService>();
    }

    public interface ISelectionService
    {
        event EventHandler<DesignItemCollectionEventArgs> SelectionChanged;

        ICollection<DesignItem> SelectedItems { get; }

        DesignItem PrimarySelection { get; }

        void SetSelectedComponents(ICollection<DesignItem> components);
    }

    public interface ITool
    {
    }

    public interface IToolService
    {
        event EventHandler CurrentToolChanged;

        ITool PointerTool { get; }

        ITool CurrentTool { get; set; }
    }

    public interface IComponentService
    {
        DesignItem GetDesignItem(object component);

        DesignItem RegisterComponentForDesigner(object component);
    }

    /// <summary>Values a newly created component gets for a property, by component type.</summary>
    public static class DefaultPropertyValues
    {
        static readonly List<(Type Type, DependencyProperty Property, Func<object> Value)> values = new List<(Type, DependencyProperty, Func<object>)>();

        public static void AddDefaultPropertyValue(Type type, DependencyProperty property, Func<object> value)
            => values.Add((type, property, value));

        public static void Apply(DesignItem item)
        {
            foreach (var entry in values.Where(v => v.Type.IsAssignableFrom(item.ComponentType)))
                item.Properties.GetProperty(entry.Property).SetValue(entry.Value());
        }
    }
}
