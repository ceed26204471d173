/*
 * Fills a ComboBox with SelectorItem entries built from a CollectionForEditor, and rebuilds the
 * whole list whenever that collection raises CollectionChanged. Setting EditorItems moves the
 * event subscription from the old collection to the new one, then repopulates at once.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using AlveMex.Data;

using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class EditorComboBox : ComboBox
{
    private CollectionForEditor _editorItems;

    #region EditorComboBox Constructor
    public EditorComboBox()
    {
    }
    #endregion
    
    #region EditorItems Property
    public CollectionForEditor EditorItems
    {
        get { return this._editorItems; }
        set
        {
            // Unhooking the old collection stops it from triggering rebuilds after it has been
            // replaced.
            if (_editorItems != null)
            {
                _editorItems.CollectionChanged -= _editorItems_CollectionChanged;
            }

            _editorItems = value;

            if (_editorItems != null)
            {
                _editorItems.CollectionChanged += _editorItems_CollectionChanged;
            }
            // Runs even when the new value is null, which sets an empty item list.
            PopulateCollection();
        }
    }

    private void _editorItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        PopulateCollection();
    }

    private void PopulateCollection()
    {
        List<SelectorItem> items = new List<SelectorItem>();
        if (_editorItems != null)
        {
            foreach (CollectionForEditorItem item in this._editorItems)
            {
                SelectorItem selectorItem = new SelectorItem(this)
                {
                    Value = item.Value,
                    Text = item.DisplayName
                };
                // Items with a null or empty Icon get no image.
                if (!string.IsNullOrEmpty(item.Icon))
                {
                    selectorItem.Icon = IconCodec.GetImageSource(item.Icon);
                }
                items.Add(selectorItem);
            }
        }

        // A new list is assigned on each rebuild rather than the old one being edited in place.
        this.ItemsSource = items;
    }
    #endregion
}
