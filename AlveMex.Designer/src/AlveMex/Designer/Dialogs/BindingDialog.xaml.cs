/*
 * Lets the user choose how a designer property gets its value: a path binding, an element-name
 * binding, a multi-binding, a static resource, or a literal value typed into a control the caller
 * supplies. Setting PropertyNode reads the node's current value component, fills the combo boxes
 * and checks the radio button that matches its kind. OK calls UpdatePropertyNodeValue, which
 * follows the checked radio button to build a designer-registered Binding or
 * StaticResourceExtension from the combo box text, or to copy the value control's value, and
 * writes the result to the node. Multi-bindings are edited in a nested dialog on a cloned item.
 * Set ValueControl, ValueProperty and ResourceVisibility before PropertyNode, because the
 * initialisation reads them.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Designer.Controls;
using System.ComponentModel;
using AlveMex.Designer.PropertyGrid;
using AlveMex.Controls;
using AlveMex.Data;
using System.Windows.Markup;
using Binding = System.Windows.Data.Binding;
using MultiBinding = System.Windows.Data.MultiBinding;

namespace AlveMex.Designer.Dialogs
{
    public partial class BindingDialog : DialogWindow
    {
        public PropertyNode PropertyNode
        {
            get { return (PropertyNode)GetValue(PropertyNodeProperty); }
            set { SetValue(PropertyNodeProperty, value); }
        }
        public Visibility ElementBindingVisibility
        {
            get { return (Visibility)GetValue(ElementBindingVisibilityProperty); }
            set { SetValue(ElementBindingVisibilityProperty, value); }
        }
        public Visibility MultiBindingVisibility
        {
            get { return (Visibility)GetValue(MultiBindingVisibilityProperty); }
            set { SetValue(MultiBindingVisibilityProperty, value); }
        }
        public Visibility ResourceVisibility
        {
            get { return (Visibility)GetValue(ResourceVisibilityProperty); }
            set { SetValue(ResourceVisibilityProperty, value); }
        }
        public Visibility ValueVisibility
        {
            get { return (Visibility)GetValue(ValueVisibilityProperty); }
            set { SetValue(ValueVisibilityProperty, value); }
        }
        public DependencyProperty ValueProperty
        {
            get { return (DependencyProperty)GetValue(ValuePropertyProperty); }
            set { SetValue(ValuePropertyProperty, value); }
        }
        public DependencyObject ValueControl
        {
            get { return (DependencyObject)GetValue(ValueControlProperty); }
            set { SetValue(ValueControlProperty, value); }
        }

        /// <summary>
        /// Changing this property calls OnPropertyNodeChanged, which sets up every control from the
        /// new node; WPF does not call it when the same node is assigned again.
        /// </summary>
        public static readonly DependencyProperty PropertyNodeProperty =
            DependencyProperty.Register(nameof(PropertyNode), typeof(PropertyNode), typeof(BindingDialog), new PropertyMetadata(null, (sender, e) => (sender as BindingDialog)?.OnPropertyNodeChanged(e)));

        /// <summary>
        /// By default the element-binding and value sections are visible and the multi-binding and
        /// resource sections are hidden, until the caller changes them or, for resources, the node
        /// already holds a StaticResourceExtension.
        /// </summary>
        public static readonly DependencyProperty ElementBindingVisibilityProperty =
            DependencyProperty.Register(nameof(ElementBindingVisibility), typeof(Visibility), typeof(BindingDialog), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MultiBindingVisibilityProperty =
            DependencyProperty.Register(nameof(MultiBindingVisibility), typeof(Visibility), typeof(BindingDialog), new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty ResourceVisibilityProperty =
            DependencyProperty.Register(nameof(ResourceVisibility), typeof(Visibility), typeof(BindingDialog), new PropertyMetadata(Visibility.Hidden));

        public static readonly DependencyProperty ValueVisibilityProperty =
            DependencyProperty.Register(nameof(ValueVisibility), typeof(Visibility), typeof(BindingDialog), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// This is the dependency property on ValueControl that holds the literal value. It is
        /// written when the dialog opens and read back on OK, so it must belong to ValueControl's
        /// type.
        /// </summary>
        public static readonly DependencyProperty ValuePropertyProperty =
            DependencyProperty.Register(nameof(ValueProperty), typeof(DependencyProperty), typeof(BindingDialog));

        /// <summary>
        /// Assigning a control also shows it in ValuePresenter through OnValueControlChanged.
        /// </summary>
        public static readonly DependencyProperty ValueControlProperty =
            DependencyProperty.Register(nameof(ValueControl), typeof(DependencyObject), typeof(BindingDialog), new PropertyMetadata(null, (sender, e) => (sender as BindingDialog)?.OnValueControlChanged(e)));

        private void OnValueControlChanged(DependencyPropertyChangedEventArgs e)
        {
            ValuePresenter.Content = ValueControl;
        }

        private void OnPropertyNodeChanged(DependencyPropertyChangedEventArgs e)
        {
            // This is null when there is no node or the node has no value item, so the code falls
            // through to the value or default branches.
            var binding = PropertyNode?.ValueItem?.Component;
            Title = PropertyNode?.Name;
            // The element-name choices are the keys of the designer's name scope, or none if there
            // is no scope.
            ElementNameBindingComboBox.ItemsSource = XamlDesignService.GetNameScope()?.Keys;
            BindingComboBox.ItemsSource = AppViewModel.Current.Variables;
            // An existing static resource forces the resource section visible. Nothing here hides
            // it again.
            if (binding is StaticResourceExtension)
            {
                ResourceVisibility = Visibility.Visible;
            }
            // The visibility is tested rather than the type, so a caller that made resources
            // visible also gets the list: the keys of the solid colour brushes only.
            if (ResourceVisibility == Visibility.Visible)
            {
                ResourceComboBox.ItemsSource = AppViewModel.Current.Brushes.OfType<AlveMex.Data.SolidColorBrush>().Select(x => x.Key);
            }
            if (binding is MultiBinding)
            {
                MultiBindingRadioButton.IsChecked = true;
                // Only placeholder text is shown; the multi-binding itself is edited through
                // MultiBindingComboBox_Click.
                MultiBindingComboBox.Text = "{MultiBinding}";
            }
            else if (binding is System.Windows.Data.Binding)
            {
                var b = (binding as System.Windows.Data.Binding);
                // A binding with an ElementName counts as an element binding; otherwise only its
                // path is shown. A null Path shows empty text.
                if (!string.IsNullOrEmpty(b.ElementName))
                {
                    ElementBindingRadioButton.IsChecked = true;
                    ElementNameBindingComboBox.Text = b.ElementName;
                    ElementPathBindingComboBox.Text = b.Path?.Path;
                }
                else
                {
                    BindingRadioButton.IsChecked = true;
                    BindingComboBox.Text = b.Path?.Path;
                }
            }
            else if (binding is StaticResourceExtension)
            {
                var b = (binding as StaticResourceExtension);
                ResourceRadioButton.IsChecked = true;
                // A ResourceKey that is not a string shows as empty text.
                ResourceComboBox.Text = b.ResourceKey as string;
            }
            else if (ValueControl != null)
            {
                ValueRadioButton.IsChecked = true;
                // The editor control starts from the node's current literal value.
                ValueControl.SetValue(ValueProperty, PropertyNode.Value);
            }
            else
            {
                // With no binding and no value control, the dialog defaults to a path binding with
                // empty text.
                BindingRadioButton.IsChecked = true;
            }
        }

        public BindingDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The node is written before DialogResult is set, because setting DialogResult closes
            // the window.
            UpdatePropertyNodeValue();
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void UpdatePropertyNodeValue()
        {
            // The branches are tried in this order and the first checked one wins. If none
            // applies, the node is left unchanged.
            if (MultiBindingRadioButton.IsChecked == true)
            {
                // The node changes only after the nested dialog was accepted; otherwise it keeps
                // its existing value.
                if(_NewMultiBinding != null)
                {
                    PropertyNode.Value = _NewMultiBinding;
                }
            }
            else if (BindingRadioButton.IsChecked == true)
            {
                var n = BindingComboBox.Text;
                // Path is set through the design item, not on the Binding object; `?.` skips a
                // missing property. For example, the text "Volume" gives a Binding whose Path is
                // "Volume".
                var i = XamlDesignService.RegisterComponentForDesigner(new Binding());
                i.Properties["Path"]?.SetValue(n);
                PropertyNode.Value = i.Component;
            }
            else if (ElementBindingRadioButton.IsChecked == true)
            {
                var n = ElementNameBindingComboBox.Text;
                var p = ElementPathBindingComboBox.Text;
                var i = XamlDesignService.RegisterComponentForDesigner(new Binding());
                // Both texts are written as they are, even when empty.
                i.Properties["ElementName"]?.SetValue(n);
                i.Properties["Path"]?.SetValue(p);
                PropertyNode.Value = i.Component;
            }
            else if (ResourceRadioButton.IsChecked == true)
            {
                var r = ResourceComboBox.Text;
                var i = XamlDesignService.RegisterComponentForDesigner(new StaticResourceExtension());
                i.Properties["ResourceKey"]?.SetValue(r);
                PropertyNode.Value = i.Component;
            }
            else if (ValueControl != null)
            {
                PropertyNode.Value = ValueControl.GetValue(ValueProperty);
            }
        }

        /// <summary>
        /// Holds the multi-binding item last accepted in the nested dialog; it stays null until
        /// then.
        /// </summary>
        private DesignItem _NewMultiBinding = null;
        private void MultiBindingComboBox_Click(object sender, RoutedEventArgs e)
        {
            DesignItem i;
            // The nested dialog edits a clone of the last accepted item, else a clone of the
            // node's existing multi-binding, else a newly registered one. Cancelling it therefore
            // leaves the original untouched.
            if (_NewMultiBinding != null)
            {
                i = _NewMultiBinding.Clone();
            }
            else if (PropertyNode?.ValueItem?.Component is MultiBinding)
            {
                i = PropertyNode.ValueItem.Clone();
            }
            else
            {
                i = XamlDesignService.RegisterComponentForDesigner(new MultiBinding());
            }
            // The nested dialog edits the clone's content property, with new list entries typed as
            // Binding.
            var d = new MultiBindingDialog()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
                BindingsListBox = { ItemType = typeof(Binding) },
                PropertyNode = i.ContentProperty
            };
            // Accepting the nested dialog also writes the node and closes this dialog as if OK was
            // pressed.
            if (d.ShowDialog() == true)
            {
                _NewMultiBinding = i;
                UpdatePropertyNodeValue();
                DialogResult = true;
            }
        }

        private void ElementPathBindingComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The property list is rebuilt each time the path box gets focus, from whatever
            // element name is typed at that moment.
            ElementPathBindingComboBox.ItemsSource = XamlPropertyGrid.GetElementProperties(ElementNameBindingComboBox.Text);
        }
    }
}
