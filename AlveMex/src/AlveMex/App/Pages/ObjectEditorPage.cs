using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using AlveMex.App;
using AlveMex.App.Icons;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using StackLayout = Xamarin.Forms.StackLayout;
using View = Xamarin.Forms.View;
using ComboBox = Xamarin.Forms.Extended.ComboBox;
using Binding = Xamarin.Forms.Binding;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;

namespace AlveMex.App.Pages
{
/// <summary>
/// An editor page for a plugin.
/// </summary>
internal sealed class ObjectEditorPage : BasePage, IEditorPresenter, IMoveItemDelegate
{
    private StackLayout mainStackLayout;

    private bool? startIsDarkBackground = null;

    private IEditor editor;
    private bool showNameEditor;
    private EditorResult result;
    private List<EditorEntry> fieldGroups;
    private bool showDelete;
    private readonly CancellationTokenSource cancellationTokenSource;
    private readonly CancellationToken cancellationToken;
    private bool moved = false;
    private Entry nameEditor;
    private bool started = false;
    private bool isRaisingClosingEvent;

    public ObjectEditorPage(IEditor editor, EditorOptions options)
    {
        fieldGroups = new List<EditorEntry>();

        cancellationTokenSource = new CancellationTokenSource();
        cancellationToken = cancellationTokenSource.Token;
        moved = false;

        this.Editor = editor;
        this.Title = editor.Title;
        this.ShowNameEditor = options.IsNameEntryVisible;
        this.BackgroundColor = Color.Transparent;

        this.showDelete = options.IsDeleteButtonVisible;
        // Delete button
        if (options.IsDeleteButtonVisible)
        {
            AddDeleteButton();
        }

        // Save button
        if (!Editor.AutoSave)
        {
            AddSaveButton();
        }

        this.mainStackLayout = new Xamarin.Forms.StackLayout
        {
            VerticalOptions = LayoutOptions.StartAndExpand,
            Padding = ControlFactory.CreateThickness(19, 0, 19, 16),
            Spacing = 0,
        };

        var scrollView = new ScrollView
        {
            VerticalOptions = LayoutOptions.Start,
            Content = this.mainStackLayout,
        };

        this.Content = scrollView;

        this.BuildControls();
        this.Editor.OnPresented(this);
    }

    public object EditObject
    {
        get
        {
            return this.Editor?.EditObject;
        }
    }

    public IEditor Editor
    {
        get
        {
            return this.editor;
        }

        private set
        {
            this.editor = value;
        }
    }

    public bool ShowNameEditor
    {
        get
        {
            return this.showNameEditor;
        }

        private set
        {
            this.showNameEditor = value;
        }
    }

    public EditorResult Result
    {
        get
        {
            return this.result;
        }

        private set
        {
            this.result = value;
        }
    }

    double IEditorPresenter.Opacity
    {
        get
        {
            return base.Opacity;
        }

        set
        {
            base.Opacity = value;
        }
    }

    private void AddDeleteButton()
    {
        var deleteIcon = FontIconFactory.GetFontIconSource(FontSymbol.Delete);
        var deleteButton = new ExtendedToolbarItem()
        {
            Text = "Delete",
            IconImageSource = deleteIcon,
        };

        deleteButton.Clicked += this.OnDeleteClicked;

        this.ToolbarItems.Add(deleteButton);
    }

    public CancellationToken CloseCancellationToken
    {
        get
        {
            return cancellationToken;
        }
    }

    private void AddSaveButton()
    {
        var saveIcon = FontIconFactory.GetFontIconSource(FontSymbol.Save);
        var saveButton = new ExtendedToolbarItem()
        {
            Text = "Save",
            IconImageSource = saveIcon,
        };

        saveButton.Clicked += this.OnSaveClicked;

        this.ToolbarItems.Add(saveButton);
    }

    private void OnDeleteClicked(object sender, EventArgs e)
    {
        this.DeleteEditor();
    }

    private void OnSaveClicked(object sender, EventArgs e)
    {
        this.AcceptEntries();
    }

    public string GetPropertyLabel(PropertyInfo prop, string defaultValue)
    {
        var desc = prop.GetCustomAttribute<DescriptionAttribute>();

        if (desc != null)
        {
            var text = desc.Description;

            return text;
        }

        if (defaultValue == "RefreshRate")
        {
            return "Refresh Rate (milliseconds)";
        }

        return this.SplitWords(defaultValue, true);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (EditObject is BaseDeviceSource deviceSource)
        {
            deviceSource.Editing = true;
        }

        if (!this.started)
        {
            this.started = true;
            Editor.OnAppearing();
        }
    }

    public void Cancel()
    {
        this.Close(EditorResult.None);
    }

