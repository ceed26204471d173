/*
 * Renders the Xamarin.Forms XFormsControl element on WPF by copying its properties onto a native
 * IconAndTextControl. The assembly attribute below registers this renderer for that element type.
 * OnElementChanged creates the native control once, then copies every mapped property inside a
 * BeginUpdate/EndUpdate pair. OnElementPropertyChanged copies only the property whose name
 * changed. Each Update method reads one value from Element and writes it to Control, so both must
 * be set before any of them runs.
 */
using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Controls;
using WFontStyle = System.Windows.FontStyle;
using WPadding = System.Windows.Thickness;
using XFormsControl = Xamarin.Forms.Extended.IconAndTextControl;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;

[assembly: ExportRenderer(typeof(XFormsControl), typeof(AlveMex.Forms.Platform.WPF.IconAndLabelRenderer))]

namespace AlveMex.Forms.Platform.WPF
{
	public class IconAndLabelRenderer : ViewRenderer<XFormsControl, IconAndTextControl>
	{
		public IconAndLabelRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<XFormsControl> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				// The native control is created only on first attachment and reused afterwards, so
				// the zero border thickness set here applies only at creation; UpdateBorderWidth
				// below sets the real value.
				if (Control == null)
				{
					var nativeControl = new IconAndTextControl();
					nativeControl.BorderThickness = new WPadding(0);
					SetNativeControl(nativeControl);
				}

				// Batching stops the control's own layout pass after each setter below, so this
				// whole run of updates costs one layout, which EndUpdate performs.
				Control.BeginUpdate();

				UpdateBorderColor();
				UpdateTextColor();
				UpdateFontFamily();
				UpdateFontSize();
				UpdateFontAttributes();
				UpdateFontWeight();
				UpdateHorizontalTextAlignment();
				UpdateVerticalTextAlignment();
				UpdateBorderWidth();
				UpdateCornerRadius();
				UpdatePadding();
				UpdateShowIconAsMonochrome();
				UpdateIcon();
				UpdateIconSize();
				UpdateText();
				UpdateIconPosition();
				UpdateIconSpacing();

				Control.EndUpdate();
			}
		}

		/// <summary>
		/// Dispatches on the changed property's name to the one matching updater; a name not listed
		/// here is handled only by the base renderer. The font style property is routed to
		/// UpdateFontAttributes.
		/// </summary>
		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == XFormsControl.BorderColorProperty.PropertyName)
				UpdateBorderColor();
			else if (e.PropertyName == XFormsControl.BorderWidthProperty.PropertyName)
				UpdateBorderWidth();
			else if (e.PropertyName == XFormsControl.IconPositionProperty.PropertyName)
				UpdateIconPosition();
			else if (e.PropertyName == XFormsControl.IconSpacingProperty.PropertyName)
				UpdateIconSpacing();
			else if (e.PropertyName == XFormsControl.CornerRadiusProperty.PropertyName)
				UpdateCornerRadius();
			else if (e.PropertyName == XFormsControl.FontFamilyProperty.PropertyName)
				UpdateFontFamily();
			else if (e.PropertyName == XFormsControl.FontSizeProperty.PropertyName)
				UpdateFontSize();
			else if (e.PropertyName == XFormsControl.FontStyleProperty.PropertyName)
				UpdateFontAttributes();
			else if (e.PropertyName == XFormsControl.FontWeightProperty.PropertyName)
				UpdateFontWeight();
			else if (e.PropertyName == XFormsControl.HorizontalContentAlignmentProperty.PropertyName)
				UpdateHorizontalTextAlignment();
			else if (e.PropertyName == XFormsControl.IconProperty.PropertyName)
				UpdateIcon();
			else if (e.PropertyName == XFormsControl.IconSizeProperty.PropertyName)
				UpdateIconSize();
			else if (e.PropertyName == XFormsControl.PaddingProperty.PropertyName)
				UpdatePadding();
			else if (e.PropertyName == XFormsControl.TextProperty.PropertyName)
				UpdateText();
			else if (e.PropertyName == XFormsControl.TextColorProperty.PropertyName)
				UpdateTextColor();
			else if (e.PropertyName == XFormsControl.ShowIconAsMonochromeProperty.PropertyName)
				UpdateShowIconAsMonochrome();
			else if (e.PropertyName == XFormsControl.VerticalContentAlignmentProperty.PropertyName)
				UpdateVerticalTextAlignment();
		}

		void UpdateBorderColor()
		{
			// Color.Default means no colour was chosen and becomes a transparent brush, so an
			// unset border colour draws nothing.
			Control.BorderBrush = Element.BorderColor != Color.Default ? Element.BorderColor.ToBrush() : Color.Transparent.ToBrush();
		}

		void UpdateCornerRadius()
		{
		}

		void UpdateBorderWidth()
		{
			// A width equal to the default of the Xamarin.Forms Button border-width property
			// counts as unset and gives no border; any other value becomes a uniform thickness,
			// e.g. 2 becomes 2 on all four sides.
			Control.BorderThickness = Element.BorderWidth == (double)Xamarin.Forms.Button.BorderWidthProperty.DefaultValue ? new WPadding(0) : new WPadding(Element.BorderWidth);
		}

		void UpdateIconSpacing()
		{
			Control.Spacing = Element.IconSpacing;
		}

		void UpdateIconPosition()
		{
			Control.IconPosition = Element.IconPosition;
		}

		void UpdateIcon()
		{
			Control.Icon = Element.Icon;
		}

		void UpdateIconSize()
		{
			Control.IconSize = Element.IconSize;
		}

		void UpdateFontFamily()
		{
			FontExtensions.SetFontFamily(Control, Element.FontFamily);
		}

		void UpdateFontSize()
		{
			Control.FontSize = Element.FontSize;
		}

		void UpdateFontAttributes()
		{
			Control.FontStyle = FontExtensions.ToWindowsFontStyle(Element.FontStyle);
		}

		void UpdateFontWeight()
		{
			Control.FontWeight = FontExtensions.ToWindowsFontWeight(Element.FontWeight);
		}

		void UpdateText()
		{
			Control.Text = Element.Text;
		}

		void UpdateTextColor()
		{
			Control.Foreground = Element.TextColor.ToBrush();
		}

		void UpdatePadding()
		{
			// The element's Padding is applied to the native control's Margin, converted by the
			// ToWindows extension.
			Control.Margin = Element.Padding.ToWindows();
		}

		void UpdateShowIconAsMonochrome()
		{
			Control.ShowIconAsMonochrome = Element.ShowIconAsMonochrome;
		}

		void UpdateVerticalTextAlignment()
		{
			// The element's content alignment sets the native control's own alignment within its
			// parent.
			Control.VerticalAlignment = Element.VerticalContentAlignment.ToVerticalAlignment();
		}

		void UpdateHorizontalTextAlignment()
		{
			Control.HorizontalAlignment = Element.HorizontalContentAlignment.ToHorizontalAlignment();
		}
	}
}
