using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Converters
{
    /// <summary>
    /// Edits a list in place: the items on the left, the selected item's properties on the right,
    /// and buttons to add, remove and move items. Add creates the list's element type, or, with
    /// UseDropDownAddItemButton, offers the AvailableActionTypes by name.
    /// </summary>
    public sealed class ListEditorWindow : ToolWindowBase
    {
        private readonly ListBox itemsList;
        private readonly Button addButton;
        private IList actions;

        public ListEditorWindow()
        {
            Title = "Edit List";
            Width = 700;
            Height = 450;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current?.MainWindow;

            itemsList = new ListBox { Margin = new Thickness(4) };
            var propertyPanel = new PropertyPanel { Margin = new Thickness(4) };
            propertyPanel.SetBinding(PropertyPanel.SelectedObjectProperty, new Binding(nameof(ListBox.SelectedItem)) { Source = itemsList });

            addButton = new Button { Content = "Add", Margin = new Thickness(4), MinWidth = 70 };
            addButton.Click += (s, e) => OnAddClick();
            var removeButton = new Button { Content = "Remove", Margin = new Thickness(4), MinWidth = 70 };
            removeButton.Click += (s, e) => RemoveSelected();
            var upButton = new Button { Content = "Up", Margin = new Thickness(4), MinWidth = 70 };
            upButton.Click += (s, e) => MoveSelected(-1);
            var downButton = new Button { Content = "Down", Margin = new Thickness(4), MinWidth = 70 };
            downButton.Click += (s, e) => MoveSelected(1);
            var closeButton = new Button { Content = "Close", Margin = new Thickness(4), MinWidth = 70, IsCancel = true };
            closeButton.Click += (s, e) => Close();

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var button in new[] { addButton, removeButton, upButton, downButton })
                buttons.Children.Add(button);
            var bottom = new DockPanel();
            DockPanel.SetDock(closeButton, Dock.Right);
            bottom.Children.Add(closeButton);
            bottom.Children.Add(buttons);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(propertyPanel, 1);
            Grid.SetRow(bottom, 1);
            Grid.SetColumnSpan(bottom, 2);
            grid.Children.Add(itemsList);
            grid.Children.Add(propertyPanel);
            grid.Children.Add(bottom);
            Content = grid;
        }

        /// <summary>When true, Add shows a menu of AvailableActionTypes instead of adding the element type.</summary>
        public bool UseDropDownAddItemButton { get; set; }

        /// <summary>The types Add offers, by the name shown in its menu.</summary>
        public Dictionary<string, Type> AvailableActionTypes { get; set; }

        /// <summary>The list edited; changes go straight into it.</summary>
        public IList Actions
        {
            get => actions;
            set
            {
                actions = value;
                itemsList.ItemsSource = null;
                itemsList.ItemsSource = value;
                if (value != null && value.Count > 0)
                    itemsList.SelectedIndex = 0;
            }
        }

        private void OnAddClick()
        {
            if (actions == null)
                return;
            if (UseDropDownAddItemButton && AvailableActionTypes != null)
            {
                var menu = new ContextMenu { PlacementTarget = addButton };
                foreach (var entry in AvailableActionTypes)
                {
                    var menuItem = new MenuItem { Header = entry.Key };
                    var type = entry.Value;
                    menuItem.Click += (s, e) => AddItem(type);
                    menu.Items.Add(menuItem);
                }
                menu.IsOpen = true;
            }
            else
            {
                var type = GetElementType(actions.GetType());
                if (type != null)
                    AddItem(type);
            }
        }

        /// <summary>The T of the list's ICollection&lt;T&gt;; null for a list without one.</summary>
        private static Type GetElementType(Type listType)
        {
            var collection = listType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            return collection?.GetGenericArguments()[0];
        }

        private void AddItem(Type type)
        {
            // The type needs a public parameterless constructor; an abstract element type cannot be added.
            if (type.IsAbstract)
                return;
            var item = Activator.CreateInstance(type);
            actions.Add(item);
            Refresh(item);
        }

        private void RemoveSelected()
        {
            var item = itemsList.SelectedItem;
            if (actions == null || item == null)
                return;
            var index = actions.IndexOf(item);
            actions.Remove(item);
            Refresh(actions.Count == 0 ? null : actions[Math.Min(index, actions.Count - 1)]);
        }

        private void MoveSelected(int offset)
        {
            var item = itemsList.SelectedItem;
            if (actions == null || item == null)
                return;
            var index = actions.IndexOf(item);
            var target = index + offset;
            if (target < 0 || target >= actions.Count)
                return;
            actions.RemoveAt(index);
            actions.Insert(target, item);
            Refresh(item);
        }

        /// <summary>A plain list does not tell the list box of changes, so the items are shown again.</summary>
        private void Refresh(object selected)
        {
            if (!(actions is System.Collections.Specialized.INotifyCollectionChanged))
            {
                itemsList.ItemsSource = null;
                itemsList.ItemsSource = actions;
            }
            itemsList.SelectedItem = selected;
        }
    }
}
