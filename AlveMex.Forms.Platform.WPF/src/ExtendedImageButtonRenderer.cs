/*
 * Shows an extended image button element as a native WPF button whose content is a tintable image.
 * Background, aspect, tint, border, corner radius, padding and source are copied on attach, and
 * then one at a time as each property changes. The desired size is scaled from the image's natural
 * size, which UpdateImageSize loads asynchronously before asking the element to measure again.
 * Click and raw left-mouse events become the element's pressed, released, clicked and canceled
 * notifications, with _isPressed recording whether a press started on the button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlveMex.Controls.WPF;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.WPF;
using WButton = AlveMex.Controls.WPF.ButtonWithBorderRadius;
using XButton = Xamarin.Forms.Extended.ExtendedImageButton;

[assembly: ExportRenderer(typeof(XButton), typeof(ExtendedImageButtonRenderer))]

internal sealed class ExtendedImageButtonRenderer : ViewRenderer<XButton, WButton>
{
    double _width;
    double _height;
    bool _isPressed;

    /// <summary>
    /// Returns null when the button's content is not a FormsColoredImage.
    /// </summary>
    protected FormsColoredImage GetImageControl() => Control.Content as FormsColoredImage;
    protected XButton GetImageButton() => Element;

    protected override void Dispose(bool disposing)
    {
        // The image's source is cleared before base disposal.
        if (GetImageControl() != null)
            GetImageControl().UriSource = null;

        base.Dispose(disposing);
    }

    public override SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
    {
        // Until UpdateImageSize has loaded the image size, _width and _height are 0, and the
        // request is scaled from that.
        var size = ImageHelper.GetScaledSize(_width, _height, widthConstraint, heightConstraint, Element.Padding);

        return new SizeRequest(size);
    }

    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<XButton> e)
    {
        base.OnElementChanged(e);
        if (e.NewElement != null)
        {
            if (Control == null)
            {
                var button = new WButton
                {
                    BorderThickness = new System.Windows.Thickness(0.0),
                    Content = new FormsColoredImage()
                };
                button.Click += HandleOnClick;


                base.SetNativeControl(button);
                // This must follow SetNativeControl because it attaches handlers to Control.
                SetupClickableEvents();
            }
            Update_Backgroundcolor();
            Update_Aspect();
            Update_ImageColor();
            Update_BorderColor();
            Update_BorderWidth();
            Update_CornerRadius();
            Update_Padding();
            // The source is applied last, and it starts the asynchronous size lookup.
            Update_Image_Source();
        }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);

        if (e.PropertyName == XButton.ImageColorProperty.PropertyName)
            Update_ImageColor();
        else if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            Update_Backgroundcolor();
        else if (e.PropertyName == XButton.SourceProperty.PropertyName)
            Update_Image_Source();
        else if (e.PropertyName == Xamarin.Forms.ImageButton.BorderColorProperty.PropertyName)
            Update_BorderColor();
        else if (e.PropertyName == Xamarin.Forms.ImageButton.BorderWidthProperty.PropertyName)
            Update_BorderWidth();
        else if (e.PropertyName == Xamarin.Forms.ImageButton.CornerRadiusProperty.PropertyName)
            Update_CornerRadius();
        else if (e.PropertyName == Xamarin.Forms.ImageButton.PaddingProperty.PropertyName)
            Update_Padding();
        else if (e.PropertyName == Xamarin.Forms.ImageButton.AspectProperty.PropertyName)
            Update_Aspect();
    }

    void Update_Aspect()
    {
        if (Element == null || GetImageControl() == null)
            return;

        GetImageControl().Stretch = Element.Aspect.ToStretch();

        // AspectFit and AspectFill center the image; every other aspect pins it to the top-left
        // corner.
        switch (Element.Aspect)
        {
            case Aspect.AspectFill:
            case Aspect.AspectFit:
                GetImageControl().HorizontalAlignment = HorizontalAlignment.Center;
                GetImageControl().VerticalAlignment = VerticalAlignment.Center;
                break;

            default:
                GetImageControl().HorizontalAlignment = HorizontalAlignment.Left;
                GetImageControl().VerticalAlignment = VerticalAlignment.Top;
                break;
        }
    }

    void Update_Image_Source()
    {
        // A missing element or source clears the image, and the size is then reset to zero.
        if (Element?.Source != null)
            GetImageControl().UriSource = Element.Source.ToUri();
        else
            GetImageControl().UriSource = null;

        UpdateImageSize();
    }

    /// <summary>
    /// Being async void, this returns to the caller at the first await, and any exception is
    /// swallowed. After the size is stored, the element's measure is invalidated so that layout
    /// calls GetDesiredSize again with the new values.
    /// </summary>
    async void UpdateImageSize()
    {
        try
        {
            if (GetImageControl().UriSource != null)
            {
                var size = await ImageSizeCache.GetSizeAsync(GetImageControl().UriSource);
                _width = size.Width;
                _height = size.Height;
            }
            else
            {
                _width = 0;
                _height = 0;
            }
            ((IVisualElementController)Element)?.InvalidateMeasure(InvalidationTrigger.RendererReady);
        }
        catch
        {
        }
    }

    void Update_ImageColor()
    {
        var color = Element.ImageColor;

        // Color.Default removes the tint entirely; any other color is applied as the image
        // foreground with ApplyForeground turned on.
        if (color == Color.Default)
        {
            GetImageControl().Foreground = null;
            GetImageControl().ApplyForeground = false;
        }
        else
        {
            GetImageControl().Foreground = color.ToBrush();
            GetImageControl().ApplyForeground = true;
        }
    }

    /// <summary>
    /// These base hooks are left empty so that background handling goes only through
    /// Update_Backgroundcolor.
    /// </summary>
    protected override void UpdateBackground()
    {
    }

    protected override void UpdateBackgroundColor()
    {
    }

    void Update_Backgroundcolor()
    {
        // A Default color leaves the current native background as it is rather than resetting it.
        if (Element.BackgroundColor != Color.Default)
            Control.Background = Element.BackgroundColor.ToBrush();
    }

    void Update_BorderColor()
    {
        // Like the background, a Default border color leaves the existing brush unchanged.
        if (Element.BorderColor != Color.Default)
            Control.BorderBrush = Element.BorderColor.ToBrush();
    }

    void Update_BorderWidth()
    {
        Control.BorderThickness = new System.Windows.Thickness(Element.BorderWidth);
    }

    void Update_CornerRadius()
    {
        Control.CornerRadius = new System.Windows.CornerRadius(Element.CornerRadius);
    }

    void Update_Padding()
    {
        Control.Padding = Element.Padding.ToWindows();
    }

    void HandleOnClick(object sender, RoutedEventArgs e)
    {
        // _isPressed is cleared before Released is sent, so a mouse-up handler running after the
        // click does not send Released a second time.
        _isPressed = false;
        GetImageButton().SendReleased();
        GetImageButton().SendClicked();
    }

    void SetupClickableEvents()
    {
        // Passing true lets these handlers run even when the button has already marked the mouse
        // event handled.
        Control.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.ButtonOnMouseLeftButtonDown), true);
        Control.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.ButtonOnMouseLeftButtonUp), true);
    }

    void ButtonOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _isPressed = true;
        GetImageButton()?.SendPressed();
    }

    void ButtonOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var frameworkElement = Control;
        if (frameworkElement == null || GetImageButton() == null)
            return;

        var relativePosition = e.GetPosition(frameworkElement);

        // A release outside the button's bounds counts as a cancel. Example: releasing at X = -3
        // sends Canceled, while releasing inside after a press sends Released.
        if (relativePosition.X < 0 || relativePosition.Y < 0 || relativePosition.X > frameworkElement.ActualWidth || relativePosition.Y > frameworkElement.ActualHeight)
            GetImageButton().SendCanceled();
        else
        {
            if (_isPressed)
                GetImageButton().SendReleased();
        }
    }
}
