/*
 * Defines a control that carries one property's name, value, description, category and type as
 * dependency properties, so templates and bindings can show and edit them. It also keeps a content
 * element and a property panel in plain fields, which simple accessors set and read with no change
 * notification.
 */
using AlveMex.Data;
using System.Windows;
using System.Windows.Controls;

namespace App.Converters {
    public sealed class PropertyEditorControl : Control {
         public static readonly DependencyProperty PropertyNameProperty;
         public static readonly DependencyProperty ValueProperty;
         public static readonly DependencyProperty PropertyDescriptionProperty;
         public static readonly DependencyProperty PropertyCategoryProperty;
         public static readonly DependencyProperty PropertyTypeProperty;
         private FrameworkElement contentElement;
        private PropertyPanel boundEditor;

        /// <summary>
        /// Registers all five properties with no metadata, so each starts as null. It then points
        /// the default style key at this type, so the control takes its look from a style keyed by
        /// PropertyEditorControl.
        /// </summary>
        static PropertyEditorControl() {
            PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(PropertyEditorControl));
            ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(PropertyEditorControl));
            PropertyDescriptionProperty = DependencyProperty.Register("PropertyDescription", typeof(string), typeof(PropertyEditorControl));
            PropertyCategoryProperty = DependencyProperty.Register("PropertyCategory", typeof(string), typeof(PropertyEditorControl));
            PropertyTypeProperty = DependencyProperty.Register("PropertyType", typeof(System.Type), typeof(PropertyEditorControl));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyEditorControl), new FrameworkPropertyMetadata(typeof(PropertyEditorControl)));
        }

        public FrameworkElement ContentElement {
            get => contentElement;
            set => contentElement = value;
        }

        public PropertyPanel GetBoundEditor() => boundEditor;

        public void SetBoundEditor(PropertyPanel editor) => boundEditor = editor;

        public string PropertyName {
            get => (string) GetValue(PropertyNameProperty);
            set => SetValue(PropertyNameProperty, value);
        }

        /// <summary>
        /// Typed as object so that any property value fits; the Html editor, for example, stores a
        /// plain string here.
        /// </summary>
        public object Value {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string PropertyDescription {
            get => (string) GetValue(PropertyDescriptionProperty);
            set => SetValue(PropertyDescriptionProperty, value);
        }

        public string PropertyCategory {
            get => (string) GetValue(PropertyCategoryProperty);
            set => SetValue(PropertyCategoryProperty, value);
        }

        public System.Type PropertyType {
            get => (System.Type) GetValue(PropertyTypeProperty);
            set => SetValue(PropertyTypeProperty, value);
        }
    }
}
