/*
 * Configures the property grid's collection editor for items-source collections. The constructor
 * builds two option lists once: one of the available icons, and one of the navigation page names
 * plus one extra entry from StringTable. Only three named properties are shown in the editor, and
 * two of those get one of these lists as their choices.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex;
using AlveMex.Controls;
using AlveMex.Data;
using System.Windows.Controls.Primitives;
using ICSharpCode.WpfDesign;

internal sealed class ItemsSourceEditor : DefaultEditor
{
    private CollectionForEditor _views = new CollectionForEditor();
    private CollectionForEditor _pageNames = new CollectionForEditor();

    public ItemsSourceEditor(object editedCollection) : base(editedCollection)
    {
        // Each option uses the same string as both arguments to CollectionForEditorItem.
        _views.AddRange(AppViewModel.Current.GetAvailableIcons().Select(x => new CollectionForEditorItem(x, x)));

        _pageNames.AddRange((AppViewModel.Current.NavigatePages.Concat(new[] { StringTable.GetString(1892156204) }))
            .Select(x => new CollectionForEditorItem(x, x)));
    }

    public override string Title
    {
        get { return StringTable.GetString(1892160285); }
    }

    public override bool IsVisible(string property, bool editOnlyLocalValues)
    {
        if (property == StringTable.GetString(1892158653) || property == StringTable.GetString(1892156833) || property == StringTable.GetString(1892162525))
            return true;

        return false;
    }

    /// <summary>
    /// Maps a property name to its prebuilt option list. The third visible property, and any other
    /// name, gets null.
    /// </summary>
    public override CollectionForEditor GetItemsSource(string property)
    {
        if (property == StringTable.GetString(1892156833))
            return _views;

        if (property == StringTable.GetString(1892162525))
            return _pageNames;

        return null;
    }

    /// <summary>
    /// Accepts every name, so no item name is rejected.
    /// </summary>
    public override bool ValidateName(string name)
    {
        return true;
    }
}

#pragma warning restore 1591
