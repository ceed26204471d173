/*
 * A templated control holding a Color, edited through a PART_TextBox in its template. Pressing
 * Enter or Tab in that box pushes the box's Text binding to its source at once, instead of waiting
 * for the binding's normal update trigger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlveMex.Designer
{
    public class ColorEdit : Control
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorEdit));
        private TextBox _textBox;
        

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }


        static ColorEdit()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorEdit), new FrameworkPropertyMetadata(typeof(ColorEdit)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous box so a reapplied template does not leave the old box
            // wired to this control.
            if (_textBox != null)
                _textBox.KeyDown -= _textBox_KeyDown;

            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            // A template without PART_TextBox is allowed; the Enter and Tab commit is then simply
            // absent.
            if (_textBox != null)
                _textBox.KeyDown += _textBox_KeyDown;
            
        }

        private void _textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // If the box's Text has no binding, the null-conditional chain makes this a no-op.
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                _textBox?.GetBindingExpression(TextBox.TextProperty)?
                    .UpdateSource();
            }
        }
    }
}
