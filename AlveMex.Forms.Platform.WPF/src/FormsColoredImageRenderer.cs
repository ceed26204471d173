/*
 * Renders a ColoredImage as a FormsColoredImage and copies its aspect, tint color and source onto
 * the native control when the element is attached and whenever those properties change. Setting
 * the source also starts an asynchronous size lookup whose result is kept in two fields.
 * GetDesiredSize scales that size to the constraints, and the element's measure is invalidated
 * once the lookup finishes so layout picks up the real size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AlveMex.Controls.WPF;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.WPF;
using Color = Xamarin.Forms.Color;
using ImageSource = Xamarin.Forms.ImageSource;

[assembly: ExportRenderer(typeof(ColoredImage), typeof(FormsColoredImageRenderer))]

internal sealed class FormsColoredImageRenderer : ViewRenderer<ColoredImage, FormsColoredImage>
{
    /// <summary>
    /// Natural image size from the last finished lookup; 0 while no source is set or before the
    /// first lookup completes.
    /// </summary>
    double _scaledWidth;
    double _scaledHeight;
    
    public override SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        return new SizeRequest(ImageHelper.GetScaledSize(_scaledWidth, _scaledHeight, widthConstraint, heightConstraint));
    }
    

    protected override void Dispose(bool disposing)
    {
        if (Control != null)
        {
            // Detaches the image source from the native control before base disposal.
            Control.UriSource = null;
        }

        base.Dispose(disposing);
    }

    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<ColoredImage> e)
    {
        base.OnElementChanged(e);

        if (e.NewElement != null)
        {
            if (Control == null)
            {
                SetNativeControl(new FormsColoredImage());
            }

            // The control is created only once; later element swaps reuse it and just refresh
            // these three properties.
            UpdateAspect();
            UpdateImageColor();
            UpdateUriSource();
        }
    }

    protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == ColoredImage.ImageColorProperty.PropertyName)
            UpdateImageColor();
        else if (e.PropertyName == ColoredImage.SourceProperty.PropertyName)
            UpdateUriSource();
        else if (e.PropertyName == ColoredImage.AspectProperty.PropertyName)
            UpdateAspect();
    }

    /// <summary>
    /// This is async void, so failures are caught here; on an exception the previous size stays and
    /// no re-measure is requested.
    /// </summary>
    async void CalculateSourceSize()
    {
        try
        {
            if (Control.UriSource != null)
            {
                var size = await ImageSizeCache.GetSizeAsync(Control.UriSource);
                _scaledWidth = size.Width;
                _scaledHeight = size.Height;
            }
            else
            {
                _scaledWidth = 0;
                _scaledHeight = 0;
            }
            ((IVisualElementController)Element)?.InvalidateMeasure(InvalidationTrigger.RendererReady);
        }
        catch { }
    }

    void UpdateAspect()
    {
        if (Element != null && Control != null)
        {
            Control.Stretch = Element.Aspect.ToStretch();
            // AspectFill and AspectFit center the image; any other aspect pins it to the top-left
            // corner.
            if (Element.Aspect == Aspect.AspectFill || Element.Aspect == Aspect.AspectFit)
            {
                Control.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Center;
                Control.VerticalAlignment = global::System.Windows.VerticalAlignment.Center;
            }
            else
            {
                Control.HorizontalAlignment = global::System.Windows.HorizontalAlignment.Left;
                Control.VerticalAlignment = global::System.Windows.VerticalAlignment.Top;
            }
        }
    }

    void UpdateImageColor()
    {
        var color = Element.ImageColor;
        // Color.Default means no tint, so the foreground is cleared and ApplyForeground is turned
        // off.
        if (color == Color.Default)
        {
            Control.Foreground = null;
            Control.ApplyForeground = false;
        }
        else
        {
            Control.Foreground = color.ToBrush();
            Control.ApplyForeground = true;
        }
    }

    void UpdateUriSource()
    {
        // Source is cast to ExtendedFileImageSource. A null element or a null source clears the
        // image, and in both cases the size is recomputed.
        var source = (ExtendedFileImageSource)Element?.Source;

        if (source != null)
        {
            Control.UriSource = source.ToUri();
        }
        else
            Control.UriSource = null;

        CalculateSourceSize();
    }
    
}
