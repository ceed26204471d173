/*
 * Builds the lists of property editors that a designer panel shows for whatever object is assigned
 * to SelectedObject. Each change of SelectedObject triggers RefreshProperties, which unbinds and
 * clears the old editors, reads the object's properties through TypeDescriptor, keeps only
 * browsable XML-serialized ones, and creates a PropertyEditorControl bound to each. Two named
 * properties are routed to Events, and only in legacy mode; the rest pass through per-type filters
 * and sorting into Settings, and HasEvents/HasSettings report whether either list ended up
 * non-empty. The template supplies a help button and a name box; the name box commits through the
 * application view model's ValidateName on Enter or loss of focus and reverts on Escape.
 */
using AlveMex;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.Designer.PropertyGrid;
using ICSharpCode.WpfDesign.Designer.Xaml;
using ICSharpCode.WpfDesign.PropertyGrid;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace App.Converters
{
    /// <summary>
    /// The visual comes from the default style keyed to this type, so the template must contain the
    /// two named parts that OnApplyTemplate looks up.
    /// </summary>
    public sealed class PropertyPanel : System.Windows.Controls.Control
    {
        /// <summary>
        /// Property names that are never given an editor, whatever attributes they carry; compared
        /// case-sensitively against the descriptor name.
        /// </summary>
        private static readonly string[] hiddenProperties;
        public static readonly DependencyProperty HasSettingsProperty;
        public static readonly DependencyProperty HasEventsProperty;
        public static readonly DependencyProperty SettingsProperty;
        public static readonly DependencyProperty EventsProperty;
        public static readonly DependencyProperty SelectedObjectProperty;
        public static readonly DependencyProperty SelectedObjectTypeProperty;
        /// <summary>
        /// Taken from the template in OnApplyTemplate; it stays null until the template is applied.
        /// </summary>
        private System.Windows.Controls.TextBox nameTextBox;
        static PropertyPanel()
        {
            hiddenProperties = new string[12]
            {
      StringTable.GetString(1892160194),
      StringTable.GetString(1892174605),
      StringTable.GetString(1892174596),
      StringTable.GetString(1892158314),
      StringTable.GetString(1892174612),
      StringTable.GetString(1892174823),
      StringTable.GetString(1892174837),
      StringTable.GetString(1892174810),
      StringTable.GetString(1892174754),
      StringTable.GetString(1892174771),
      StringTable.GetString(1892174720),
      StringTable.GetString(1892174744)
            };
            HasSettingsProperty = DependencyProperty.Register(StringTable.GetString(1892173930), typeof(bool), typeof(PropertyPanel));
            HasEventsProperty = DependencyProperty.Register(StringTable.GetString(1892173944), typeof(bool), typeof(PropertyPanel));
            // The metadata default is one collection shared by every instance, which is why the
            // constructor assigns each panel its own Settings and Events collections.
            SettingsProperty = DependencyProperty.Register(StringTable.GetString(1892173896), typeof(IList), typeof(PropertyPanel), new PropertyMetadata((object)new System.Collections.ObjectModel.ObservableCollection<PropertyEditorControl>()));
            EventsProperty = DependencyProperty.Register(StringTable.GetString(1892173913), typeof(IList), typeof(PropertyPanel), new PropertyMetadata((object)new System.Collections.ObjectModel.ObservableCollection<PropertyEditorControl>()));
            SelectedObjectProperty = DependencyProperty.Register(StringTable.GetString(1892159436), typeof(object), typeof(PropertyPanel), (PropertyMetadata)new FrameworkPropertyMetadata((object)null, new PropertyChangedCallback(OnSelectedObjectChanged)));
            SelectedObjectTypeProperty = DependencyProperty.Register(StringTable.GetString(1892173908), typeof(Type), typeof(PropertyPanel));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyPanel), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(PropertyPanel)));
        }

        /// <summary>
        /// Setting fresh collections here keeps editors from one panel out of another panel's
        /// lists.
        /// </summary>
        public PropertyPanel()
        {
            Events = new System.Collections.ObjectModel.ObservableCollection<PropertyEditorControl>();
            Settings = new System.Collections.ObjectModel.ObservableCollection<PropertyEditorControl>();
            // These calls change editor defaults held by EditorManager rather than by this panel,
            // so every new panel applies them again.
            EditorManager.SetDefaultTextBoxEditorType(typeof(System.Windows.Controls.TextBox));
            EditorManager.SetDefaultComboBoxEditorType(typeof(ComboBoxEditor));
        }

        public IList Settings
        {
            get => (IList)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, (object)value);
        }

        public IList Events
        {
            get => (IList)GetValue(EventsProperty);
            set => SetValue(EventsProperty, (object)value);
        }

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public Type SelectedObjectType
        {
            get => (Type)GetValue(SelectedObjectTypeProperty);
            set => SetValue(SelectedObjectTypeProperty, (object)value);
        }

        public bool HasEvents
        {
            get => (bool)GetValue(HasEventsProperty);
            set => SetValue(HasEventsProperty, (object)value);
        }

        public bool HasSettings
        {
            get => (bool)GetValue(HasSettingsProperty);
            set => SetValue(HasSettingsProperty, (object)value);
        }

        /// <summary>
        /// Every new SelectedObject value rebuilds both lists, including a change to null, which
        /// leaves them empty.
        /// </summary>
        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((object)d) as PropertyPanel).RefreshProperties();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            (Template.FindName(StringTable.GetString(1892173875), (FrameworkElement)this) as System.Windows.Controls.Button).Click += OnHelpClick;
            // The as-casts mean a template without these parts fails with a NullReferenceException
            // when the handlers are attached.
            nameTextBox = (Template.FindName(StringTable.GetString(1892173826), (FrameworkElement)this) as System.Windows.Controls.TextBox);
            nameTextBox.LostFocus += OnNameLostFocus;
            nameTextBox.KeyDown += OnNameKeyDown;
        }

        /// <summary>
        /// Enter commits the typed name; Escape discards it by reloading the text from the bound
        /// source; every other key is ignored here.
        /// </summary>
        private void OnNameKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                CommitName();
            }
            else
            {
                if (e.Key != System.Windows.Input.Key.Escape)
                {
                    return;
                }

                BindingExpressionBase bindingExpressionBase = BindingOperations.GetBindingExpressionBase((DependencyObject)nameTextBox, System.Windows.Controls.TextBox.TextProperty);
                bindingExpressionBase?.UpdateTarget();
            }
        }

        /// <summary>
        /// Does nothing when the Text property of the name box has no binding, because there is no
        /// source to write to.
        /// </summary>
        private void CommitName()
        {
            BindingExpressionBase bindingExpressionBase = BindingOperations.GetBindingExpressionBase((DependencyObject)nameTextBox, System.Windows.Controls.TextBox.TextProperty);
            if (bindingExpressionBase is not null)
            {
                try
                {
                    // Validation runs before the source is written, so a rejected name never
                    // reaches the selected object; the returned action, which may be null, is
                    // deferred until the new name has been stored.
                    System.Action action = AppViewModel.Current.ValidateName(SelectedObject, nameTextBox.Text);
                    bindingExpressionBase.UpdateSource();
                    // Runs only after UpdateSource succeeded, so whatever it does sees the new
                    // name already in place.
                    action?.Invoke();
                }
                catch (Exception ex)
                {
                    // Any exception from validation, the write or the follow-up action restores
                    // the box to the source's current value before the error is shown over the
                    // main window.
                    bindingExpressionBase.UpdateTarget();
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, StringTable.GetString(1892158397), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
        }

        private void OnNameLostFocus(object sender, RoutedEventArgs e)
        {
            CommitName();
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            LinkOpener.OpenTypeDocumentation(SelectedObjectType);
        }

        /// <summary>
        /// Bindings are cleared before the lists are emptied so the discarded editors stop tracking
        /// the previous object; a new editor is then created for every property that passes the
        /// filters.
        /// </summary>
        public void RefreshProperties()
        {
            foreach (object item in (IEnumerable)Events)
            {
                BindingOperations.ClearAllBindings((DependencyObject)(item as PropertyEditorControl));
            }
            foreach (object item2 in (IEnumerable)Settings)
            {
                BindingOperations.ClearAllBindings((DependencyObject)(item2 as PropertyEditorControl));
            }
            Events.Clear();
            Settings.Clear();
            PropertyEditorControl editor;
            var editors = new System.Collections.Generic.List<PropertyEditorControl>();
            // SelectedObjectType follows the object, and the help button passes it along, so it
            // becomes null when nothing is selected.
            if (SelectedObject is not null)
            {
                SelectedObjectType = SelectedObject.GetType();
                // TypeDescriptor returns the descriptor view of the object, which can include
                // properties added by type descriptors and not only the CLR ones.
                PropertyDescriptor[] array = TypeDescriptor.GetProperties(SelectedObject).Cast<PropertyDescriptor>().ToArray();
                PropertyDescriptor[] array2 = array;
                foreach (PropertyDescriptor propertyDescriptor in array2)
                {
                    // Only properties carrying XmlAttribute, XmlArray, XmlElement or XmlText
                    // count, so a public property without one of these attributes gets no editor.
                    bool flag = propertyDescriptor.Attributes.OfType<System.Xml.Serialization.XmlAttributeAttribute>().Any() || propertyDescriptor.Attributes.OfType<System.Xml.Serialization.XmlArrayAttribute>().Any() || propertyDescriptor.Attributes.OfType<System.Xml.Serialization.XmlElementAttribute>().Any() || propertyDescriptor.Attributes.OfType<System.Xml.Serialization.XmlTextAttribute>().Any();
                    bool flag2 = propertyDescriptor.Attributes.OfType<EditorBrowsableAttribute>().Where((EditorBrowsableAttribute browsable) => browsable.State == EditorBrowsableState.Never).Any();
                    // All four conditions must hold: browsable, not in the hidden list,
                    // XML-serialized, and not marked EditorBrowsable Never.
                    if (propertyDescriptor.IsBrowsable && !hiddenProperties.Contains(propertyDescriptor.Name) && flag && !flag2)
                    {
                        // Key for EditorManager.CreateEditor, formed from the declaring type's
                        // full name and the property name joined by a table string, so a
                        // type-specific editor can be picked for that exact property.
                        var value = propertyDescriptor.ComponentType.FullName + StringTable.GetString(1892174059) + propertyDescriptor.Name;
                        editor = new PropertyEditorControl();
                        editor.PropertyType = propertyDescriptor.PropertyType;
                        editor.SetBoundEditor(this);
                        // One property gets a substitute display name, and the later name filters
                        // compare against this display name rather than the descriptor name.
                        editor.PropertyName = ((propertyDescriptor.Name == StringTable.GetString(1892174051)) ? StringTable.GetString(1892174030) : propertyDescriptor.Name);
                        editor.ContentElement = EditorManager.CreateEditor(value, propertyDescriptor.PropertyType, null);
                        Binding binding = new Binding(propertyDescriptor.Name);
                        binding.Source = SelectedObject;
                        // Read-only properties bind one-way so the editor cannot try to write them
                        // back.
                        binding.Mode = (propertyDescriptor.IsReadOnly ? System.Windows.Data.BindingMode.OneWay : System.Windows.Data.BindingMode.TwoWay);
                        editor.SetBinding(PropertyEditorControl.ValueProperty, binding);
                        Attribute[] attributes = propertyDescriptor.Attributes.OfType<System.Attribute>().ToArray();
                        foreach (System.Attribute attribute in attributes)
                        {
                            // Exact type comparison means subclasses of DescriptionAttribute or
                            // CategoryAttribute are ignored; if several match, the last one wins.
                            if (attribute.GetType() == typeof(System.ComponentModel.DescriptionAttribute))
                            {
                                editor.PropertyDescription = (attribute as System.ComponentModel.DescriptionAttribute).Description;
                            }
                            if (attribute.GetType() == typeof(System.ComponentModel.CategoryAttribute))
                            {
                                editor.PropertyCategory = (attribute as System.ComponentModel.CategoryAttribute).Category;
                            }
                        }
                        // These two properties never reach Settings; outside legacy mode they are
                        // dropped entirely.
                        if (propertyDescriptor.Name == StringTable.GetString(1892174039) || propertyDescriptor.Name == StringTable.GetString(1892174009))
                        {
                            if (AppViewModel.Current.IsLegacy)
                            {
                                Events.Add(editor);
                            }

                            continue;
                        }
                        editors.Add(editor);
                    }
                }
            }
            else
            {
                SelectedObjectType = null;
            }
            // For these data types the editors are sorted by display name and a fixed set of names
            // is left out; for a NavigationPage one further name is also left out.
            if (SelectedObject is AlveMex.Data.PageControlBase || SelectedObject is AlveMex.Data.Tab || SelectedObject is AlveMex.Data.NavigationItem)
            {
                foreach (PropertyEditorControl pageEditor in editors.OrderBy((PropertyEditorControl candidate) => candidate.PropertyName))
                {
                    string name = pageEditor.PropertyName;
                    if (name == StringTable.GetString(1892173966)
                        || name == StringTable.GetString(1892173978)
                        || name == StringTable.GetString(1892174183)
                        || name == StringTable.GetString(1892174192)
                        || name == StringTable.GetString(1892174169)
                        || name == StringTable.GetString(1892174413)
                        || name == StringTable.GetString(1892158601)
                        || name == StringTable.GetString(1892174121)
                        || name == StringTable.GetString(1892169239)
                        || name == StringTable.GetString(1892173973))
                    {
                        continue;
                    }
                    if (name == StringTable.GetString(1892158653) && SelectedObject is AlveMex.Data.NavigationPage)
                    {
                        continue;
                    }

                    Settings.Add(pageEditor);
                }
            }
            else if (SelectedObject is AlveMex.Data.VirtualDeviceVariable)
            {
                foreach (PropertyEditorControl variableEditor in editors.OrderBy((PropertyEditorControl candidate) => candidate.PropertyName))
                {
                    string name = variableEditor.PropertyName;
                    // These four variable properties appear only in legacy mode; all others are
                    // always shown.
                    if (name == StringTable.GetString(1892168042)
                        || name == StringTable.GetString(1892174129)
                        || name == StringTable.GetString(1892174084)
                        || name == StringTable.GetString(1892174318))
                    {
                        if (AppViewModel.Current.IsLegacy)
                        {
                            Settings.Add(variableEditor);
                        }

                        continue;
                    }

                    Settings.Add(variableEditor);
                }
            }
            else
            {
                // Other types keep the order in which TypeDescriptor returned the properties,
                // unsorted and unfiltered.
                foreach (PropertyEditorControl otherEditor in editors)
                {
                    Settings.Add(otherEditor);
                }
            }
            editors.Clear();
            // Both flags are set only after the lists are complete, so bindings to them reflect
            // the final counts.
            HasEvents = ((Events.Count > 0));
            HasSettings = ((Settings.Count > 0));
        }
    }
}
