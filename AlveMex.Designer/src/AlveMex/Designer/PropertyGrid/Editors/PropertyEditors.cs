/*
 * Property-grid editors, registered by attribute against specific component properties or the
 * PropertyPath type, for editing values and bindings. Each editor binds its own text two-way to
 * the property node's "Value" through a converter. The two ButtonEdit editors open a modal
 * BindingDialog owned by the main window, passing themselves as its data context and their
 * property node. The two auto-complete editors instead suggest entries from the application view
 * model's Variables.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors
{
    using AlveMex.Controls;
    using AlveMex.Designer.Dialogs;

    #region Strings

    /// <summary>
    /// Each attribute maps one component property to this editor, so numeric Slider values, URLs,
    /// sources and ItemsSource are all edited through the same text-or-binding box.
    /// </summary>
    [PropertyEditor(typeof(Label), "Text")]
    [PropertyEditor(typeof(TextBox), "Text")]
    [PropertyEditor(typeof(RadioButton), "Text")]
    [PropertyEditor(typeof(Button), "Text")]
    [PropertyEditor(typeof(ListItem), "Text")]
    [PropertyEditor(typeof(Slider), "Value")]
    [PropertyEditor(typeof(Slider), "Maximum")]
    [PropertyEditor(typeof(Slider), "Minimum")]
    [PropertyEditor(typeof(WebBrowser), "Url")]
    [PropertyEditor(typeof(MediaElement), "Source")]
    [PropertyEditor(typeof(WebImage), "Source")]
    [PropertyEditor(typeof(GridView), "ItemsSource")]
    [PropertyEditor(typeof(ComboBox), "ItemsSource")]
    [PropertyEditor(typeof(MediaBrowser), "ItemsSource")]
    [PropertyEditor(typeof(AlveMex.Data.PropertyAction), "Value")]
    [PropertyEditor(typeof(AlveMex.Data.DataAction), "Value")]
    [PropertyEditor(typeof(AlveMex.Data.MethodAction), "Parameters")]
    [PropertyEditor(typeof(Selector), "SelectedValue")]
    public class BindableStringEditor : ButtonEdit
    {
        public BindableStringEditor()
        {
            // Unlike BindingEditor, direct typing is allowed, so a plain string can be entered as
            // well as a binding built in the dialog.
            IsReadOnly = false;
            Click += new RoutedEventHandler(open_Click);
            GotFocus += new RoutedEventHandler(BindableStringEditor_GotFocus);

            // The PropertyChanged trigger pushes every keystroke to the node instead of waiting
            // for focus loss, and the converter receives this editor instance.
            SetBinding(ButtonEdit.TextProperty,
                new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new global::App.Converters.BindingValueConverter(this)
                });
        }

        private void BindableStringEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            // If the data context is not a PropertyNode or has no value item, the chain yields
            // null and the editor stays editable.
            var design = (DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode)?.ValueItem?.Component;

            // Typing is blocked while the current value is a MultiBinding; the check runs on each
            // focus, so it follows the latest value.
            IsReadOnly = (design as MultiBinding) is not null;
        }

        private void open_Click(object sender, RoutedEventArgs e)
        {
            // The dialog shows its MultiBinding options and uses a wrapping, multiline TextBox
            // whose Text property holds the plain value.
            BindingDialog dlg = new()
            {
                MultiBindingVisibility = Visibility.Visible,
                ValueControl = new System.Windows.Controls.TextBox()
                {
                    TextWrapping = TextWrapping.Wrap,
                    AcceptsReturn = true
                },
                ValueProperty = System.Windows.Controls.TextBox.TextProperty,
                Owner = Application.Current.MainWindow,
                DataContext = this,
                PropertyNode = DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode
            };

            // This call blocks until the dialog closes.
            dlg.ShowDialog();
        }
    }

    #endregion

    #region Bindings

    [PropertyEditor(typeof(AlveMex.Data.DataAction), "Binding")]
    [PropertyEditor(typeof(DataTrigger), "Binding")]
    [PropertyEditor(typeof(Condition), "Binding")]
    public class BindingEditor : ButtonEdit
    {
        public BindingEditor()
        {
            // The text is display-only, so a binding here can only be changed through the dialog.
            IsReadOnly = true;
            Click += new RoutedEventHandler(open_Click);

            SetBinding(ButtonEdit.TextProperty,
                new Binding("Value") 
                { 
                    Mode = BindingMode.TwoWay,
                    Converter = new global::App.Converters.BindingValueConverter(this)
                });
        }

        private void open_Click(object sender, RoutedEventArgs e)
        {
            // The value input is hidden, so only the binding itself is edited.
            BindingDialog dlg = new()
            {
                ValueVisibility = Visibility.Collapsed,
                Owner = Application.Current.MainWindow,
                DataContext = this,
                PropertyNode = DataContext as ICSharpCode.WpfDesign.PropertyGrid.PropertyNode
            };

            dlg.ShowDialog();
        }
    }

    [PropertyEditor(typeof(AlveMex.Data.X.DataAction), "Binding")]
    [PropertyEditor(typeof(AlveMex.Data.X.Condition), "Binding")]
    [PropertyEditor(typeof(AlveMex.Data.X.Trigger), "Binding")]
    public class BindingEditor2 : DotNetKit.Windows.Controls.AutoCompleteComboBox
    {
        public BindingEditor2()
        {
            SetBinding(TextProperty,
                new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new global::WrapperValueConverter()
                });

            GotFocus += new RoutedEventHandler(OnGotFocus);
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The suggestion list is reassigned on every focus, so variables added since the last
            // focus appear.
            ItemsSource = AppViewModel.Current.Variables;
        }
    }

    [TypeEditor(typeof(PropertyPath))]
    public class BindingPathEditor : DotNetKit.Windows.Controls.AutoCompleteComboBox
    {
        public BindingPathEditor()
        {
            this.SetBinding(TextProperty,
                new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Converter = new global::App.Converters.PropertyPathConverter()
                });

            // The suggestion list is set once at construction, unlike BindingEditor2, so it
            // follows later changes only if the collection itself reports them.
            ItemsSource = AppViewModel.Current.Variables; 

            Unloaded += new RoutedEventHandler(BindingPathEditor_Unloaded);
        }

        private void BindingPathEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            // ClearValue also removes the binding to Value, so text changes after unloading no
            // longer reach the property node.
            ClearValue(TextProperty);
        }
    }

    #endregion
}
