/*
 * Shows a 256×256 hue-by-saturation image and lets the user pick a colour by clicking on it or
 * dragging across it. The ColorHSV dependency property holds the selection, and each change moves
 * the Selector element to the matching point. Mouse input maps the pointer back to a colour, keeps
 * the current V and A, writes the property and then raises ColorChanged. Mouse capture on
 * BackgroundImage keeps a drag tracking after the pointer leaves the image, until the left button
 * is released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;

namespace AlveMex.Controls.WPF
{
	public partial class ColorPicker : UserControl
	{
		/// <summary>
		/// Default selection is hue 180 with saturation 0.5.
		/// </summary>
		public static readonly DependencyProperty ColorHSVProperty =
			DependencyProperty.Register(
				nameof(ColorHSV),
				typeof(ColorHSV),
				typeof(ColorPicker),
				new PropertyMetadata(new ColorHSV(180, .5, 1), OnColorHSVChanged));

		/// <summary>
		/// True between a captured left-button press and its release; OnMouseMove ignores moves
		/// otherwise.
		/// </summary>
		private bool colorDrag;

		public ColorPicker()
		{
			InitializeComponent();
			BackgroundImage.Source = ColorPickerImage();
			BackgroundImage.SizeChanged += Wheel_SizeChanged;
		}

		private ImageSource ColorPickerImage()
		{
			// Hue runs along x and the row index feeds saturation, the same layout CoordsToColor
			// uses at the image's native 256-pixel size.
			var rSource = new int[65536];

			for (var h = 0; h < 256; h++)
				for (var v = 0; v < 256; v++)
				{
					var c = new ColorHSV(h / 255.0 * 360, v / 255.0, 1);

					var color = c.Color;
					// Packs opaque ARGB into one int; on little-endian hardware the bytes land in
					// B, G, R, A order, which matches Bgra32.
					rSource[v * 256 + h] =
						unchecked((int)0xFF000000) | color.R << 16 | color.G << 8 | color.B;
				}

			var dpi = 96.0;
			var Bpp = 4;
			// Row stride in bytes, rounded up to a multiple of 4: 4 * ((1024 + 3) / 4) = 1024.
			var stride = 4 * ((256 * Bpp + 3) / 4);
			return BitmapSource.Create(256, 256, dpi, dpi, System.Windows.Media.PixelFormats.Bgra32, null, rSource,
				stride);
		}

		/// <summary>
		/// Maps a point to hue from x and saturation from y, both clamped: x = 100 on a 200-wide
		/// image gives hue 180, and y beyond the height gives saturation 1.
		/// </summary>
		protected static ColorHSV CoordsToColor(int x, int y, double cx, double cy)
		{
			var h = x / cx * 360;
			var v = y / cy;
			var H1 = h.Clamp1(0, 360);
			v = v.Clamp1(0, 1);
			var c = new ColorHSV(H1, v, 1);
			return c;
		}

		/// <summary>
		/// Inverse of CoordsToColor at the displayed size: hue 180 with saturation 0.5 on a 200×100
		/// image lands at (100, 50).
		/// </summary>
		protected static Point HS2XY(ColorHSV c, double cx, double cy)
		{
			//обратный перевод цвета в координаты
			var y = cy * c.S;
			var x = cx * c.H / 360.0;
			return new Point(x, y);
		}

		/// <summary>
		/// The selector is placed from ActualWidth and ActualHeight, so its position must be
		/// recomputed whenever the image is resized.
		/// </summary>
		private void Wheel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ChangeSelectorPosition();
		}

		private void ChangeSelectorPosition()
		{
			// Subtracting half the selector's own size centres it on the point.
			var p = HS2XY(ColorHSV, BackgroundImage.ActualWidth, BackgroundImage.ActualHeight);
			Canvas.SetLeft(Selector, p.X - Selector.ActualWidth / 2);
			Canvas.SetTop(Selector, p.Y - Selector.ActualHeight / 2);
		}

		public ColorHSV ColorHSV
		{
			get => (ColorHSV)GetValue(ColorHSVProperty);
			set => SetValue(ColorHSVProperty, value);
		}

		private static void OnColorHSVChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ColorPicker)d).OnColorHSVChanged(e);
		}

		protected virtual void OnColorHSVChanged(DependencyPropertyChangedEventArgs e)
		{
			ChangeSelectorPosition();
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Drag mode starts only if capture succeeds; the clicked point is applied either way.
			if (BackgroundImage.CaptureMouse()) colorDrag = true;
			var pos = e.GetPosition(BackgroundImage);
			var color = CoordsToColor((int)pos.X, (int)pos.Y, (int)BackgroundImage.ActualWidth, (int)BackgroundImage.ActualHeight);
			// The image picks only hue and saturation, so V and alpha carry over from the current
			// value.
			color.V = ColorHSV.V;
			color.A = ColorHSV.A;
			// Setting the property runs the change callback, which repositions the selector,
			// before ColorChanged is raised.
			ColorHSV = color;
			OnColorChanged(EventArgs.Empty);
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (colorDrag)
			{
				var pos = e.GetPosition(BackgroundImage);
				var color = CoordsToColor((int)pos.X, (int)pos.Y, (int)BackgroundImage.ActualWidth,
					(int)BackgroundImage.ActualHeight);
				color.V = ColorHSV.V;
				color.A = ColorHSV.A;
				ColorHSV = color;
				OnColorChanged(EventArgs.Empty);
			}
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			colorDrag = false;
			BackgroundImage.ReleaseMouseCapture();
		}

		/// <summary>
		/// Raised only by mouse picks, not when ColorHSV is set from code or through a binding.
		/// </summary>
		public event EventHandler ColorChanged;

		protected virtual void OnColorChanged(EventArgs e)
		{
			EventHandler handler = ColorChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
