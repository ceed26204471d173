/*
 * Tree panel that shows navigation items and wires Copy, Paste and Delete commands to its
 * TreeView. Tree selection follows the view model: when the selected navigation item changes, each
 * generated container is marked selected only if its data context is that item. Copy serializes
 * the selected data contexts, together with the project directory, into clipboard text. Paste
 * deserializes that text and appends NavigationItem entries to the collection resolved from the
 * first selected item. Delete removes the selected NavigationItems through the view model. Paste
 * and Delete both mark the file dirty.
 */
using AlveMex.Data;
using ICSharpCode.WpfDesign.Designer.OutlineView;
using System;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Converters
{
    public sealed partial class NavigationTreePanel : UserControl
    {
        public NavigationTreePanel()
        {
            InitializeComponent();
            // Subscribed at construction so that the tree reflects selections made elsewhere in
            // the application.
            GetViewModel().SelectedNavigationItemChanged += OnSelectedNavigationItemChanged;

            ICSharpCode.WpfDesign.Designer.ExtensionMethods.AddCommandHandler(TreeView, ApplicationCommands.Copy, OnCopy, OnCanCopy);
            ICSharpCode.WpfDesign.Designer.ExtensionMethods.AddCommandHandler(TreeView, ApplicationCommands.Paste, OnPaste, OnCanPaste);
            ICSharpCode.WpfDesign.Designer.ExtensionMethods.AddCommandHandler(TreeView, ApplicationCommands.Delete, OnDelete, OnCanDelete);
        }

        private global::AlveMex.AppViewModel GetViewModel()
        {
            return global::AlveMex.AppViewModel.Current;
        }

        bool CanCopy()
        {
            return IsRootUnselected();
        }

        /// <summary>
        /// Returns false when the DraggedItem container, where selection updates begin, is among
        /// the selected containers, and this disables both Copy and Delete. ToArray takes a
        /// snapshot of the selection before the loop.
        /// </summary>
        bool IsRootUnselected()
        {
            foreach (var item in TreeView.Selection.ToArray())
            {
                if (item == DraggedItem) return false;
            }
            return true;
        }

        /// <summary>
        /// The paste target is resolved in order: page items for the first selected container, then
        /// navigation items. With nothing selected the result is null, and Paste is disabled.
        /// </summary>
        IList GetTargetCollection()
        {
            var item = TreeView.Selection.FirstOrDefault();
            if (item != null)
            {
                var list = TreeView.GetPageItemsForDrop(item);
                if (list != null) return list;
                return TreeView.GetNavigationItemsForDrop(item);
            }
            return null;
        }

        /// <summary>
        /// Paste is enabled only when a target collection exists and the clipboard text contains a
        /// fixed marker string. Clipboard access can throw, for example while another process holds
        /// the clipboard, so the error is shown and the answer is "not pasteable".
        /// </summary>
        bool CanPaste()
        {
            try
            {
                if (GetTargetCollection() != null && Clipboard.ContainsText() && Clipboard.GetText().Contains(StringTable.qt(0x70C84445)))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringTable.qt(0x70C80B09), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        void OnSelectedNavigationItemChanged(object sender, NavigationItem item)
        {
            UpdateSelection(DraggedItem, item);
            // When no item is selected, the top container is marked selected as a fallback.
            if (item == null) global::MultiSelectTreeView.MultiSelectTreeView.SetIsItemSelected(DraggedItem, true);
        }

        /// <summary>
        /// Walks the containers recursively. ContainerFromItem returns null for children whose
        /// containers have not been generated, such as those in collapsed branches. Those children
        /// are skipped and keep their earlier selection state.
        /// </summary>
        void UpdateSelection(DragTreeViewItem treeItem, NavigationItem item)
        {
            bool isSelected = treeItem.DataContext == item;
            global::MultiSelectTreeView.MultiSelectTreeView.SetIsItemSelected(treeItem, isSelected);

            foreach (var child in treeItem.Items)
            {
                var childItem = treeItem.ItemContainerGenerator.ContainerFromItem(child) as DragTreeViewItem;
                if (childItem != null) UpdateSelection(childItem, item);
            }
        }

        void CopySelection()
        {
            try
            {
                // An empty selection, or one whose first data context is null, copies nothing, and
                // the clipboard keeps its earlier content.
                var objects = TreeView.Selection.Select(selected => selected.DataContext).ToArray();
                var item = objects.FirstOrDefault();
                if (objects.Length > 0 && item != null)
                {
                    Clipboard.SetText(AlveMex.Designer.SerializationHelper.Serialize(new ClipboardData
                    {
                        Location = GetViewModel().ProjectDirectory,
                        Items = objects,
                    }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringTable.qt(0x70C80B09), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void DeleteSelection()
        {
            // The selection is copied with ToArray because deleting items changes the tree and its
            // selection during the loop. The dirty flag is set even when nothing was deleted.
            foreach (var item in TreeView.Selection.ToArray())
            {
                var dataContext = item.DataContext;
                if (dataContext is NavigationItem)
                {
                    GetViewModel().DeleteNavigationItem(dataContext as NavigationItem);
                }
            }
            GetViewModel().IsFileDirty = true;
        }

        void PasteFromClipboard()
        {
            try
            {
                IList sourceContainer = GetTargetCollection();
                if (sourceContainer != null)
                {
                    // File drop lists are ignored; only serialized clipboard text is handled.
                    // Entries in the data that are not NavigationItem are skipped.
                    if (!Clipboard.ContainsFileDropList())
                    {
                        ClipboardData clipboardData = AlveMex.Designer.SerializationHelper.DeserializeClipboardData();

                        if (clipboardData != null)
                        {
                            foreach (object item in clipboardData.Items)
                            {
                                if (item is NavigationItem)
                                {
                                    sourceContainer.Add(item);
                                }
                            }
                            GetViewModel().IsFileDirty = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringTable.qt(0x70C80B09), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void OnCopy() { CopySelection(); }
        bool OnCanCopy() { return CanCopy(); }
        void OnPaste() { PasteFromClipboard(); }
        bool OnCanPaste() { return CanPaste(); }
        void OnDelete() { DeleteSelection(); }
        bool OnCanDelete() { return IsRootUnselected(); }
    }
}