    /// <summary>
    /// Re-entrancy guard: OnClose, the rollback setters and picker change handlers can all lead
    /// back here, so a second call returns at once and the editor is closed exactly once.
    /// </summary>
    private void Close(EditorResult result)
    {
        if (isRaisingClosingEvent)
            return;

        isRaisingClosingEvent = true;

        this.Result = result;

        // Cancelling the token makes any awaited PrepareSave, Save or Delete stop and skips its
        // error alert. The source is disposed right after, so CloseCancellationToken stays valid
        // only because the token was copied in the constructor.
        if (!cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }

        // Roll back change if cancelled.
        if (this.Result == EditorResult.None && this.fieldGroups != null)
        {
            foreach (var fieldGroup in this.fieldGroups)
            {
                // Collections are restored in place instead of being replaced, so that views bound
                // to the live collection instance keep working.
                if (fieldGroup.GetValue2() is IItemCollection)
                {
                    var currentCollection = fieldGroup.GetProperty().GetValue(fieldGroup.GetEditObject()) as IItemCollection;

                    if (currentCollection != null)
                    {
                        this.ResetCollection(currentCollection, (IItemCollection)fieldGroup.GetValue2());
                    }
                }
                else
                {
                    // Property is null-conditional because plugin setting entries and the name
                    // entry may carry a property that does not belong to the edit object. Each
                    // entry therefore writes to its own stored edit object.
                    fieldGroup.GetProperty()?.SetValue(fieldGroup.GetEditObject(), fieldGroup.GetValue2());
                }
            }
        }

        if (EditObject is BaseDeviceSource deviceSource)
        {
            deviceSource.Editing = false;
        }

        // Editor and fieldGroups are cleared after OnClose. Any later call that touches Editor or
        // iterates fieldGroups will throw, which is why UpdateVisibilities and CheckSaveStatus
        // must not run after Close.
        this.Editor.OnClose(this.Result);
        Editor = null;
        this.fieldGroups = null;
    }

    private void ResetChangesToCollection()
    {
        if (moved)
        {
            foreach (var fieldGroup in this.fieldGroups)
            {
                if (fieldGroup.GetValue2() is IItemCollection)
                {
                    var currentCollection = fieldGroup.GetProperty().GetValue(fieldGroup.GetEditObject()) as IItemCollection;

                    currentCollection?.RaiseCollectionResetEvent();
                }
            }
        }
    }

    /// <summary>
    /// Returns true when back navigation was taken over by a save or a prompt. It returns false
    /// after cancelling so the caller's default back handling pops the page. Any exception also
    /// cancels, so a failure never leaves the page open with half-applied edits.
    /// </summary>
    public bool OnBackRequested()
    {
        try
        {
            if (this.Editor.AutoSave)
            {
                // The name entry is not bound, so its text is copied onto the object before
                // changes are compared.
                this.CopyValues();

                if (this.GetPropertiesChanged().Count() > 0)
                {
                    this.AcceptEntries();
                    return true;
                }
            }
            else if (this.Editor.AlertIfChangesOnBack)
            {
                this.CopyValues();

                if (this.GetPropertiesChanged().Count() > 0)
                {
                    this.CheckSaveStatus();
                    return true;
                }
            }

            this.Cancel();
        }
        catch
        {
            this.Cancel();
        }

        return false;
    }

    protected override bool OnBackButtonPressed()
    {
        if (this.OnBackRequested())
        {
            return true;
        }

        return base.OnBackButtonPressed();
    }

    private async void CheckSaveStatus()
    {
        // On "No" the page pops itself here, because OnBackButtonPressed already returned true and
        // suppressed the default navigation.
        var result = await App.Current.Manager.DisplayAlert(null, "Would you like to save your changes?", "Yes", "No");

        if (result == true)
        {
            this.AcceptEntries();
        }
        else
        {
            this.Cancel();

            await App.Current.Manager.PopPage();
        }
    }

