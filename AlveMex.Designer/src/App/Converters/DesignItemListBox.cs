using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign;

namespace App.Converters
{
    /// <summary>
    /// Lists the design items of a collection (its ItemsSource, e.g. a DesignItemProperty's CollectionElements)
    /// and edits it: adds an item, removes the selected ones, moves the selected one up or down.
    /// </summary>
    public class DesignItemListBox : ListBox
    {
        public DesignItemListBox()
        {
            SelectionMode = SelectionMode.Extended;
        }

        private IList<DesignItem> DesignItems => ItemsSource as IList<DesignItem>;

        /// <summary>Adds a new element of the collection's element type and selects it.</summary>
        internal void AddItem()
        {
            // The collection property holding the items: an item's parent property, or for an empty list the dialog's PropertyNode.
            var property = DesignItems?.FirstOrDefault()?.ParentProperty ?? (Window.GetWindow(this) as PropertyEditorDialog)?.PropertyNode;
            var services = property?.DesignItem?.Services?.Component;
            var type = property?.ReturnType.GetInterfaces().Append(property.ReturnType)
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))?.GetGenericArguments()[0];
            // The type needs a public parameterless constructor; an abstract element type cannot be added.
            if (DesignItems == null || services == null || type == null || type.IsAbstract)
                return;
            var item = services.RegisterComponentForDesigner(Activator.CreateInstance(type));
            DesignItems.Add(item);
            Refresh(item);
        }

        /// <summary>Removes the selected items.</summary>
        internal void RemoveSelectedItems()
        {
            if (DesignItems == null)
                return;
            foreach (var item in SelectedItems.Cast<DesignItem>().ToList())
                DesignItems.Remove(item);
            Refresh(null);
        }

        /// <summary>Moves the selected item one place up.</summary>
        internal void MoveSelectedItemUp()
        {
            Move(-1);
        }

        /// <summary>Moves the selected item one place down.</summary>
        internal void MoveSelectedItemDown()
        {
            Move(1);
        }

        private void Move(int offset)
        {
            var item = SelectedItem as DesignItem;
            if (DesignItems == null || item == null)
                return;
            var index = DesignItems.IndexOf(item);
            var target = index + offset;
            if (target < 0 || target >= DesignItems.Count)
                return;
            // Remove and insert (not Move) so a CollectionElements list moves the component in its list too.
            DesignItems.RemoveAt(index);
            DesignItems.Insert(target, item);
            Refresh(item);
        }

        /// <summary>A plain list does not tell the list box of changes, so the items are shown again.</summary>
        private void Refresh(DesignItem selected)
        {
            if (!(ItemsSource is System.Collections.Specialized.INotifyCollectionChanged))
                Items.Refresh();
            SelectedItem = selected;
        }
    }
}
