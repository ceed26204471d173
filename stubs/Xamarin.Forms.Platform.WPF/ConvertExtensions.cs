// Stand-in for Xamarin.Forms.Platform.WPF: conversions between Forms values and WPF values.
using System.Windows;
using WBrush = System.Windows.Media.Brush;
using WColor = System.Windows.Media.Color;
using WSolidColorBrush = System.Windows.Media.SolidColorBrush;
using WStretch = System.Windows.Media.Stretch;

namespace Xamarin.Forms.Platform.WPF
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// Color.Default has no value of its own and gives null, so the WPF default applies.
        /// </summary>
        public static WBrush ToBrush(this Color color)
        {
            return color == Color.Default ? null : new WSolidColorBrush(color.ToWindowsColor());
        }

        public static WColor ToWindowsColor(this Color color)
        {
            return WColor.FromArgb((byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255));
        }

        public static Color ToFormsColor(this WColor color)
        {
            return Color.FromRgba(color.R, color.G, color.B, color.A);
        }

        public static System.Windows.Thickness ToWindows(this Thickness thickness)
        {
            return new System.Windows.Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
        }

        public static HorizontalAlignment ToHorizontalAlignment(this LayoutAlignment alignment)
        {
            switch (alignment)
            {
                case LayoutAlignment.Start:
                    return HorizontalAlignment.Left;
                case LayoutAlignment.Center:
                    return HorizontalAlignment.Center;
                case LayoutAlignment.End:
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Stretch;
            }
        }

        public static VerticalAlignment ToVerticalAlignment(this LayoutAlignment alignment)
        {
            switch (alignment)
            {
                case LayoutAlignment.Start:
                    return VerticalAlignment.Top;
                case LayoutAlignment.Center:
                    return VerticalAlignment.Center;
                case LayoutAlignment.End:
                    return VerticalAlignment.Bottom;
                default:
                    return VerticalAlignment.Stretch;
            }
        }

        public static WStretch ToStretch(this Aspect aspect)
        {
            switch (aspect)
            {
                case Aspect.Fill:
                    return WStretch.Fill;
                case Aspect.AspectFill:
                    return WStretch.UniformToFill;
                default:
                    return WStretch.Uniform;
            }
        }
    }
}
