/*
 * Keeps a combo box's choices in step with an editor collection. Setting EditorItems moves the
 * change subscription from the old collection to the new one and rebuilds at once. Each later
 * change to the collection rebuilds the whole list. A rebuild maps each entry to a SelectorItem
 * with its value, display name and optional project icon, then replaces ItemsSource.
 */
using System.Collections.Generic;
using Xamarin.Forms.Extended;
using AlveMex.Data;
using System.Collections.Specialized;
using ComboBox = Xamarin.Forms.Extended.ComboBox;

namespace AlveMex.App.Views
{
  class ComboBoxForEditor : ComboBox
  {
    private CollectionForEditor _items;
    public CollectionForEditor EditorItems
    {
      get
      {
        return _items; 
      }
      set
      {
        if (_items != null)
        {
          _items.CollectionChanged -= _items_CollectionChanged;
        }

        _items = value;

        if (_items != null)
        {
          _items.CollectionChanged += _items_CollectionChanged;
        }
        UpdateComboBoxItems();
      }
    }

    private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateComboBoxItems();
    }

    public ComboBoxForEditor()
    {

    }

    private void UpdateComboBoxItems()
    {
      var items = new List<SelectorItem>();
      // With no collection, the box gets an empty list rather than keeping its old items.
      if (_items != null)
      {
        foreach (var ci in _items)
        {
          var item = new SelectorItem(this)
          {
            Value = ci.Value,
            Text = ci.DisplayName
          };
          if (!string.IsNullOrEmpty(ci.Icon))
          {
            item.Icon = ImageSourceCreator.CreateProjectIcon(ci.Icon);
          }
          items.Add(item);
        }
      }
      ItemsSource = items;
    }
  }
}
