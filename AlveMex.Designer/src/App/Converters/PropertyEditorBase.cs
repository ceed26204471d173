using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace App.Converters
{
    /// <summary>
    /// Base of the property editors that show a value as text with a "..." button beside it. The
    /// button raises ButtonClick; typed text is written to Value when the box loses focus or Enter
    /// is pressed, unless the editor is read-only. XAML content replaces the text box and button.
    /// </summary>
    public class PropertyEditorBase : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(PropertyEditorBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((PropertyEditorBase)d).Text = e.NewValue?.ToString()));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(PropertyEditorBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(PropertyEditorBase), new PropertyMetadata(false));

        public event RoutedEventHandler ButtonClick;

        public PropertyEditorBase()
        {
            var textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            textBox.SetBinding(TextBox.IsReadOnlyProperty, new Binding(nameof(IsReadOnly)) { Source = this });
            textBox.LostFocus += (s, e) => CommitText();
            textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                    CommitText();
            };

            var button = new Button { Content = "...", MinWidth = 22, Margin = new Thickness(2, 0, 0, 0) };
            button.Click += (s, e) => ButtonClick?.Invoke(this, e);
            DockPanel.SetDock(button, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(button);
            panel.Children.Add(textBox);
            Content = panel;
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private void CommitText()
        {
            if (!IsReadOnly && Text != Value?.ToString())
                Value = Text;
        }
    }
}
