/*
 * Wraps one static design surface and outline tree in a facade that the rest of the designer calls
 * to load and save XAML, manage selection, switch tools, reorder elements and use the clipboard.
 * LoadDesigner must run first: it builds a design context, attaches the outline to its root item
 * and subscribes to the context's selection, tool and undo services. Selection changes push the
 * primary selection into the grid given by SetPropertyGridView. Tool and undo changes are
 * forwarded to handlers added through the Add and Remove methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.Extensions;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.PropertyGrid;
using ICSharpCode.WpfDesign.XamlDom;

public static partial class DesignerHost
{
    /// <summary>
    /// Handlers added through AddCurrentToolChanged; raised with a null sender, and only when the
    /// pointer tool becomes current.
    /// </summary>
    static EventHandler currentToolChanged;
    /// <summary>
    /// Handlers added through AddUndoStackChanged; raised on every change of the undo stack.
    /// </summary>
    static EventHandler undoStackChanged;
    static DesignSurface designSurface;
    static Outline outline;
    static PropertyGridView propertyGridView;
    /// <summary>
    /// Starts true, is set true by SelectRootItem and false by SelectItem; ClearSelection leaves it
    /// unchanged, so it can stay true after the selection is emptied.
    /// </summary>
    static bool rootSelected;

    /// <summary>
    /// Runs once before first use. It registers this assembly's editors, installs default value
    /// providers for item sizes, the icon element's icon and the button text, and creates the
    /// surface and outline, which are never replaced.
    /// </summary>
    static DesignerHost()
    {
        rootSelected = true;
        EditorManager.RegisterAssembly(typeof(DesignerHost).Assembly);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.ComboBox), AlveMex.Controls.ComboBox.ItemHeightProperty, GetComboBoxItemHeight);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.GridView), AlveMex.Controls.GridView.ItemHeightProperty, GetGridViewItemHeight);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.GridView), AlveMex.Controls.GridView.ItemWidthProperty, GetGridViewItemWidth);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.MediaBrowser), AlveMex.Controls.MediaBrowser.ItemHeightProperty, GetMediaBrowserItemHeight);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.IconElement), AlveMex.Controls.IconElement.IconProperty, GetIconElementIcon);
        DefaultPropertyValues.AddDefaultPropertyValue(typeof(AlveMex.Controls.Button), AlveMex.Controls.Button.TextProperty, GetButtonText);
        designSurface = new DesignSurface();
        outline = new Outline();
        ICSharpCode.WpfDesign.Designer.ExtensionMethods.AddCommandHandler(outline, ApplicationCommands.Delete, DeleteOutlineSelection);
    }

    public static void AddCurrentToolChanged(EventHandler handler)
    {
        currentToolChanged += handler;
    }

    public static void RemoveCurrentToolChanged(EventHandler handler)
    {
        currentToolChanged -= handler;
    }

    public static void AddUndoStackChanged(EventHandler handler)
    {
        undoStackChanged += handler;
    }

    public static void RemoveUndoStackChanged(EventHandler handler)
    {
        undoStackChanged -= handler;
    }

    /// <summary>
    /// Each service getter returns null while no design context exists, so callers check for null
    /// or run only after LoadDesigner.
    /// </summary>
    static OptionService GetOptionService()
    {
        if (designSurface.DesignContext != null)
        {
            return designSurface.DesignContext.Services.GetService<OptionService>();
        }
        return null;
    }

    public static DesignItem RegisterComponent(object component)
    {
        return designSurface.DesignContext.Services.Component.RegisterComponentForDesigner(component);
    }

    static ISelectionService GetSelectionService()
    {
        if (designSurface.DesignContext != null)
        {
            return designSurface.DesignContext.Services.Selection;
        }
        return null;
    }

    /// <summary>
    /// True once LoadDesigner has given the outline a root and false again after UnloadDesigner;
    /// IsDesignerLoaded checks the design context instead.
    /// </summary>
    public static bool IsLoaded
    {
        get
        {
            return outline != null && outline.Root != null;
        }
    }

    static IToolService GetToolService()
    {
        if (designSurface.DesignContext != null)
        {
            return designSurface.DesignContext.Services.Tool;
        }
        return null;
    }

    static UndoService GetUndoService()
    {
        if (designSurface.DesignContext != null)
        {
            return designSurface.DesignContext.Services.GetService<UndoService>();
        }
        return null;
    }

    public static void ClearSelection()
    {
        if (designSurface.IsLoaded && GetSelectionService() != null)
        {
            GetSelectionService().SetSelectedComponents(null);
        }
    }

    public static void SelectRootItem()
    {
        if (designSurface.IsLoaded && GetSelectionService() != null)
        {
            var rootItem = designSurface.DesignContext.RootItem;
            GetSelectionService().SetSelectedComponents(new DesignItem[] { rootItem });
            rootSelected = true;
        }
    }

    /// <summary>
    /// Calls SelectRootItem only when the last selection call was SelectItem, so repeated calls do
    /// not reset the selection again.
    /// </summary>
    public static void SelectRootIfNotSelected()
    {
        if (!rootSelected)
        {
            SelectRootItem();
        }
    }

    public static void SelectItem(DesignItem item)
    {
        if (designSurface.IsLoaded && GetSelectionService() != null)
        {
            GetSelectionService().SetSelectedComponents(new DesignItem[] { item });
            rootSelected = false;
        }
    }

    /// <summary>
    /// Forwards only switches to the pointer tool; a switch to a create tool raises nothing.
    /// </summary>
    static void OnCurrentToolChanged(object sender, EventArgs e)
    {
        if (GetToolService().CurrentTool == GetToolService().PointerTool)
        {
            RaiseCurrentToolChanged();
        }
    }

    static void OnUndoStackChanged(object sender, EventArgs e)
    {
        RaiseUndoStackChanged();
    }

    public static DesignItem GetPrimarySelection()
    {
        if (GetSelectionService() != null)
        {
            return GetSelectionService().PrimarySelection;
        }
        return null;
    }

    /// <summary>
    /// Requires a loaded design context.
    /// </summary>
    public static bool IsRootContentSet()
    {
        return designSurface.DesignContext.RootItem.ContentProperty.IsSet;
    }

    /// <summary>
    /// Detaches the handlers from the old context's services before loading, because the load
    /// replaces the context and the new services are fetched again afterwards.
    /// </summary>
    public static void LoadDesigner(XmlReader reader)
    {
        if (outline != null)
        {
            outline.Root = null;
        }
        var settings = new XamlLoadSettings();
        settings.TypeFinder.RegisterAssembly(typeof(AlveMex.Controls.Label).Assembly);
        settings.DesignerAssemblies.Add(typeof(DesignerHost).Assembly);
        if (GetToolService() != null)
        {
            GetToolService().CurrentToolChanged -= OnCurrentToolChanged;
        }
        if (GetSelectionService() != null)
        {
            GetSelectionService().SelectionChanged -= OnSelectionChanged;
        }
        designSurface.LoadDesigner(reader, settings);
        // For a Tile root, each design-time dimension below 1 is set to 157 before the outline is
        // built.
        if (outline != null && designSurface.DesignContext != null && designSurface.DesignContext.RootItem != null)
        {
            var rootItem = designSurface.DesignContext.RootItem;
            if (rootItem.Component is AlveMex.Controls.Tile tile)
            {
                if (DesignTimeProperties.GetDesignHeight(tile) < 1)
                {
                    rootItem.Properties.GetAttachedProperty(DesignTimeProperties.DesignHeightProperty).SetValue(157);
                }
                if (DesignTimeProperties.GetDesignWidth(tile) < 1)
                {
                    rootItem.Properties.GetAttachedProperty(DesignTimeProperties.DesignWidthProperty).SetValue(157);
                }
            }
            outline.Root = OutlineNode.Create(designSurface.DesignContext.RootItem);
        }
        // These subscriptions expect the load to have produced a context; without one the getters
        // return null and these lines throw.
        GetSelectionService().SelectionChanged += OnSelectionChanged;
        GetToolService().CurrentToolChanged += OnCurrentToolChanged;
        GetUndoService().UndoStackChanged += OnUndoStackChanged;
    }

    /// <summary>
    /// Returns the name scope of the root's XAML object, or null when the surface, context, root or
    /// XAML object is null or the root is not a XamlDesignItem.
    /// </summary>
    public static NameScope GetNameScope() => (GetDesignSurface()?.DesignContext?.RootItem as ICSharpCode.WpfDesign.Designer.Xaml.XamlDesignItem)?.XamlObject is { } xObj ? NameScopeHelper.GetNameScopeFromObject(xObj) as NameScope : null;

    /// <summary>
    /// The grid shows the primary selection only if it has a parent or is the root item, and is
    /// cleared otherwise, including when nothing is selected; SetPropertyGridView must have been
    /// called first.
    /// </summary>
    static void OnSelectionChanged(object sender, DesignItemCollectionEventArgs e)
    {
        var primarySelection = GetSelectionService().PrimarySelection;
        if (primarySelection != null && (primarySelection.Parent != null || ObjectCloner.IsRootItem(primarySelection)))
        {
            propertyGridView.SelectedItems = new DesignItem[] { primarySelection };
            return;
        }
        propertyGridView.SelectedItems = null;
    }

    static void RaiseCurrentToolChanged()
    {
        currentToolChanged?.Invoke(null, new EventArgs());
    }

    static void RaiseUndoStackChanged()
    {
        undoStackChanged?.Invoke(null, new EventArgs());
    }

    public static void SwitchToPointerTool()
    {
        GetToolService().CurrentTool = GetToolService().PointerTool;
    }

    /// <summary>
    /// Writes nothing when no design context exists.
    /// </summary>
    public static void SaveDesigner(XmlWriter writer)
    {
        if (designSurface.DesignContext != null)
        {
            designSurface.SaveDesigner(writer);
        }
    }

    /// <summary>
    /// Only makes the tool current; no item is added until the tool is used on the surface.
    /// </summary>
    public static void UseCreateTool(Type componentType)
    {
        var tool = new CreateComponentTool(componentType);
        GetToolService().CurrentTool = tool;
    }

    public static void SetPropertyGridView(PropertyGridView view)
    {
        propertyGridView = view;
    }

    public static bool IsDesignerLoaded()
    {
        return designSurface != null && designSurface.DesignContext != null && designSurface.DesignContext.RootItem != null;
    }

    /// <summary>
    /// Adds the item straight to the root without the tool, passing NaN for both size dimensions.
    /// </summary>
    public static void AddComponentOfType(Type componentType)
    {
        CreateComponentTool.AddItemWithDefaultSize(designSurface.DesignContext.RootItem, componentType, new Size(double.NaN, double.NaN));
    }

    /// <summary>
    /// Clears the outline first so it no longer holds items of the unloaded document.
    /// </summary>
    public static void UnloadDesigner()
    {
        outline.Root = null;
        designSurface.UnloadDesigner();
    }

    /// <summary>
    /// Panel children draw in collection order, so moving the item to the end puts it in front.
    /// Items whose parent property is not a collection are left alone, and a primary selection is
    /// expected.
    /// </summary>
    public static void BringToFront()
    {
        var item = GetPrimarySelection();
        if (item.ParentProperty == null || !item.ParentProperty.IsCollection)
        {
            return;
        }
        var elements = item.ParentProperty.CollectionElements;
        elements.Remove(item);
        elements.Add(item);
    }

    /// <summary>
    /// Inserting at index 0 draws the item beneath its siblings.
    /// </summary>
    public static void SendToBack()
    {
        var item = GetPrimarySelection();
        if (item.ParentProperty == null || !item.ParentProperty.IsCollection)
        {
            return;
        }
        var elements = item.ParentProperty.CollectionElements;
        elements.Remove(item);
        elements.Insert(0, item);
    }

    /// <summary>
    /// Example: in [a, b, c], moving c removes it, lowers 2 to 1 and inserts it between a and b;
    /// for the first item the index becomes -1 and is clamped to 0, so nothing moves.
    /// </summary>
    public static void MoveSelectedEarlier()
    {
        var item = GetPrimarySelection();
        if (item.ParentProperty == null || !item.ParentProperty.IsCollection)
        {
            return;
        }
        IList<DesignItem> elements = item.ParentProperty.CollectionElements;
        int index = elements.IndexOf(item);
        elements.RemoveAt(index);
        index--;
        elements.Insert(index < 0 ? 0 : index, item);
    }

    /// <summary>
    /// The count is taken after removal, so it is the largest valid insert index. Example: in [a,
    /// b, c], moving a gives index 1 and count 2 and places a after b; for c, index 3 exceeds count
    /// 2 and is clamped, so c stays last.
    /// </summary>
    public static void MoveSelectedLater()
    {
        var item = GetPrimarySelection();
        if (item.ParentProperty == null || !item.ParentProperty.IsCollection)
        {
            return;
        }
        IList<DesignItem> elements = item.ParentProperty.CollectionElements;
        int index = elements.IndexOf(item);
        elements.RemoveAt(index);
        int count = elements.Count;
        index++;
        elements.Insert(index > count ? count : index, item);
    }

    /// <summary>
    /// Changes the one static brush used by the selection rectangles, so the new color affects
    /// every rectangle drawn with it.
    /// </summary>
    public static void SetSelectionBrushColor(Color color)
    {
        SelectedElementRectangleExtension.Brush.Color = color;
    }

    public static DesignSurface GetDesignSurface()
    {
        return designSurface;
    }

    public static void CutSelection()
    {
        designSurface.Cut();
    }

    public static void CopySelection()
    {
        designSurface.Copy();
    }

    public static bool CanCopyOrCutSelection()
    {
        return designSurface.CanCopyOrCut();
    }

    public static void PasteSelection()
    {
        designSurface.Paste();
    }

    public static bool CanPasteSelection()
    {
        return designSurface.CanPaste();
    }

    public static System.Windows.Controls.ContentControl GetOutline()
    {
        return outline;
    }

    /// <summary>
    /// Null when no context exists or nothing is selected.
    /// </summary>
    public static Type GetSelectedComponentType()
    {
        if (GetSelectionService() != null && GetSelectionService().PrimarySelection != null)
        {
            return GetSelectionService().PrimarySelection.ComponentType;
        }
        return null;
    }
}
