using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Shows an image the platform has already decoded (Source holds the native bitmap), sized to
    /// that bitmap scaled into the space given (ImageHelper). The old bitmap is disposed when
    /// Source changes, unless KeepOldSourceOnUpdate is set.
    /// </summary>
    public class ExtendedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(ExtendedImage), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ExtendedImage), Aspect.AspectFit);

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public bool KeepOldSourceOnUpdate { get; set; }
    }

    public static class ImageHelper
    {
        /// <summary>
        /// The size of a width x height image shrunk, keeping its aspect, to fit the constraints
        /// less the padding, plus the padding. An image that already fits keeps its size.
        /// </summary>
        public static Size GetScaledSize(double width, double height, double widthConstraint, double heightConstraint, Thickness padding = default(Thickness))
        {
            if (width <= 0 || height <= 0)
                return new Size(padding.HorizontalThickness, padding.VerticalThickness);

            var scale = Math.Min(1, Math.Min((widthConstraint - padding.HorizontalThickness) / width, (heightConstraint - padding.VerticalThickness) / height));
            scale = Math.Max(scale, 0);
            return new Size(width * scale + padding.HorizontalThickness, height * scale + padding.VerticalThickness);
        }
    }
}
