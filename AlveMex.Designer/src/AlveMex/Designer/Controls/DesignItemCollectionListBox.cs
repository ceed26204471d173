/*
 * Edits the design-time items of one collection property as a list box. The property comes from
 * the bound PropertyValue, or else from the DataContext's property grid node, and its
 * CollectionElements become ItemsSource. Copy, Paste and Delete commands and a matching context
 * menu act on the selection, and public methods add, remove and reorder items. Copy puts an item's
 * XAML on the clipboard under a format keyed by the property name, and Paste parses it back into
 * new design items. Every operation reads _property, so nothing works until LoadItemsCollection
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlveMex.Designer.PropertyGrid.Editors;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.XamlDom;

namespace AlveMex.Designer.Controls;

internal class DesignItemCollectionListBox : ListBox
{
    /// <summary>
    /// Shared by all instances; it registers the assembly of the AlveMex controls so that pasted
    /// XAML snippets can resolve those types.
    /// </summary>
    static readonly XamlParserSettings _parserSettings;
    /// <summary>
    /// The property whose collection is shown; it is null until LoadItemsCollection sets it.
    /// </summary>
    DesignItemProperty _property;

    static DesignItemCollectionListBox()
    {
        PropertyValueProperty = DependencyProperty.Register(
            "PropertyValue",
            typeof(object),
            typeof(DesignItemCollectionListBox),
            new PropertyMetadata(null, (sender, e) => (sender as DesignItemCollectionListBox)?.OnPropertyValueChanged(e)));
        _parserSettings = new XamlParserSettings();
        _parserSettings.TypeFinder.RegisterAssembly(typeof(global::AlveMex.Controls.Label).Assembly);
    }

    public DesignItemCollectionListBox()
    {
        ContextMenu = CreateContentMenu();
        // The CanX checks run before each command, so the menu items grey out when there is no
        // selection or nothing to paste.
        this.AddCommandHandler(ApplicationCommands.Copy,
            () => HandleCopy(),
            () => CanCopy());
        this.AddCommandHandler(ApplicationCommands.Paste,
            () => HandlePaste(),
            () => CanPaste());
        this.AddCommandHandler(ApplicationCommands.Delete,
            () => HandleDelete(),
            () => CanDelete());
    }

    ContextMenu CreateContentMenu()
    {
        var menu = new ContextMenu
        {
            Background = System.Windows.Media.Brushes.White
        };
        menu.Items.Add(new MenuItem
        {
            Header = "Copy",
            Command = ApplicationCommands.Copy
        });
        menu.Items.Add(new MenuItem
        {
            Header = "Paste",
            Command = ApplicationCommands.Paste
        });
        menu.Items.Add(new MenuItem
        {
            Header = "Delete",
            Command = ApplicationCommands.Delete
        });
        return menu;
    }

    bool CanCopy ()
        => CanDelete();

    bool CanDelete ()
        => SelectedItems != null && SelectedItems.Count > 0;

    bool CanPaste ()
    {
        try
        {
            // Checking _property first stops ClipboardFormat from reading a null property.
            // Clipboard access can throw, so any error is shown to the user and treated as nothing
            // to paste.
            return _property != null && Clipboard.ContainsData (ClipboardFormat);
        }
        catch (Exception ex)
        {
            _ = MessageBox.Show (ex.Message, "AlveMex", MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
    }

    /// <summary>
    /// Items copied from one property paste only into a property with the same name, e.g. Triggers
    /// to Triggers.
    /// </summary>
    string ClipboardFormat
        => "DesignItem_" + _property.Name;

    void HandleCopy ()
    {
        // Only the single SelectedItem is copied, even when several items are selected.
        if (SelectedItem is XamlDesignItem designItem)
        {
            Clipboard.Clear ();
            Clipboard.SetData (ClipboardFormat, XamlStaticTools.GetXaml (designItem.XamlObject));
        }
    }

    void HandleDelete ()
        => RemoveItem ();

    void HandlePaste ()
    {
        string content = Clipboard.GetData (ClipboardFormat) as string;
        var service = GetComponentService() as XamlComponentService;
        if (content != null)
        {
            // The snippet is parsed in the XAML context of the owning object, and the parsed tree
            // is registered as design items before it is appended and selected.
            var parsedObj = XamlParser.ParseSnippet ((_property.DesignItem as XamlDesignItem).XamlObject, content, _parserSettings);
            var collectionElements = GetCollectionElements ();
            var designItem = service.RegisterXamlComponentRecursive (parsedObj);
            collectionElements.Add (designItem);
            SelectedItem = designItem;
        }
    }

    public object PropertyValue
    {
        get => GetValue (PropertyValueProperty);
        set => SetValue (PropertyValueProperty, value);
    }
    public static readonly DependencyProperty PropertyValueProperty;

    void OnPropertyValueChanged (DependencyPropertyChangedEventArgs e)
        => LoadItemsCollection();

    public Type ItemType { get; set; }

    IComponentService GetComponentService()
        => _property?.DesignItem?.Services?.Component;

    IList<DesignItem> GetCollectionElements()
        => _property?.CollectionElements;

    public Type GetItemsSourceType (Type t)
    {
        // Only implemented interfaces are searched, so a type that is itself ICollection<T> yields
        // null.
        var itf = t.GetInterfaces ().FirstOrDefault (x => x.IsGenericType && x.GetGenericTypeDefinition () == typeof (ICollection<>));
        return itf == null ? null : itf.GetGenericArguments ()[0];
    }

    Type GetItemType ()
    {
        // An explicit ItemType wins; after that comes a FlatCollectionEditor mapping for the
        // return type, then the ICollection<T> element type, e.g. a List<Setter> property gives
        // Setter.
        if (ItemType != null)
            return ItemType;
        if (_property is not null)
        {
            Type result = null;
            if (!FlatCollectionEditor.TypeMappings.TryGetValue (_property.ReturnType, out result))
                result = GetItemsSourceType (_property.ReturnType);
            return result;
        }
        return null;
    }

    public void LoadItemsCollection()
    {
        if (PropertyValue is DesignItemProperty)
            _property = (DesignItemProperty)PropertyValue;
        else
            _property = (DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode)?.FirstProperty;

        var collection = GetCollectionElements();

        ItemsSource = collection;
        // Selecting the first item gives copy, delete and the move methods a target straight away.
        if (collection.Count > 0)
            SelectedItem = collection.First();
    }

    public void AddItem ()
        => AddItem(GetItemType ());

    public void AddItem (Type itemType)
    {
        var collection = GetCollectionElements ();
        var compService = GetComponentService ();
        if (collection is not null && compService is not null && itemType is not null)
        {
            // The item type needs a parameterless constructor. The new item is selected so that
            // later edits act on it.
            var item = compService.RegisterComponentForDesigner (Activator.CreateInstance (itemType));
            collection.Add (item);
            SelectedItem = item;
        }
    }

    public void RemoveItem ()
    {
        var collection = GetCollectionElements ();
        var item = SelectedItem as DesignItem;
        if (collection != null && item != null)
            _ = collection.Remove (item);
    }

    public void MoveItemUp()
    {
        var collection = GetCollectionElements ();
        var item = SelectedItem as DesignItem;
        // The item before the selection is moved to just after it. For example, [A,B,C] with C
        // selected removes B, giving [A,C], then inserts it at 2, giving [A,C,B]. The selected
        // item itself stays in the collection.
        if (collection != null && item != null && collection.Count != 1 && collection.IndexOf (item) != 0)
        {
            int index = collection.IndexOf (item) - 1;
            var designItem = collection[index];
            collection.RemoveAt (index);
            if (index+1 < collection.Count+1)
                collection.Insert (index + 1, designItem);
        }
    }

    public void MoveItemDown ()
    {
        var collection = GetCollectionElements ();
        var item = SelectedItem as DesignItem;
        if (collection != null && item != null)
        {
            int count = collection.Count;
            if (count != 1 && collection.IndexOf (item) != count)
            {
                // The item after the selection moves in front of it. For example, [A,B,C] with A
                // selected removes B, giving [A,C], then inserts it at 0, giving [B,A,C]. With the
                // last item selected, index equals count and nothing moves.
                int index = collection.IndexOf (item) + 1;
                if (index < count)
                {
                    var designItem = collection[index];
                    collection.RemoveAt (index);
                    if (index > 0)
                        collection.Insert (index - 1, designItem);
                }
            }
        }
    }
}
