using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace App.Converters
{
    /// <summary>
    /// A number box: the value is shown in Format and can be typed, or stepped by Increment with
    /// the arrow buttons, the Up/Down keys or the mouse wheel. It stays within Minimum and
    /// Maximum. Subclasses give the parsing, the comparisons and the arithmetic of their type.
    /// </summary>
    public abstract class BoundValueBase<T> : ContentControl where T : struct, IFormattable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(BoundValueBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((BoundValueBase<T>)d).ShowValue(), (d, v) => ((BoundValueBase<T>)d).Clamp((T)v)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(T), typeof(BoundValueBase<T>), new PropertyMetadata(default(T), OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(T), typeof(BoundValueBase<T>), new PropertyMetadata(default(T), OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(T), typeof(BoundValueBase<T>), new PropertyMetadata(default(T)));

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format), typeof(string), typeof(BoundValueBase<T>), new PropertyMetadata(null, (d, e) => ((BoundValueBase<T>)d).ShowValue()));

        readonly Func<string, T> parse;
        readonly Func<decimal, T> fromDecimal;
        readonly Func<T, T, bool> lessOrEqual;
        readonly Func<T, T, bool> greaterOrEqual;
        readonly TextBox textBox;

        /// <summary>
        /// Sets the step and range a subclass starts with; called from the subclass's static
        /// constructor.
        /// </summary>
        protected static void Register(Type ownerType, T increment, T minimum, T maximum)
        {
            IncrementProperty.OverrideMetadata(ownerType, new PropertyMetadata(increment));
            MinimumProperty.OverrideMetadata(ownerType, new PropertyMetadata(minimum, OnRangeChanged));
            MaximumProperty.OverrideMetadata(ownerType, new PropertyMetadata(maximum, OnRangeChanged));
        }

        protected BoundValueBase(Func<string, T> parse, Func<decimal, T> fromDecimal, Func<T, T, bool> lessOrEqual, Func<T, T, bool> greaterOrEqual)
        {
            this.parse = parse;
            this.fromDecimal = fromDecimal;
            this.lessOrEqual = lessOrEqual;
            this.greaterOrEqual = greaterOrEqual;

            textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            textBox.LostFocus += (s, e) => CommitText();
            textBox.PreviewKeyDown += OnTextBoxKeyDown;

            var up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(3, 0, 3, 0) };
            up.Click += (s, e) => StepUp();
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(3, 0, 3, 0) };
            down.Click += (s, e) => StepDown();
            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);

            var panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(textBox);
            Content = panel;
            ShowValue();
        }

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public T Minimum
        {
            get => (T)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public T Maximum
        {
            get => (T)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public T Increment
        {
            get => (T)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        protected abstract T Add(T left, T right);

        protected abstract T Subtract(T left, T right);

        public void StepUp() => Value = Add(Value, Increment);

        public void StepDown() => Value = Subtract(Value, Increment);

        static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => d.CoerceValue(ValueProperty);

        object Clamp(T value)
        {
            if (lessOrEqual == null)
                return value;
            if (lessOrEqual(value, Minimum))
                return Minimum;
            if (greaterOrEqual(value, Maximum))
                return Maximum;
            return value;
        }

        void ShowValue()
        {
            if (textBox != null)
                textBox.Text = Value.ToString(Format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Typed text is read as the value's type, or else as a decimal number converted to it
        /// (so "2.5" in an integer box gives 2). Text that is no number brings the value back.
        /// </summary>
        void CommitText()
        {
            try
            {
                Value = parse(textBox.Text);
            }
            catch (FormatException)
            {
                if (decimal.TryParse(textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
                    Value = fromDecimal(number);
            }
            catch (OverflowException)
            {
                Value = textBox.Text.TrimStart().StartsWith("-") ? Minimum : Maximum;
            }
            ShowValue();
        }

        void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    e.Handled = true;
                    break;
                case Key.Up:
                    CommitText();
                    StepUp();
                    e.Handled = true;
                    break;
                case Key.Down:
                    CommitText();
                    StepDown();
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!textBox.IsKeyboardFocusWithin)
                return;
            if (e.Delta > 0)
                StepUp();
            else
                StepDown();
            e.Handled = true;
        }
    }
}