    /// <summary>
    /// Restores currentCollection to the order and membership of originalCollection in three
    /// passes: remove extras, then walk the original by index, then insert missing items or move
    /// misplaced ones. Items are compared with Equals and the list must not contain nulls.
    /// </summary>
    private void ResetCollection(IItemCollection currentCollection, IItemCollection originalCollection)
    {
        // BeginUpdate/EndUpdate bracket the edits so listeners get one refresh instead of one per
        // change.
        currentCollection.BeginUpdate();

        // Remove items that don't exist in original.
        List<object> removeItems = null;

        foreach (var item in (IEnumerable)currentCollection)
        {
            if (!((IList)originalCollection).Contains(item))
            {
                if (removeItems == null)
                {
                    removeItems = new List<object>();
                }

                removeItems.Add(item);
            }
        }

        if (removeItems != null)
        {
            foreach (var item in removeItems)
            {
                ((IList)currentCollection).Remove(item);
            }
        }

        // Rearrange items to match original.
        for (int i = 0; i < ((IList)originalCollection).Count; i++)
        {
            var originalItem = ((IList)originalCollection)[i];
            var currentItem = i < ((IList)currentCollection).Count ? ((IList)currentCollection)[i] : null;

            if (!originalItem.Equals(currentItem))
            {
                if (!((IList)currentCollection).Contains(originalItem))
                {
                    // Missing item; must be added.
                    ((IList)currentCollection).Insert(i, originalItem);
                }
                else
                {
                    // A single-step shift, where the wanted item sits at i+1, usually means the
                    // current item was dragged up. Moving that item back to its original index
                    // fixes both positions in one step. Example: original [A,B,C], current
                    // [B,A,C]. At i=0, A is next, and B moves to index 1.
                    var nextItem = ((i + 1) < ((IList)currentCollection).Count) ? ((IList)currentCollection)[i + 1] : null;

                    if (originalItem.Equals(nextItem))
                    {
                        // Matches if we use the next index.
                        var indexInOriginal = ((IList)originalCollection).IndexOf(currentItem);

                        currentCollection.Move(i, indexInOriginal);  // Move item that's in the wrong place now.
                    }
                    else
                    {
                        // Set new spot.
                        var indexInCurrent = ((IList)currentCollection).IndexOf(originalItem);

                        // Otherwise the wanted item is pulled from wherever it is to i. Earlier
                        // indexes are already correct, so it can only be found further down.
                        currentCollection.Move(indexInCurrent, i);
                    }
                }
            }
        }

        currentCollection.EndUpdate(true);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private void BuildControls()
    {
        this.mainStackLayout.Children.Clear();
        this.fieldGroups.Clear();

        System.Type type = EditObject.GetType();
        this.Editor.GetDescription();
        var groupOwner = this.Editor.GetGroupOwner();

        if (this.ShowNameEditor)
        {
            var nameProp = type.GetRuntimeProperty("Name");  // Put this in an edit field.
            if (nameProp != null)
            {
                var nameLabel = ControlFactory.CreateSectionLabel2("Name");
                nameEditor = this.MakeEntryField("Name", nameProp.GetValue(EditObject) as string);
                this.mainStackLayout.Children.Add(nameLabel);
                this.mainStackLayout.Children.Add(nameEditor);

                this.fieldGroups.Add(new EditorEntry(nameProp.Name, nameEditor, nameLabel,
                    null, nameProp, EditorType.Default, nameProp.GetValue(EditObject), true, EditObject));
            }
        }

        // Properties without an Xml attribute still get a control, but they are hidden by default
        // and excluded from the changed-properties check.
        foreach (var prop in type.GetRuntimeProperties())
        {
            // Only Xml-serialized properties count as persisted. This flag is both the default
            // visibility and the includeInSave value for the entry.
            bool isSerialized = prop.CustomAttributes
                .Where((a) => a.AttributeType == typeof(XmlAttributeAttribute))
                .Any() ||
                prop.CustomAttributes
                .Where((a) => a.AttributeType == typeof(XmlArrayAttribute))
                .Any() ||
                prop.CustomAttributes
                .Where((a) => a.AttributeType == typeof(XmlElementAttribute))
                .Any();

            // Name is handled by the separate name entry above, or not at all when that entry is
            // hidden.
            if (prop.Name == "Name")
            {
                continue;
            }

            if (!prop.CanWrite)
            {
                continue;
            }

            var editValue = prop.GetValue(EditObject);
            var propName = prop.Name;

            View controlToAdd = null;
            View label1 = null;

            var labelText = Editor.GetLabel(propName, this.GetPropertyLabel(prop, propName));
            var propItemsSource = this.Editor.GetItemsSource(propName);

            var editorAttr = prop.GetCustomAttribute<AlveMex.Data.EditorAttribute>();
            var fieldType = editorAttr?.EditorType ?? EditorType.Default;

            fieldType = this.Editor.GetEditorType(propName, fieldType);

            // WPF skips the background image control, so the property falls through with no
            // control at all.
            if (propName == "BackgroundImage" && Device.RuntimePlatform != Device.WPF)
            {
               this.SetPageImage(this, editValue);
               controlToAdd = MakeBackgroundImageField(prop, propName);
            }
            else if (propName == "Settings" && EditObject is AlveMex.Data.Plugin plugin)
            {
                if (plugin.Settings != null)
                {
                    var valueProperty = typeof(PluginSetting).GetRuntimeProperty("Value");
                    foreach (var setting in plugin.Settings)
                    {
                        var settingLabel = ControlFactory.CreateSectionLabel2(setting.Name);
                        var settingControl = setting.Name == "Password" ? MakePasswordField("Value", setting.Value, setting) : this.MakeEntryField("Value", setting.Value, setting);
                        this.mainStackLayout.Children.Add(settingLabel);
                        this.mainStackLayout.Children.Add(settingControl);
                        // Each setting gets its own entry whose edit object is the PluginSetting
                        // itself. That lets cancel rollback restore Value per setting. "IGNORE"
                        // keeps these names from matching any Editor.IsVisible rule.
                        this.fieldGroups.Add(new EditorEntry("IGNORE", settingControl, settingLabel, new string[0], valueProperty, fieldType, setting.Value, true, setting));
                    }
                }
            }
            else if (fieldType == EditorType.ComboBoxAlternate)
            {
                controlToAdd = MakeFullWidthPicker(propName, propItemsSource);
            }
            else if (fieldType == EditorType.AutoSuggestBox)
            {
                controlToAdd = this.MakeAutoSuggestBox(prop, propItemsSource);
            }
            else if (fieldType == EditorType.ReadOnly)
            {
                controlToAdd = this.MakeReadOnlyField(propName);
            }
            else if (fieldType == EditorType.PasswordBox)
            {
                controlToAdd = this.MakePasswordField(propName, editValue as string);
            }
            else if (fieldType == EditorType.RichTextBox)
            {
                controlToAdd = this.MakeTextEntry(propName, editValue as string);
            }
            else if (fieldType == EditorType.Unavailable)
            {
                controlToAdd = null;
            }
            else if (fieldType == EditorType.Default)
            {
                if (propItemsSource != null)
                {
                    controlToAdd = this.MakePickerField(propName, propItemsSource);
                }
                else if (prop.PropertyType.GetTypeInfo().IsEnum)
                {
                    var itemsSource = new CollectionForEditor();

                    itemsSource.AddRange(Enum.GetValues(prop.PropertyType).Cast<object>().Select((o) => new CollectionForEditorItem(o, o.ToString(), null)));

                    controlToAdd = this.MakePickerField(propName, itemsSource);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    // The cast assumes the property value is non-null, which always holds because
                    // the property type is exactly int.
                    controlToAdd = this.MakeIntField(propName, (int)editValue);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    controlToAdd = this.MakeCheckbox(propName);
                }
                else if (typeof(IList).GetTypeInfo().IsAssignableFrom(prop.PropertyType.GetTypeInfo()))
                {
                    if (prop.GetValue(EditObject) is IList list)
                    {
                        // The snapshot needs its own instance because the live list is mutated by
                        // reorder and add, which would otherwise change the stored original too.
                        // The runtime type must have a public parameterless constructor.
                        var listCopy = Activator.CreateInstance(list.GetType()) as IList;

                        // Make a copy of the original collection to boost performance.
                        foreach (var item in list)
                        {
                            listCopy.Add(item);
                        }

                        editValue = listCopy;
                        var listViewParams = this.Editor.GetListViewParameters(propName);
                        if (listViewParams != null)
                        {
                            label1 = MakeLabelWithIconHeightTouchable(labelText, listViewParams);

                            // The view binds to the live list and not the copy, so user reorders
                            // change the object directly and the copy stays the rollback source.
                            controlToAdd = MakeCollectionView(propName, list, listViewParams);
                        }
                    }
                }
                else if (prop.Name == "Content")
                {
                    controlToAdd = this.MakeTextEntry(propName, editValue as string);
                }
                else if (!prop.PropertyType.Namespace.StartsWith("System"))
                {
                    controlToAdd = this.MakeButtonField(prop);
                }
                else
                {
                    controlToAdd = this.MakeEntryField(propName, editValue as string);
                }
            }
            else
            {
                // Any editor type not handled above is rejected, so a new EditorType value fails
                // loudly while the form is being built.
                throw new NotSupportedException();
            }

            if (controlToAdd != null)
            {
                if (label1 == null)
                {
                    label1 = ControlFactory.CreateSectionLabel2(labelText);
                }

                var propAttr = prop.GetCustomAttribute(typeof(System.ComponentModel.EditorBrowsableAttribute)) as System.ComponentModel.EditorBrowsableAttribute;

                // EditorBrowsable(Never) hides the property even when it is serialized.
                // Editor.IsVisible then gets the final say.
                bool editorVisible = (propAttr != null && propAttr.State == System.ComponentModel.EditorBrowsableState.Never) ? false : isSerialized;

                if (this.Editor.IsVisible(prop.Name, editorVisible))
                {
                    controlToAdd.IsVisible = true;
                    label1.IsVisible = true;
                }
                else
                {
                    controlToAdd.IsVisible = false;
                    label1.IsVisible = false;
                }

                this.fieldGroups.Add(new EditorEntry(prop.Name, controlToAdd, label1, this.Editor.GetDependencies(propName), prop, fieldType, editValue, isSerialized, EditObject));

                // Fields tied to a group are enabled only while the group-owner property equals
                // this field's group value.
                if (groupOwner != null && this.Editor.GetGroupValue(prop.Name) != null)
                {
                    var groupValue = this.Editor.GetGroupValue(prop.Name);
                    this.SetIsEnabled(label1, groupOwner, groupValue);
                    this.SetIsEnabled(controlToAdd, groupOwner, groupValue);
                }

                this.mainStackLayout.Children.Add(label1);
                this.mainStackLayout.Children.Add(controlToAdd);
            }
        }
    }

    private Entry MakeEntryField(string propName, string editValue)
    {
        return this.MakeEntryField(propName, editValue, this.EditObject);
    }

    private Entry MakeEntryField(string propName, string editValue, object bindableObject)
    {
        var entry = ControlFactory.CreateEntry(null);
        entry.IsPassword = false;
        entry.Text = editValue;
        entry.SetBinding(Entry.TextProperty, new Binding(propName, BindingMode.TwoWay, source: bindableObject));

        if (propName == "InternalUrl")
        {
            if (this.EditObject is HomeAssistant)
            {
                entry.Placeholder = "http://192.168.1.100:8123";
            }
            else if (this.EditObject is AlveMex.Data.Onvif)
            {
                entry.Placeholder = "http://192.168.1.100/onvif/device_service";
            }
        }

        return entry;
    }

    private Xamarin.Forms.Button MakeButtonField(PropertyInfo prop)
    {
        var button = new Xamarin.Forms.Button
        {
            Text = $"({prop.PropertyType.Name})",
        };

        button.Clicked += (o, a) =>
        {
            this.HandlePropertyButtonClick(prop);
        };

        return button;
    }

    private void HandlePropertyButtonClick(PropertyInfo prop)
    {
    }

    /// <summary>
    /// Compares element by element over the longer length. A shorter list pads with null, so lists
    /// of different lengths are unequal as long as the longer one has no null element. A null
    /// element in the longer list would throw on Equals.
    /// </summary>
    private bool ListsEqual(IList list1, IList list2)
    {
        if (list1 != null && list2 != null)
        {
            IList biggerList, smallerList;
            if (list1.Count > list2.Count)
            {
                biggerList = list1;
                smallerList = list2;
            }
            else
            {
                biggerList = list2;
                smallerList = list1;
            }

            for (int i = 0; i < biggerList.Count; i++)
            {
                var x = biggerList[i];
                var y = i < smallerList.Count ? smallerList[i] : null;

                if (!x.Equals(y))
                {
                    return false;
                }
            }

            return true;
        }

        if (list1 == null && list2 == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the names of included properties whose current value differs from the snapshot.
    /// List-valued properties compare by element order, not by reference.
    /// </summary>
    public string[] GetPropertiesChanged()
    {
        var propertiesChanged = new List<string>();

        if (fieldGroups != null)
        {
            foreach (var fieldGroup in fieldGroups)
            {
                if (fieldGroup.GetIncludeInSave())
                {
                    bool changed = false;
                    // The current value is read live from the object, which bindings have already
                    // updated. The stored value is the original.
                    var originalValue = fieldGroup.GetProperty()?.GetValue(fieldGroup.GetEditObject());

                    if (originalValue != null)
                    {
                        if (originalValue is IList)
                        {
                            if (!this.ListsEqual(originalValue as IList, fieldGroup.GetValue2() as IList))
                            {
                                changed = true;
                            }
                        }
                        else if (!originalValue.Equals(fieldGroup.GetValue2()))
                        {
                            changed = true;
                        }
                    }
                    else if (fieldGroup.GetValue2() != null)
                    {
                        if (fieldGroup.GetValue2() is IList)
                        {
                            if (!this.ListsEqual(fieldGroup.GetValue2() as IList, originalValue as IList))
                            {
                                changed = true;
                            }
                        }
                        else if (!fieldGroup.GetValue2().Equals(originalValue))
                        {
                            changed = true;
                        }
                    }

                    if (changed)
                    {
                        propertiesChanged.Add(fieldGroup.GetProperty()?.Name);
                    }
                }
            }
        }

        return propertiesChanged.ToArray();
    }

    private View MakeLabelWithIconHeightTouchable(string text, ListViewParameters listViewParameters)
    {
        var grid = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
        };

        grid.Margin = new Thickness(0, 20, 0, 0);

        grid.HeightRequest = 48;

        var label = ControlFactory.CreateLabel(text, 17, 1);
        label.HorizontalOptions = LayoutOptions.Start;
        label.VerticalOptions = LayoutOptions.Center;

        var button = new ExtendedButton();
        button.Icon = FontIconFactory.GetFontIconSource(listViewParameters.AddSymbol);
        button.IconSize = Device.RuntimePlatform == Device.UWP ? 20 : 24;
        button.TextColor = Theme.ForegroundColor;
        button.HorizontalOptions = LayoutOptions.End;

        button.WidthRequest = 48;
        button.HeightRequest = 48;
        button.Clicked += (o, e) => listViewParameters.AddItemClicked(this.CloseCancellationToken);

        button.BackgroundColor = Color.Transparent;

        grid.Children.Add(label);
        grid.Children.Add(button);

        return grid;
    }

    /// <summary>
    /// Records that a drag-reorder happened, so that after a save the bound collections raise a
    /// reset and views re-sync with the saved order.
    /// </summary>
    public void MoveItem(ExtendedCollectionView collectionView, int indexOfDraggedItem, int indexOfHoveredItem)
    {
        moved = true;
        CollectionViewExtensions.MoveItem(collectionView, indexOfDraggedItem, indexOfHoveredItem);
    }

    private View MakeCollectionView(string text, IList itemsSource, ListViewParameters listViewParameters)
    {
        var collectionView = ControlFactory.CreateCollectionView(44);
        collectionView.SelectionMode = SelectionMode.None;
        collectionView.BackgroundColor = Color.Transparent;
        collectionView.CanReorderItems = true;
        collectionView.MoveItemDelegate = this;

        collectionView.ItemsSource = itemsSource;

        if (Device.RuntimePlatform == Device.UWP)
        {
            collectionView.BorderWidth = 2;
        }
        else
        {
            collectionView.BorderWidth = 1;
            collectionView.BorderColor = Theme.ForegroundColor;
        }

        collectionView.ItemTemplate = CollectionViewTemplates.GenerateDefaultTemplate(listViewParameters.NamePath, Theme.ForegroundColor);

        if (listViewParameters.ItemClicked != null)
        {
            collectionView.ItemClicked += (o1, o2) => listViewParameters.ItemClicked(o2);
        }

        var grid = new Grid();

        grid.Children.Add(new BoxView { HeightRequest = 44 });
        grid.Children.Add(collectionView);

        return grid;
    }

    private CheckBox MakeCheckbox(string propName)
    {
        var checkbox = new CheckBox
        {
            Color = Device.RuntimePlatform == Device.UWP ? Theme.AccentColor : Theme.ForegroundColor,
        };

        checkbox.SetBinding(CheckBox.IsCheckedProperty, new Binding(propName, BindingMode.TwoWay, source: EditObject));

        return checkbox;
    }

    private Entry MakeIntField(string propName, int editValue)
    {
        var entry = ControlFactory.CreateEntry(null);
        entry.Text = editValue.ToString();
        entry.Keyboard = Keyboard.Numeric;

        entry.SetBinding(Entry.TextProperty, new Binding(propName, BindingMode.TwoWay, source: EditObject));

        return entry;
    }

    private Entry MakePasswordField(string propName, string editValue)
    {
        return this.MakePasswordField(propName, editValue, this.EditObject);
    }

    private Entry MakePasswordField(string propName, string editValue, object bindableObject)
    {
        var entry = ControlFactory.CreateEntry(null);
        entry.IsPassword = true;
        entry.Text = editValue;
        entry.SetBinding(Entry.TextProperty, new Binding(propName, BindingMode.TwoWay, source: bindableObject));

        return entry;
    }

    private View MakeFullWidthPicker(string propName, CollectionForEditor itemsSource)
    {
        var picker = ControlFactory.CreateComboBox();
        picker.EditorItems = itemsSource;
        picker.HorizontalContentAlignment = LayoutAlignment.Start;

        picker.SetBinding(Selector.SelectedValueProperty, new Binding(propName, BindingMode.TwoWay, source: EditObject));
        picker.SelectedIndexChangedByRenderer += (o, a) => this.OnComboBoxChanged(picker, propName);
        picker.IconSpacing = 17;
        picker.ShowIconAsMonochrome = true;
        picker.IconSize = 24;
        picker.ItemPadding = new Thickness(18, 0, 0, 0);

        if (Device.RuntimePlatform == Device.UWP)
        {
            picker.BorderColor = Theme.IsDarkBackground ? Color.FromHex("#858585") : Color.FromHex("#858585");
            picker.BorderWidth = 2;
            picker.HeightRequest = 48;
        }
        else
        {
            picker.BorderWidth = 1;
            picker.BorderColor = Theme.ForegroundColor.MultiplyAlpha(0.705);
            picker.HeightRequest = 46;
        }

        return picker;
    }

    public void SetPageImage(Page page, object newValue)
    {
        var imageName = newValue as string;
        if (imageName != null && !string.IsNullOrEmpty(imageName))
        {
            page.SetValue(PageAttachedProperties.BackgroundImageProperty, BackgroundImageHelper.GetPathFromFileName(imageName));
            return;
        }

        // Reset to the current image.
        page.SetValue(PageAttachedProperties.BackgroundImageProperty, BackgroundImageHelper.GetPathFromFileName(BackgroundImageHelper.GetDefaultBackgroundImage(EditObject)));
    }

    private View MakeBackgroundImageField(PropertyInfo prop, string propName)
    {
        var button = new ExtendedButton
        {
            ShowIconAsMonochrome = true,
            TextColor = Theme.ForegroundColor,
            BackgroundColor = Color.Transparent,
            FontSize = 15,
        };

        button.Clicked += (o, a) => this.ShowPropertyValuePage(prop);

        button.HorizontalContentAlignment = LayoutAlignment.Start;
        button.SetBinding(Xamarin.Forms.Button.TextProperty, new Binding(propName, BindingMode.OneWay, new StringFormatConverter("Default"), null, null, EditObject));

        button.IconPosition = global::Xamarin.Forms.Extended.IconPosition.Left;
        button.Icon = FontIconFactory.GetFontIconSource(FontSymbol.ChevronRight);
        button.IconSpacing = 17;
        button.ShowIconAsMonochrome = true;
        button.IconSize = 24;

        button.HeightRequest = 48;
        button.CornerRadius = 0;

        if (Device.RuntimePlatform == Device.UWP)
        {
            button.BorderColor = Theme.IsDarkBackground ? Color.FromHex("#858585") : Color.FromHex("#858585");
            button.BorderWidth = 2;

            button.Padding = new Thickness(16, 0, 0, 0);
        }
        else
        {
            button.BorderWidth = 1;
            button.BorderColor = Theme.ForegroundColor;

            button.Padding = new Thickness(17, 0, 0, 0);
        }

        return button;
    }

    private async void ShowPropertyValuePage(PropertyInfo prop)
    {
        try
        {
            if (!startIsDarkBackground.HasValue)
            {
                startIsDarkBackground = AppManagerBase.Current.IsDarkTheme();
            }

            var imagePage = new BackgroundImagePage(BackgroundImageHelper.GetDefaultBackgroundImage(EditObject));
            this.SetPageImage(imagePage, prop.GetValue(EditObject));

            imagePage.ImageSelected += (sender, value) =>
            {
                prop.SetValue(EditObject, value);
                this.SetPageImage(this, value);
                App.Current.Manager.PopPage();
            };

            await App.Current.Manager.PushPage(imagePage);
        }
        catch
        {
        }
    }

    private View MakePickerField(string propName, CollectionForEditor pickerItemsSource)
    {
        var picker = ControlFactory.CreateComboBox();
        picker.EditorItems = pickerItemsSource;
        picker.HorizontalContentAlignment = LayoutAlignment.Start;

        picker.SetBinding(Selector.SelectedValueProperty, new Binding(propName, BindingMode.TwoWay, source: EditObject));
        picker.SelectedIndexChangedByRenderer += (o, a) => this.OnComboBoxChanged(picker, propName);

        if (Device.RuntimePlatform == Device.UWP)
        {
            picker.BorderColor = Theme.IsDarkBackground ? Color.FromHex("#858585") : Color.FromHex("#858585");
            picker.BorderWidth = 2;
            picker.ItemPadding = new Thickness(12, 0);

            // On UWP, pickers whose items have icons use the same spacing and height as the
            // full-width picker.
            if (pickerItemsSource.Where((i) => !string.IsNullOrEmpty(i.Icon)).Any())
            {
                picker.IconSpacing = 17;
                picker.ShowIconAsMonochrome = true;
                picker.IconSize = 24;
                picker.ItemPadding = new Thickness(18, 0, 0, 0);
                picker.HeightRequest = 48;
            }

            return picker;
        }

        var layout = new StackLayout
        {
            VerticalOptions = LayoutOptions.StartAndExpand,
            Padding = new Thickness(),
            Spacing = 0,
        };

        int leftAdjust = 0;
        int adjust = 0;

        switch (Device.RuntimePlatform)
        {
            case Device.Android:
                leftAdjust = 14;
                adjust = 4; // More comfortable
                break;
            case Device.iOS:
                leftAdjust = 18;
                adjust = 0;
                break;
        }

        // Android and iOS pickers carry their own inset. The negative outer margin pulls the
        // control left by that inset and the padding pushes the text back, so text lines up with
        // the labels while the underline starts at the text. For Android the inset is 14 and the
        // padding 18.
        picker.ItemPadding = new Thickness(leftAdjust + adjust, 0);

        var lineColor = Device.RuntimePlatform == Device.Android ? Theme.ForegroundColor.MultiplyAlpha(0.705) : Theme.ForegroundColor;
        var lineView = new BoxView { HorizontalOptions = LayoutOptions.Fill, Color = lineColor, HeightRequest = 1, Margin = new Thickness(leftAdjust + adjust, 0) };

        layout.Children.Add(picker);
        layout.Children.Add(lineView);

        layout.Margin = new Thickness(-leftAdjust, 0);

        return layout;
    }

    private View MakeAutoSuggestBox(PropertyInfo prop, CollectionForEditor itemsSource)
    {
        var picker = new dotMorten.Xamarin.Forms.AutoSuggestBox();
        picker.TextColor = Theme.ForegroundColor;
        picker.BackgroundColor = Color.Transparent;

        picker.UpdateTextOnSelect = true;

        // The suggest box has no binding. The value is written to the property only on unfocus or
        // submit, not on every keystroke.
        picker.Unfocused += (o, e) =>
        {
            prop.SetValue(EditObject, picker.Text);
            this.UpdateVisibilities();
        };

        picker.QuerySubmitted += (o, e) =>
        {
            prop.SetValue(EditObject, e.QueryText);
            this.UpdateVisibilities();
        };

        picker.SuggestionChosen += (o, e) =>
        {
        };

        picker.TextChanged += (o, e) =>
        {
            if (e.Reason == dotMorten.Xamarin.Forms.AutoSuggestionBoxTextChangeReason.UserInput)
            {
                if (!string.IsNullOrWhiteSpace(picker.Text) && itemsSource.Count > 0)
                {
                    var suggestions = itemsSource.Where((d) => d.DisplayName.StartsWith(picker.Text, StringComparison.CurrentCultureIgnoreCase)).Select((d) => d.DisplayName).ToList();

                    if (suggestions.Count > 0)
                    {
                        picker.ItemsSource = suggestions;
                    }
                    else
                    {
                        // This placeholder row is a selectable suggestion. Choosing it does
                        // nothing by itself, but UpdateTextOnSelect puts the text into the box,
                        // and it is saved on unfocus.
                        picker.ItemsSource = new string[] { "No results found" };
                    }
                }
                else
                {
                    picker.ItemsSource = null;
                }
            }
        };

        return picker;
    }

    public void InvokeOnMainThread(Action action)
    {
        Device.BeginInvokeOnMainThread(action);
    }

    private void OnComboBoxChanged(ComboBox picker, string propName)
    {
        // Picker events can fire while rollback resets values during Close, after which Editor and
        // fieldGroups are null.
        if (!isRaisingClosingEvent)
        {
            this.UpdateVisibilities();
        }
    }

    private Entry MakeReadOnlyField(string text)
    {
        var entry = ControlFactory.CreateEntry(null);
        entry.IsPassword = false;
        entry.IsReadOnly = true;

        if (Device.RuntimePlatform == Device.UWP)
        {
            entry.TextColor = Theme.IsDarkBackground ? Color.FromRgb(254, 254, 254).MultiplyAlpha(0.7) : Color.FromRgb(1, 1, 1).MultiplyAlpha(0.7);
        }
        else
        {
            entry.TextColor = Theme.ForegroundColor.MultiplyAlpha(0.7);
        }

        entry.SetBinding(Entry.TextProperty, new Binding(text, BindingMode.OneWay, source: EditObject));

        return entry;
    }

    private Entry MakeTextEntry(string propName, string text)
    {
        var entry = ControlFactory.CreateEntry(null);
        entry.Text = text;
        return entry;
    }

    private void UpdateVisibilities()
    {
        foreach (var fieldGroup in this.fieldGroups)
        {
            // The current visibility is passed as the fallback, so the editor decides visibility
            // from the values already edited. Only changed entries are touched.
            var editorVisible = this.Editor.IsVisible(fieldGroup.GetName(), fieldGroup.GetView().IsVisible);

            if (fieldGroup.GetView().IsVisible != editorVisible)
            {
                fieldGroup.GetLabel().IsVisible = editorVisible;
                fieldGroup.GetView().IsVisible = editorVisible;
            }
        }
    }

    private void CopyValues()
    {
        var nameFieldGroup = this.fieldGroups.Where((f) => f.GetName() == "Name").FirstOrDefault();
        // The entry is looked up by name. It is only present when the name property exists, so
        // FirstOrDefault can return null when ShowNameEditor is true but the type has no Name
        // property.
        if (this.ShowNameEditor && nameFieldGroup?.GetProperty() != null && this.Editor != null)
        {
            nameFieldGroup.GetProperty().SetValue(EditObject, this.nameEditor.Text);
        }
    }

    protected async void DeleteEditor()
    {
        try
        {
            App.Current.Manager.SetIsBusy(true);
            await this.Editor.Delete(this.CloseCancellationToken);

            // If the page was closed while Delete was awaited, stop here instead of closing again.
            // The catch block then returns quietly.
            this.CloseCancellationToken.ThrowIfCancellationRequested();

            this.Close(EditorResult.Delete);

            await App.Current.Manager.PopPage();
        }
        catch (Exception ex)
        {
            if (this.CloseCancellationToken.IsCancellationRequested)
                return;

            App.Current.Manager.SetIsBusy(false);

            this.UpdateVisibilities();

            await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
        }
    }

    private async void AcceptEntries()
    {
        // Name is validated before any busy state or save, so a bad name only shows an alert and
        // leaves the page open.
        if (this.ShowNameEditor && this.nameEditor != null && string.IsNullOrEmpty((this.nameEditor as Entry).Text))
        {
            await App.Current.Manager.DisplayAlert(null, "The Name property cannot be empty.  Please enter a valid name.", null, "OK");
            return;
        }
        else if (this.ShowNameEditor && this.nameEditor != null && !this.Editor.ValidateName((this.nameEditor as Entry).Text))
        {
            var text = $"The name '{(this.nameEditor as Entry).Text}' is already being used.  Please enter a unique name.";
            await App.Current.Manager.DisplayAlert(null, text, null, "OK");
            return;
        }

        try
        {
            App.Current.Manager.SetIsBusy(true);

            await this.Editor.PrepareSave(this.CloseCancellationToken);

            this.CloseCancellationToken.ThrowIfCancellationRequested();

            // Order matters: PrepareSave runs before the name is copied over, and Save runs after,
            // so Save sees the new name.
            this.CopyValues();

            await this.Editor.Save(this.CloseCancellationToken);
            // This must run before Close, because Close clears fieldGroups.
            this.ResetChangesToCollection();

            this.CloseCancellationToken.ThrowIfCancellationRequested();

            this.Close(EditorResult.Save);

            // A change in background brightness since the image picker was first opened means the
            // theme is re-applied instead of simply popping the page.
            if (this.startIsDarkBackground.HasValue && this.startIsDarkBackground.Value != AppManagerBase.Current.IsDarkTheme())
            {
                await AppManagerBase.Current.ApplyNewTheme();
            }
            else
            {
                await App.Current.Manager.PopPage();
            }
        }
        catch (Exception ex)
        {
            if (this.CloseCancellationToken.IsCancellationRequested)
                return;

            App.Current.Manager.SetIsBusy(false);

            this.UpdateVisibilities();

            await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
        }
    }

    private void SetIsEnabled(View view, string groupOwner, object groupValue)
    {
        var binding = new Binding(groupOwner, BindingMode.Default);
        binding.Converter = new EqualityConverter();
        binding.ConverterParameter = groupValue;
        binding.Source = EditObject;
        view.SetBinding(VisualElement.IsEnabledProperty, binding);
    }

    /// <summary>
    /// Inserts spaces at word boundaries in camel-case names. An uppercase letter after a lowercase
    /// one starts a word. With splitAcronyms, the last capital of an acronym that is followed by
    /// lowercase also starts a word. Example: "IPAddress" becomes "IP Address", and "RefreshRate"
    /// becomes "Refresh Rate".
    /// </summary>
    private string SplitWords(string text, bool splitAcronyms)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        // Doubling the length is a capacity hint: at most one space is added per character.
        var builder = new StringBuilder(text.Length * 2);
        builder.Append(text[0]);

        for (int i = 1; i < text.Length; i++)
        {
            if (char.IsUpper(text[i]))
            {
                if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                    (splitAcronyms && char.IsUpper(text[i - 1]) && i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                {
                    builder.Append(' ');
                }
            }

            builder.Append(text[i]);
        }

        return builder.ToString();
    }

    /// <summary>
    /// One form field: its control, its label, its reflected property, the object that property
    /// lives on, and the value snapshot taken at build time. For list properties the snapshot is a
    /// separate copy of the list.
    /// </summary>
    private sealed class EditorEntry
    {
        private string name;
        private View view;
        private View label;
        private string[] dependencies;
        private PropertyInfo property;
        private EditorType editorType;
        private object value;
        private bool includeInSave;
        private object editObject;

        public EditorEntry(string name, View view, View label, string[] dependencies, PropertyInfo property, EditorType editorType, object value, bool includeInSave, object editObject)
        {
            this.SetName(name);
            this.SetView(view);
            this.SetLabel(label);
            this.SetDependencies(dependencies);
            this.SetProperty(property);
            this.SetEditorType(editorType);
            this.SetValue(value);
            this.SetIncludeInSave(includeInSave);
            this.SetEditObject(editObject);
        }

        internal string GetName()
        {
            return this.name;
        }

        private void SetName(string value)
        {
            this.name = value;
        }

        internal View GetView()
        {
            return this.view;
        }

        private void SetView(View value)
        {
            this.view = value;
        }

        internal View GetLabel()
        {
            return this.label;
        }

        private void SetLabel(View value)
        {
            this.label = value;
        }

        internal string[] GetDependencies()
        {
            return this.dependencies;
        }

        private void SetDependencies(string[] value)
        {
            this.dependencies = value;
        }

        internal PropertyInfo GetProperty()
        {
            return this.property;
        }

        private void SetProperty(PropertyInfo value)
        {
            this.property = value;
        }

        internal EditorType GetEditorType()
        {
            return this.editorType;
        }

        private void SetEditorType(EditorType value)
        {
            this.editorType = value;
        }

        internal object GetValue2()
        {
            return this.value;
        }

        private void SetValue(object value)
        {
            this.value = value;
        }

        internal bool GetIncludeInSave()
        {
            return this.includeInSave;
        }

        private void SetIncludeInSave(bool value)
        {
            this.includeInSave = value;
        }

        internal object GetEditObject()
        {
            return this.editObject;
        }

        private void SetEditObject(object value)
        {
            this.editObject = value;
        }
    }

    /// <summary>
    /// Two-way bridge between a property and a bool. It is true when the property value equals the
    /// parameter. Setting it to true writes the parameter back, and false passes the bool through
    /// unchanged. Convert throws when the bound value is null.
    /// </summary>
    internal sealed class EqualityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value.Equals(true))
            {
                return value;
            }

            return parameter;
        }
    }
}
}
