/*
 * Edits a collection-valued designer property as a list box of its design items. UpdateSource
 * resolves the edited DesignItemProperty, from PropertyValue when it holds one and otherwise from
 * the property node in DataContext, then shows its CollectionElements and selects the first one.
 * Add, remove and reorder act directly on that collection, and new components are registered
 * through the owning design item's component service. Copy writes the selected item's XAML to the
 * clipboard under a format tied to the property name, and paste parses that XAML back under the
 * same owner, so items only paste into a property of the same name.
 */
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Interfaces;
using ICSharpCode.WpfDesign.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Converters
{
    internal sealed class TriggerDesigner : System.Windows.Controls.ListBox
    {
        /// <summary>
        /// Shared by all instances; registering the controls assembly lets pasted XAML resolve
        /// element types from it.
        /// </summary>
        private static readonly ICSharpCode.WpfDesign.XamlDom.XamlParserSettings parserSettings;
        /// <summary>
        /// Set only by UpdateSource; every collection, service and clipboard-format lookup depends
        /// on it.
        /// </summary>
        private DesignItemProperty property;
        public static readonly DependencyProperty PropertyValueProperty;
        /// <summary>
        /// When set, overrides the element type that AddSelectedType would otherwise derive from
        /// the property.
        /// </summary>
        private Type targetType;
        static TriggerDesigner()
        {
            // Assigning a new PropertyValue re-resolves the edited property and reloads the list.
            PropertyValueProperty = DependencyProperty.Register(StringTable.GetString(1892159652), typeof(object), typeof(TriggerDesigner), new PropertyMetadata((object)null, new PropertyChangedCallback((d, e) => (d as TriggerDesigner).OnPropertyValueChanged(e))));
            parserSettings = new ICSharpCode.WpfDesign.XamlDom.XamlParserSettings();
            parserSettings.TypeFinder.RegisterAssembly(typeof(AlveMex.Controls.Label).Assembly);
        }

        public TriggerDesigner()
        {
            // The context menu items use the same commands registered below, so their enabled
            // state follows the CanExecute methods.
            ContextMenu = CreateContextMenu();
            this.AddCommandHandler(ApplicationCommands.Copy, OnCopy, CanExecuteCopy);
            this.AddCommandHandler(ApplicationCommands.Paste, OnPaste, CanExecutePaste);
            this.AddCommandHandler(ApplicationCommands.Delete, OnDelete, CanExecuteDelete);
            // The property grid hands the editor its property node as DataContext.
            DataContextChanged += (s, e) => UpdateSource();
        }

        private System.Windows.Controls.ContextMenu CreateContextMenu()
        {
            return new System.Windows.Controls.ContextMenu
            {
                Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.White,
                Items = {
      (object)new System.Windows.Controls.MenuItem
      {
       Header = (object)StringTable.GetString(1892159624),
       Command = (ICommand)ApplicationCommands.Copy
      },
      (object)new System.Windows.Controls.MenuItem
      {
       Header = (object)StringTable.GetString(1892159621),
       Command = (ICommand)ApplicationCommands.Paste
      },
      (object)new System.Windows.Controls.MenuItem
      {
       Header = (object)StringTable.GetString(1892159633),
       Command = (ICommand)ApplicationCommands.Delete
      }
     }
            };
        }

        private bool CanCopy()
        {
            return HasSelection();
        }

        private bool HasSelection()
        {
            return SelectedItems is not null && SelectedItems.Count > 0;
        }

        private bool CanPaste()
        {
            try
            {
                // Clipboard access can throw when another process holds the clipboard; the error
                // is shown and the paste command reports itself unavailable.
                return Clipboard.ContainsData(GetClipboardFormat());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, StringTable.GetString(1892158217), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }
        }

        private string GetClipboardFormat()
        {
            // The format includes the property name, e.g. a property named Items gets the table
            // prefix plus Items, which keeps data copied from one property from pasting into a
            // differently named one.
            return StringTable.GetString(1892159852) + property.Name;
        }

        private void Copy()
        {
            // Only the single SelectedItem is copied even when several are selected, and only if
            // it is a XAML design item.
            if (SelectedItem is ICSharpCode.WpfDesign.Designer.Xaml.XamlDesignItem xamlDesignItem)
            {
                Clipboard.Clear();
                Clipboard.SetData(GetClipboardFormat(), (object)ICSharpCode.WpfDesign.XamlDom.XamlStaticTools.GetXaml(xamlDesignItem.XamlObject));
            }
        }

        private void Delete()
        {
            RemoveSelected();
        }

        private void Paste()
        {
            string data = Clipboard.GetData(GetClipboardFormat()) as string;
            ICSharpCode.WpfDesign.Designer.Xaml.XamlComponentService componentService = GetComponentService() as ICSharpCode.WpfDesign.Designer.Xaml.XamlComponentService;
            if (data != null)
            {
                // The snippet is parsed in the context of the owning design item's XAML object so
                // namespaces and types resolve as in the document.
                ICSharpCode.WpfDesign.XamlDom.XamlObject xamlObject = ICSharpCode.WpfDesign.XamlDom.XamlParser.ParseSnippet((property.DesignItem as ICSharpCode.WpfDesign.Designer.Xaml.XamlDesignItem).XamlObject, data, parserSettings);
                IObservableList<DesignItem> collection = GetCollection();
                // Recursive registration gives nested elements in the pasted XAML their own design
                // items before the root is added.
                ICSharpCode.WpfDesign.Designer.Xaml.XamlDesignItem pastedItem = componentService.RegisterXamlComponentRecursive(xamlObject);
                ((System.Collections.Generic.ICollection<DesignItem>)collection).Add(pastedItem);
                SelectedItem = pastedItem;
            }
        }

        public object PropertyValue
        {
            get => GetValue(PropertyValueProperty);
            set => SetValue(PropertyValueProperty, value);
        }

        private void OnPropertyValueChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateSource();
        }

        public Type GetTargetType()
        {
            return targetType;
        }

        public void SetTargetType(Type type)
        {
            targetType = type;
        }

        private IComponentService GetComponentService()
        {
            return property?.DesignItem?.Services?.Component;
        }

        private IObservableList<DesignItem> GetCollection()
        {
            return property?.CollectionElements;
        }

        public Type GetElementType(Type collectionType)
        {
            // Finds the T of an implemented ICollection<T>, e.g. List<Foo> gives Foo; a collection
            // type without that generic interface gives null.
            Type type = collectionType.GetInterfaces().FirstOrDefault(candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(ICollection<>));
            if (!(type != (Type)null))
            {
                return null;
            }

            return type.GetGenericArguments()[0];
        }

        private Type GetItemType()
        {
            // Precedence is an explicit target type, then a mapping registered for the property's
            // return type, then the generic element type.
            if (GetTargetType() != (Type)null)
            {
                return GetTargetType();
            }

            if (property is not null)
            {
                if (!AlveMex.Designer.PropertyGrid.Editors.FlatCollectionEditor.TypeMappings.TryGetValue(property.ReturnType, out var value))
                {
                    value = GetElementType(property.ReturnType);
                }

                return value;
            }

            return null;
        }

        public void UpdateSource()
        {
            if (PropertyValue is DesignItemProperty)
            {
                property = (DesignItemProperty)PropertyValue;
            }
            else
            {
                // Falls back to the first property of the property-grid node supplied as
                // DataContext.
                property = (DataContext as PropertyNode)?.FirstProperty;
            }

            IObservableList<DesignItem> collection = GetCollection();
            // A null collection clears the list, since ItemsSource becomes null.
            ItemsSource = (System.Collections.IEnumerable)collection;
            if (collection != null && ((System.Collections.Generic.ICollection<DesignItem>)collection).Count > 0)
            {
                SelectedItem = ((System.Collections.Generic.IEnumerable<DesignItem>)collection).First<DesignItem>();
            }
        }

        public void AddSelectedType()
        {
            AddComponent(GetItemType());
        }

        public void AddComponent(Type type)
        {
            IObservableList<DesignItem> collection = GetCollection();
            IComponentService component = GetComponentService();
            if (collection != null && component != null && type != (Type)null)
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // otherwise; nothing is added when the type, service or collection is missing.
                DesignItem designItem = component.RegisterComponentForDesigner(Activator.CreateInstance(type));
                ((System.Collections.Generic.ICollection<DesignItem>)collection).Add(designItem);
                SelectedItem = designItem;
            }
        }

        public void RemoveSelected()
        {
            IObservableList<DesignItem> collection = GetCollection();
            DesignItem designItem = SelectedItem as DesignItem;
            if (collection != null && designItem != null)
            {
                ((System.Collections.Generic.ICollection<DesignItem>)collection).Remove(designItem);
            }
        }

        public void MoveUp()
        {
            IObservableList<DesignItem> collection = GetCollection();
            DesignItem designItem = SelectedItem as DesignItem;
            // The first item cannot move up; otherwise the item above is removed and reinserted
            // one place lower, e.g. for A,B,C with C selected, B goes from index 1 to index 2,
            // giving A,C,B.
            if (collection != null && designItem != null && ((System.Collections.Generic.ICollection<DesignItem>)collection).Count != 1 && ((System.Collections.Generic.IList<DesignItem>)collection).IndexOf(designItem) != 0)
            {
                var num = ((System.Collections.Generic.IList<DesignItem>)collection).IndexOf(designItem) - 1;
                DesignItem item = ((System.Collections.Generic.IList<DesignItem>)collection)[num];
                ((System.Collections.Generic.IList<DesignItem>)collection).RemoveAt(num);
                if (num + 1 < ((System.Collections.Generic.ICollection<DesignItem>)collection).Count + 1)
                {
                    ((System.Collections.Generic.IList<DesignItem>)collection).Insert(num + 1, item);
                }
            }
        }

        public void MoveDown()
        {
            IObservableList<DesignItem> collection = GetCollection();
            DesignItem designItem = SelectedItem as DesignItem;
            if (collection != null && designItem != null)
            {
                var count = ((System.Collections.Generic.ICollection<DesignItem>)collection).Count;
                if (count != 1 && ((System.Collections.Generic.IList<DesignItem>)collection).IndexOf(designItem) != count)
                {
                    var num = ((System.Collections.Generic.IList<DesignItem>)collection).IndexOf(designItem) + 1;
                    // Only acts when an item exists below the selection: that item is removed and
                    // reinserted one place higher, e.g. for A,B,C with A selected, B moves from
                    // index 1 to index 0, giving B,A,C.
                    if (num < count)
                    {
                        DesignItem item = ((System.Collections.Generic.IList<DesignItem>)collection)[num];
                        ((System.Collections.Generic.IList<DesignItem>)collection).RemoveAt(num);
                        if (num > 0)
                        {
                            ((System.Collections.Generic.IList<DesignItem>)collection).Insert(num - 1, item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These handlers only forward the command bindings registered in the constructor to the
        /// matching operations.
        /// </summary>
        private void OnCopy()
        {
            Copy();
        }

        private bool CanExecuteCopy()
        {
            return CanCopy();
        }

        private void OnPaste()
        {
            Paste();
        }

        private bool CanExecutePaste()
        {
            return CanPaste();
        }

        private void OnDelete()
        {
            Delete();
        }

        private bool CanExecuteDelete()
        {
            return HasSelection();
        }
    }
}
