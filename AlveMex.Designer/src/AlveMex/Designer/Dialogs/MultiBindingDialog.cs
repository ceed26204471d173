using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign;
using AlveMex.Designer.Controls;

namespace AlveMex.Designer.Dialogs
{
    /// <summary>
    /// Edits the bindings of a MultiBinding: PropertyNode is its collection property. The list adds
    /// and removes bindings, the box below sets the Path of the selected one. Built in code (the
    /// dialog has no markup).
    /// </summary>
    internal sealed class MultiBindingDialog : global::AlveMex.Controls.DialogWindow
    {
        public DesignItemCollectionListBox BindingsListBox { get; } = new DesignItemCollectionListBox { MinHeight = 120 };

        public DesignItemProperty PropertyNode
        {
            get => BindingsListBox.PropertyValue as DesignItemProperty;
            set => BindingsListBox.PropertyValue = value;
        }

        readonly TextBox _pathBox = new TextBox { Margin = new Thickness(0, 4, 0, 0) };

        public MultiBindingDialog()
        {
            Title = "MultiBinding";
            Width = 360;
            SizeToContent = SizeToContent.Height;

            var add = new Button { Content = "Add", MinWidth = 70, Margin = new Thickness(0, 4, 4, 0) };
            add.Click += (s, e) => BindingsListBox.AddItem();
            var remove = new Button { Content = "Remove", MinWidth = 70, Margin = new Thickness(0, 4, 0, 0) };
            remove.Click += (s, e) => BindingsListBox.RemoveItem();
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 70, Margin = new Thickness(0, 8, 4, 0) };
            ok.Click += (s, e) => DialogResult = true;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 70, Margin = new Thickness(0, 8, 0, 0) };

            BindingsListBox.SelectionChanged += (s, e) =>
                _pathBox.Text = (BindingsListBox.SelectedItem as DesignItem)?.Properties["Path"]?.TextValue;
            _pathBox.TextChanged += (s, e) =>
            {
                if (BindingsListBox.SelectedItem is DesignItem item && item.Properties["Path"]?.TextValue != _pathBox.Text)
                    item.Properties["Path"]?.SetValue(_pathBox.Text);
            };

            var listButtons = new StackPanel { Orientation = Orientation.Horizontal };
            listButtons.Children.Add(add);
            listButtons.Children.Add(remove);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(BindingsListBox);
            panel.Children.Add(listButtons);
            panel.Children.Add(new Label { Content = "Path" });
            panel.Children.Add(_pathBox);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
