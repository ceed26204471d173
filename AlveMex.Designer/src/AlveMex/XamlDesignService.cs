/*
 * Hosts one shared WPF design surface and its outline tree behind static methods for loading and
 * saving XAML, selecting items, choosing tools, reordering children and clipboard work. The static
 * constructor registers this assembly's editors and default property values for the custom
 * controls, then builds the surface and outline once. Load replaces the document: it detaches the
 * selection and tool handlers, loads the XAML, gives a Tile root a fallback design size, rebuilds
 * the outline and reattaches handlers for selection, tool and undo-stack changes. Selection
 * changes go to the property grid supplied by SetPropertyGrid, and tool and undo changes come out
 * as the PointerToolActivated and IsDirtySet events.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using AlveMex.Controls;
using AlveMex.Designer.Controls;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.Extensions;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.PropertyGrid;
using ICSharpCode.WpfDesign.XamlDom;
using PropertyGridView = ICSharpCode.WpfDesign.Designer.PropertyGrid.PropertyGridView;

namespace AlveMex
{
    public static class XamlDesignService
    {
        /// <summary>
        /// Records whether the last selection made through this class was the root: SelectRoot sets
        /// it and SelectDesignItem clears it, while ClearSelection and selections made directly on
        /// the surface leave it unchanged.
        /// </summary>
        static bool _isRootPrimary = true;
        static DesignSurface DesignSurface;
        static Outline outline;
        static PropertyGridView PropertyGridView;

        /// <summary>
        /// Runs once, before the first use of any member, so the editors and defaults are in place
        /// before any document is loaded. Each lambda supplies a default value for one property of
        /// one control type, for example an item height of 30 for the ComboBox.
        /// </summary>
        static XamlDesignService()
        {
            EditorManager.RegisterAssembly(typeof(XamlDesignService).Assembly);

            DefaultPropertyValues.AddDefaultPropertyValue(
                    typeof(AlveMex.Controls.ComboBox),
                    AlveMex.Controls.ComboBox.ItemHeightProperty,
                    () => 30.0);

            DefaultPropertyValues.AddDefaultPropertyValue(
               typeof(AlveMex.Controls.GridView),
               AlveMex.Controls.GridView.ItemHeightProperty,
               () => 30.0);

            DefaultPropertyValues.AddDefaultPropertyValue(
                typeof(AlveMex.Controls.GridView),
                AlveMex.Controls.GridView.ItemWidthProperty,
                () => 60.0);

            DefaultPropertyValues.AddDefaultPropertyValue(
                typeof(MediaBrowser),
                MediaBrowser.ItemHeightProperty,
                () => 60.0);

            DefaultPropertyValues.AddDefaultPropertyValue(
               typeof(IconElement),
               IconElement.IconProperty,
               () => "Stop");

            DefaultPropertyValues.AddDefaultPropertyValue(
                typeof(AlveMex.Controls.Button),
                AlveMex.Controls.Button.TextProperty,
                () => "Button");

            DesignSurface = new DesignSurface();
            outline = new Outline();

            // A Delete issued in the outline is run against the design surface, so it acts on the
            // surface's current selection.
            outline.AddCommandHandler(ApplicationCommands.Delete, () =>
            {
                ApplicationCommands.Delete.Execute(null, DesignSurface);
            });
        }

        public static event EventHandler? PointerToolActivated;
        public static event EventHandler? IsDirtySet;

        /// <summary>
        /// Like the other service accessors below, this returns null while the surface has no
        /// design context, and each call asks the current context, so after a reload it gives that
        /// load's service.
        /// </summary>
        private static OptionService? OptionService
        {
            get
            {
                if (DesignSurface.DesignContext is not null)
                    return DesignSurface.DesignContext.Services.GetService<OptionService>();
                return null;
            }
        }

        /// <summary>
        /// Reads the design context without a null check, so a document must already be loaded.
        /// </summary>
        public static DesignItem RegisterComponentForDesigner(object value)
        {
            return DesignSurface.DesignContext.Services.Component.RegisterComponentForDesigner(value);
        }

        private static ISelectionService? SelectionService
        {
            get
            {
                if (DesignSurface.DesignContext is not null)
                    return DesignSurface.DesignContext.Services.
                      Selection;
                return null;
            }
        }

        /// <summary>
        /// True only while the outline shows a tree; Load sets the outline root only when a root
        /// item exists, and Unload and the start of Load clear it.
        /// </summary>
        public static bool IsLoaded
        {
            get
            {
                return outline is not null && outline.Root is not null;
            }
        }

        private static IToolService? ToolboxService
        {
            get
            {
                if (DesignSurface.DesignContext is not null)
                    return DesignSurface.DesignContext.Services.
                      Tool;
                return null;
            }
        }

        private static UndoService? UndoService
        {
            get
            {
                if (DesignSurface.DesignContext is not null)
                    return DesignSurface.DesignContext.Services.GetService<UndoService>();
                return null;
            }
        }

        public static void ClearSelection()
        {
            // Passing null as the selection clears it.
            if (DesignSurface.IsLoaded && SelectionService is not null)
            {
                SelectionService.SetSelectedComponents(null);
            }
        }

        public static void SelectRoot()
        {
            if (DesignSurface.IsLoaded && SelectionService is not null)
            {
                DesignItem root = DesignSurface.DesignContext.RootItem;
                SelectionService.SetSelectedComponents(new DesignItem[] { root });
                _isRootPrimary = true;
            }
        }

        /// <summary>
        /// Because the flag starts as true, this does nothing until SelectDesignItem has been
        /// called at least once.
        /// </summary>
        public static void EnsureRootIsPrimarySelection()
        {
            if (!_isRootPrimary)
                SelectRoot();
        }

        public static void SelectDesignItem(DesignItem item)
        {
            if (DesignSurface.IsLoaded && SelectionService is not null)
            {
                SelectionService.SetSelectedComponents(new DesignItem[] { item });
                _isRootPrimary = false;
            }
        }

        /// <summary>
        /// Hooked up only at the end of Load, after the tool service exists.
        /// </summary>
        static void CurrentToolChanged(object? sender, EventArgs e)
        {
            if (ToolboxService.CurrentTool == ToolboxService.PointerTool)
            {
                RaisePointerToolActivated();
            }
        }

        /// <summary>
        /// Any change to the undo stack, an undo or redo included, is reported as the document
        /// becoming dirty.
        /// </summary>
        static void OnUndoStackChanged(object? sender, EventArgs e)
        {
            RaiseIsDirtySet();
        }

        public static DesignItem? GetSelectedDesignItem()
        {
            if (SelectionService is not null)
                return SelectionService.PrimarySelection;
            return null;
        }

        /// <summary>
        /// Needs a loaded root; true when the root's content property holds a value.
        /// </summary>
        public static bool IsRootItemSet()
        {
            return DesignSurface.DesignContext.RootItem.ContentProperty.IsSet;
        }

        /// <summary>
        /// The outline is cleared first so it stops showing the tree of the previous document while
        /// the new one loads.
        /// </summary>
        public static void Load(XmlReader? r)
        {
            if (outline is not null)
                outline.Root = null;

            XamlLoadSettings settings = new XamlLoadSettings();
            settings.TypeFinder.RegisterAssembly(typeof(AlveMex.Controls.Label).Assembly);
            settings.DesignerAssemblies.Add(typeof(XamlDesignService).Assembly);

            // Remove event handlers, because otherwise they can act on the
            // SelectionService before it is reinitialized.
            if (ToolboxService is not null)
                ToolboxService.CurrentToolChanged -= CurrentToolChanged;
            if (SelectionService is not null)
                SelectionService.SelectionChanged -= HandleSelectionChanged;

            // This replaces the design context, so the service accessors return the new context's
            // services from here on.
            DesignSurface.LoadDesigner(r, settings);

            if (outline is not null && DesignSurface.DesignContext is not null && DesignSurface.DesignContext.RootItem is not null)
            {
                DesignItem rootItem = DesignSurface.DesignContext.RootItem;

                // Set a designer height and width for the root item, if one is not provided.
                if (rootItem.Component is Tile alveMexRoot)
                {
                    // A design size below 1, including an unset value of 0, counts as missing: a
                    // root with a design height of 0 is given 157, and one of 300 is left alone.
                    if (DesignTimeProperties.GetDesignHeight(alveMexRoot) < 1)
                        rootItem.Properties.GetAttachedProperty(DesignTimeProperties.DesignHeightProperty).SetValue(157);

                    if (DesignTimeProperties.GetDesignWidth(alveMexRoot) < 1)
                        rootItem.Properties.GetAttachedProperty(DesignTimeProperties.DesignWidthProperty).SetValue(157);
                }

                // Built from the new root, which makes IsLoaded true again.
                outline.Root = OutlineNode.Create(DesignSurface.DesignContext.RootItem);
            }

            // Throws a null reference exception if this event handler on the
            // SelectionService is not registered after the designer is loaded.
            SelectionService.SelectionChanged += HandleSelectionChanged;

            // Essentially the same.
            ToolboxService.CurrentToolChanged += CurrentToolChanged;

            // Unlike the selection and tool handlers, this one is not detached at the start of
            // Load.
            UndoService.UndoStackChanged += OnUndoStackChanged;
        }

        /// <summary>
        /// Yields a scope only when the root is a XAML-backed design item whose object carries a
        /// NameScope; every other case returns null.
        /// </summary>
        public static NameScope? GetNameScope()
        {
            if (GetDesignSurface()?.DesignContext?.RootItem is XamlDesignItem item)
            {
                if (NameScopeHelper.GetNameScopeFromObject(item.XamlObject) is NameScope scope)
                    return scope;
            }
            return null;
        }

        private static void HandleSelectionChanged(object? sender, DesignItemCollectionEventArgs e)
        {
            // The grid shows the primary selection only when that item has a parent or passes
            // IsAlveMexPage; a parentless item that is not a page, or an empty selection, clears
            // the grid.
            if (SelectionService.PrimarySelection is not null &&
                (SelectionService.PrimarySelection.Parent is not null ||
                SelectionService.PrimarySelection.IsAlveMexPage()))
            {
                PropertyGridView.SelectedItems = new DesignItem[] { SelectionService.PrimarySelection };
            }
            else
            {
                PropertyGridView.SelectedItems = null;
            }
        }

        private static void RaisePointerToolActivated()
        {
            if (PointerToolActivated is not null)
                PointerToolActivated(null, new EventArgs());
        }

        private static void RaiseIsDirtySet()
        {
            if (IsDirtySet is not null)
                IsDirtySet(null, new EventArgs());
        }

        public static void ResetTool()
        {
            // Switching back to the pointer tool raises CurrentToolChanged, which in turn raises
            // PointerToolActivated.
            ToolboxService.CurrentTool = ToolboxService.PointerTool;
        }

        public static void Save(XmlWriter xmlWriter)
        {
            if (DesignSurface.DesignContext is not null)
                DesignSurface.SaveDesigner(xmlWriter);
        }

        public static void SetTool(Type toolType)
        {
            // A new tool is made on each call; while it is current, drawing on the surface creates
            // a component of toolType.
            CreateComponentTool tool = new CreateComponentTool(toolType);
            ToolboxService.CurrentTool = tool;
        }

        public static void SetPropertyGrid(PropertyGridView view)
        {
            PropertyGridView = view;
        }

        public static bool IsRootItemValid()
        {
            if (DesignSurface is not null && DesignSurface.DesignContext is not null &&
                DesignSurface.DesignContext.RootItem is not null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void AddItemWithDefaultSize(Type toolType)
        {
            // NaN is the WPF value for an automatic size, so the new item gets no fixed width or
            // height.
            CreateComponentTool.AddItemWithDefaultSize(
              DesignSurface.DesignContext.RootItem, toolType, new Size(double.NaN, double.NaN));
        }

        /// <summary>
        /// Clearing the outline first makes IsLoaded false before the designer is unloaded.
        /// </summary>
        public static void Unload()
        {
            outline.Root = null;
            DesignSurface.UnloadDesigner();
        }

        public static void BringToFront()
        {
            DesignItem? selectedElement = GetSelectedDesignItem();
            // The four reorder methods act only on a child held in a collection property, such as
            // a panel's children, where position in the collection sets drawing order, with later
            // children drawn on top.
            if (selectedElement?.ParentProperty == null || !selectedElement.ParentProperty.IsCollection)
                return;

            // Removing and appending moves the item to the end: with A selected, [A,B,C] becomes
            // [B,C,A].
            ICollection<DesignItem> col = selectedElement.ParentProperty.CollectionElements;
            col.Remove(selectedElement);
            col.Add(selectedElement);
        }

        public static void SendToBack()
        {
            DesignItem? selectedElement = GetSelectedDesignItem();
            if (selectedElement?.ParentProperty == null || !selectedElement.ParentProperty.IsCollection)
                return;

            var col = selectedElement.ParentProperty.CollectionElements;
            col.Remove(selectedElement);
            col.Insert(0, selectedElement);
        }

        public static void SendBackward()
        {
            DesignItem? selectedElement = GetSelectedDesignItem();
            if (selectedElement?.ParentProperty == null || !selectedElement.ParentProperty.IsCollection)
                return;

            var col = selectedElement.ParentProperty.CollectionElements;
            var index = col.IndexOf(selectedElement);
            col.RemoveAt(index);
            // The index is clamped at 0, so the first item stays first; with C selected, [A,B,C]
            // drops C from index 2 and reinserts it at 1, giving [A,C,B].
            col.Insert(index - 1 < 0 ? 0 : index - 1, selectedElement);
        }

        public static void BringForward()
        {
            DesignItem? selectedElement = GetSelectedDesignItem();
            if (selectedElement?.ParentProperty == null || !selectedElement.ParentProperty.IsCollection)
                return;

            var col = selectedElement.ParentProperty.CollectionElements;
            var index = col.IndexOf(selectedElement);
            col.RemoveAt(index);
            // The count is read after removal, so it is one smaller; for the last of three items,
            // index 2 becomes 3, which exceeds 2, so it goes back at 2 and stays last.
            var max = col.Count;
            col.Insert(index + 1 > max ? max : index + 1, selectedElement);
        }

        public static void UpdateAdornerColor(Color color)
        {
            // The brush is a single shared static instance, so every selection rectangle that uses
            // it changes color at once.
            SelectedElementRectangleExtension.Brush.Color = color;
        }

        public static DesignSurface? GetDesignSurface()
        {
            return DesignSurface;
        }

        public static void Cut()
        {
            DesignSurface.Cut();
        }

        public static void Copy()
        {
            DesignSurface.Copy();
        }

        public static bool CanCopyOrCut()
        {
            return DesignSurface.CanCopyOrCut();
        }

        public static void Paste()
        {
            DesignSurface.Paste();
        }

        public static bool CanPaste()
        {
            return DesignSurface.CanPaste();
        }

        /// <summary>
        /// Returns the same Outline instance created by the static constructor, typed as a
        /// ContentControl.
        /// </summary>
        public static ContentControl GetOutline()
        {
            return outline;
        }

        /// <summary>
        /// Gives the component type of the primary selection, or null when nothing is selected or
        /// no document is loaded.
        /// </summary>
        public static Type? GetSelectedType()
        {
            if (SelectionService is not null && SelectionService.PrimarySelection is not null)
                return SelectionService.PrimarySelection.ComponentType;
            return null;
        }
    }
}
