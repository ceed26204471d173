/*
 * Property-grid text editor for Thickness values. The text is parsed with ThicknessConverter when
 * focus leaves, and Enter starts the same path by raising LostFocus. Valid text is written to the
 * bound PropertyNode, and invalid text is dropped by reloading the bound value.
 */
using ICSharpCode.WpfDesign.PropertyGrid;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace App.Converters
{
    [TypeEditor(typeof(Thickness))]
    public sealed partial class ThicknessTextBox : TextBox
    {
        ThicknessConverter thicknessConverter;

        public ThicknessTextBox()
        {
            SetResourceReference(StyleProperty, typeof(TextBox));
            thicknessConverter = new ThicknessConverter();
            InitializeComponent();
        }

        public PropertyNode PropertyNode => (PropertyNode)DataContext;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Only the numeric keypad minus key gets extra handling here; every other key keeps
            // the base behavior.
            if (e.Key == Key.Subtract) EditorKeyHandler.InsertHyphen(this, e);
        }

        void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            if(thicknessConverter.IsValid(this.Text))
            {
                // Parsing uses the invariant culture: "1,2,3,4" gives Left 1, Top 2, Right 3,
                // Bottom 4, and "5" gives 5 on every side.
                PropertyNode.Value = (Thickness)thicknessConverter.ConvertFromInvariantString(Text);
            }
            else
            {
                // UpdateTarget copies the source value back into the text, which replaces the
                // rejected input.
                var bind = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
                if (bind != null) bind.UpdateTarget();
            }
        }

        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) ((TextBox)sender).RaiseEvent(new RoutedEventArgs(TextBox.LostFocusEvent));
        }
    }
}
