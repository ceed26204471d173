/*
 * Draws a 160×160 hue and saturation wheel and lets the user pick a colour by clicking or dragging
 * inside it. The angle around the centre gives hue and the distance from the centre gives
 * saturation. CoordsToColor does this mapping both when drawing the wheel and when reading the
 * mouse, and HS2XY reverses it to place the Selector. The ColorHSV dependency property holds the
 * choice, and its change callback fills SelColor with the opaque colour and moves the selector.
 * Mouse picks keep the current V and A and raise ColorChanged after the property is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlveMex.Controls.WPF
{
	public partial class ColorWheelControl : UserControl
	{
		/// <summary>
		/// Default is hue 0 with saturation 0, which is the centre of the wheel.
		/// </summary>
		public static readonly DependencyProperty ColorHSVProperty =
			DependencyProperty.Register(
				nameof(ColorHSV),
				typeof(ColorHSV),
				typeof(ColorWheelControl),
				new PropertyMetadata(new ColorHSV(0, 0, 1), OnColorHSVChanged));

		private bool colorDrag;

		public ColorWheelControl()
		{
			InitializeComponent();
			Wheel.Source = ColorWheelImage();
			Wheel.SizeChanged += Wheel_SizeChanged;
		}

		private ImageSource ColorWheelImage()
		{
			// One Bgra32 pixel per int, 160 pixels per row; the centre sits at 79.5, between the
			// two middle pixels.
			var rSource = new int[(160) * (160)];

			for (int i = 0; i < 160; i++)
				for (int j = 0; j < 160; j++)
				{
					// Squared distance from the centre, so the thresholds below are compared
					// without a square root.
					double r = (i - 79.5) * (i - 79.5) + (j - 79.5) * (j - 79.5);
					// Pixels inside squared distance 6100 are opaque, pixels from 6100 to 6240
					// fade out to soften the rim, and pixels beyond that stay fully transparent
					// (0).
					if (r < 6100)
					{
						var c = CoordsToColor(i, j, 79.5, 79.5, 80);

						var color = c.Color;
						rSource[j * 160 + i] =
							unchecked((int)0xFF000000) | color.R << 16 | color.G << 8 | color.B;
					}
					else if (r < 6240)
					{
						var c = CoordsToColor(i, j, 79.5, 79.5, 80);
						var color = c.Color;
						// Alpha falls linearly across the 140-wide band: at r = 6170 it is 255 -
						// 70 / 140 * 256 = 127.
						color.A = (byte)(255 - (float)(r - 6100) / 140f * 256);
						double alpha = color.A / 255.0;
						color.R = (byte)(color.R * alpha);
						color.G = (byte)(color.G * alpha);
						color.B = (byte)(color.B * alpha);
						rSource[j * 160 + i] = (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
					}
					else
					{
						rSource[j * 160 + i] = 0;
					}
				}

			var dpi = 96.0;
			var Bpp = 4;
			// Row stride is 4 * ((640 + 3) / 4) = 640 bytes.
			var stride = 4 * ((160 * Bpp + 3) / 4);
			return BitmapSource.Create(160, 160, dpi, dpi, System.Windows.Media.PixelFormats.Bgra32, null, rSource,
				stride);
		}


		/// <summary>
		/// Функция перевода координат в hsv
		/// cx, cy - центр круга, x и y - координаты клика.
		/// R - радиус круга.
		/// </summary>
		protected static ColorHSV CoordsToColor(int x, int y, double cx, double cy, double R)
		{
			// dy is negated so that up on screen is positive, which gives standard mathematical
			// angles.
			double dx = x - cx;
			double dy = -(y - cy);
			var r = Math.Sqrt(dx * dx + dy * dy);
			var s = r / R;
			// Points within 3% of the radius give saturation 0; returning here also avoids
			// dividing by r = 0 below.
			if (s < 0.03)
				return new ColorHSV(0, 0, 1);
			// Points outside the wheel clamp to full saturation, so a drag past the edge keeps its
			// hue at the rim.
			if (s > 1)
				s = 1;
			// Acos gives 0..180 degrees, and points below the centre are mirrored to 180..360;
			// straight down (dx = 0, dy < 0) gives 360 - 90 = 270.
			var h = Math.Acos(dx / r) * 180 / Math.PI;
			if (dy < 0)
				h = 360 - h;
			return new ColorHSV(h, s, 1);
		}

		/// <summary>
		/// Returns an offset from the wheel centre with y pointing up; callers must flip y to get
		/// screen coordinates.
		/// </summary>
		protected static Point HS2XY(double R, ColorHSV c)
		{
			//обратный перевод цвета в координаты
			var r = c.S * R;
			var x = Math.Cos(c.H / 180 * Math.PI) * r;
			var y = Math.Sin(c.H / 180 * Math.PI) * r;
			return new Point(x, y);
		}

		private void Wheel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ChangeSelectorPosition();
		}

		private void ChangeSelectorPosition()
		{
			// The radius is one pixel less than half the wheel height; the offset is added to the
			// control centre, and y is subtracted because HS2XY's y points up.
			var p = HS2XY(Wheel.ActualHeight / 2 - 1, ColorHSV);
			Canvas.SetLeft(Selector, p.X + ActualWidth / 2 - Selector.ActualWidth / 2);
			Canvas.SetTop(Selector, ActualHeight / 2 - p.Y - Selector.ActualHeight / 2);
		}

		public ColorHSV ColorHSV
		{
			get => (ColorHSV)GetValue(ColorHSVProperty);
			set => SetValue(ColorHSVProperty, value);
		}

		private static void OnColorHSVChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ColorWheelControl)d).OnColorHSVChanged(e);
		}

		protected virtual void OnColorHSVChanged(DependencyPropertyChangedEventArgs e)
		{
            // The preview fill uses the colour at full opacity, whatever A holds.
            var c = ColorHSV.Color;
            c.A = 255;
            SelColor.Fill = new SolidColorBrush(c);
            ChangeSelectorPosition();
		}


		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (Wheel.CaptureMouse()) colorDrag = true;
			var pos = e.GetPosition(Wheel);
			// Centre and radius are truncated to whole pixels from the image's displayed size, so
			// the mapping follows the wheel as it scales.
			var color = CoordsToColor((int)pos.X, (int)pos.Y, (int)Wheel.ActualWidth / 2, (int)Wheel.ActualHeight / 2,
				(int)Wheel.ActualHeight / 2);
			// The wheel picks only hue and saturation, so V and alpha carry over from the current
			// value.
			color.V = ColorHSV.V;
			color.A = ColorHSV.A;
			ColorHSV = color;
			OnColorChanged(EventArgs.Empty);
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (colorDrag)
			{
				var pos = e.GetPosition(Wheel);
				var color = CoordsToColor((int)pos.X, (int)pos.Y, (int)Wheel.ActualWidth / 2, (int)Wheel.ActualHeight / 2,
					(int)Wheel.ActualHeight / 2);
				color.V = ColorHSV.V;
				color.A = ColorHSV.A;
				ColorHSV = color;
				OnColorChanged(EventArgs.Empty);
			}
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			colorDrag = false;
			Wheel.ReleaseMouseCapture();
		}

		/// <summary>
		/// Raised only by mouse picks, not when ColorHSV is set from code or through a binding.
		/// </summary>
		public event EventHandler ColorChanged;

		protected virtual void OnColorChanged(EventArgs e)
		{
			var handler = ColorChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
