/*
 * Button with a CornerRadius dependency property that defaults to 0, plus a default style keyed to
 * its own type so that a style for this type can bind to the value.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.Controls.WPF
{
	public class ButtonWithBorderRadius : Button
	{
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(
				nameof(CornerRadius),
				typeof(CornerRadius),
				typeof(ButtonWithBorderRadius),
				new PropertyMetadata(new CornerRadius(0)));

		static ButtonWithBorderRadius() => FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonWithBorderRadius), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(ButtonWithBorderRadius)));

		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
	}
}
