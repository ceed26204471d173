/*
 * A WPF control that shows an image named by the string Image property, scaled by Stretch and
 * turned by Rotation. Its look comes from a default style keyed to this type, set up in the static
 * constructor. Text, border and padding properties from Control are redeclared with
 * Browsable(false) so designers hide them. IsEnabled, IsVisible and IsHitTestVisible are
 * redeclared with new dependency properties. A change to Rotation goes through OnRotationChanged,
 * which rebuilds the element's LayoutTransform.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlveMex.Controls;

public class ImageElement : Control
{
    #region Fields

    /// <summary>
    /// Stretch.Uniform is the default when no value is set.
    /// </summary>
    public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
        nameof(Stretch), typeof(Stretch), typeof(ImageElement), new PropertyMetadata(Stretch.Uniform));

    public static readonly DependencyProperty ImageProperty =
        DependencyProperty.Register(nameof(Image), typeof(string), typeof(ImageElement));

    /// <summary>
    /// This registers a separate property on this type, so a value set through it is stored apart
    /// from UIElement's own IsEnabled.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
        nameof(IsEnabled), typeof(bool), typeof(ImageElement), new PropertyMetadata(true));

    public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
        nameof(IsVisible), typeof(bool), typeof(ImageElement), new PropertyMetadata(true));

    public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register(
        nameof(IsHitTestVisible), typeof(bool), typeof(ImageElement), new PropertyMetadata(true));

    /// <summary>
    /// Every change to Rotation runs OnRotationChanged, which keeps LayoutTransform in step with
    /// the angle.
    /// </summary>
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(int),
        typeof(ImageElement), new PropertyMetadata(0, OnRotationChanged));

    #endregion

    #region Properties

    /// <summary>
    /// Each instance starts with its own empty collection instead of one shared between instances.
    /// </summary>
    public TriggersCollection Triggers { get; set; } = new();

    #endregion

    #region Constructors

    /// <summary>
    /// Overriding the default style key makes WPF look up a theme style for ImageElement rather
    /// than for Control.
    /// </summary>
    static ImageElement()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageElement),
            new FrameworkPropertyMetadata(typeof(ImageElement)));
    }

    /// <summary>
    /// A local value outranks style and inherited values, so Foreground stays null unless it is set
    /// again on the instance.
    /// </summary>
    public ImageElement() => Foreground = null!;

    #endregion

    #region Properties

    [Browsable(false)]
    public new Thickness BorderThickness
    {
        get => (Thickness)GetValue(BorderThicknessProperty);
        set => SetValue(BorderThicknessProperty, value);
    }

    [Browsable(false)]
    public new double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    [Browsable(false)]
    public new FontFamily FontFamily
    {
        get => (FontFamily)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    [Browsable(false)]
    public new FontWeight FontWeight
    {
        get => (FontWeight)GetValue(FontWeightProperty);
        set => SetValue(FontWeightProperty, value);
    }

    [Browsable(false)]
    public new FontStyle FontStyle
    {
        get => (FontStyle)GetValue(FontStyleProperty);
        set => SetValue(FontStyleProperty, value);
    }

    [Browsable(false)]
    public new Brush Foreground
    {
        get => (Brush)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }

    [Browsable(false)]
    public new HorizontalAlignment HorizontalContentAlignment
    {
        get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
        set => SetValue(HorizontalContentAlignmentProperty, value);
    }

    [Browsable(false)]
    public new Thickness Padding
    {
        get => (Thickness)GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }

    [Browsable(false)]
    public new VerticalAlignment VerticalContentAlignment
    {
        get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty);
        set => SetValue(VerticalContentAlignmentProperty, value);
    }

    public Stretch Stretch
    {
        get => (Stretch)GetValue(StretchProperty);
        set => SetValue(StretchProperty, value);
    }

    public string Image
    {
        get => (string)GetValue(ImageProperty);
        set => SetValue(ImageProperty, value);
    }

    public new bool IsEnabled
    {
        get => (bool)GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    /// <summary>
    /// UIElement.IsVisible is read-only, so this new property is the settable one exposed by this
    /// type.
    /// </summary>
    public new bool IsVisible
    {
        get => (bool)GetValue(IsVisibleProperty);
        set => SetValue(IsVisibleProperty, value);
    }

    public new bool IsHitTestVisible
    {
        get => (bool)GetValue(IsHitTestVisibleProperty);
        set => SetValue(IsHitTestVisibleProperty, value);
    }

    public int Rotation
    {
        get => (int)GetValue(RotationProperty);
        set => SetValue(RotationProperty, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// The change callback is static, so the element arrives as a DependencyObject and is cast
    /// before use.
    /// </summary>
    private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not FrameworkElement element)
            return;


        var rotation = (int)e.NewValue;
        // A whole turn removes the transform instead of rotating; C# keeps the sign of %, yet 360,
        // 720 and -360 all give 0 here.
        if (rotation % 360 == 0)
        {
            element.LayoutTransform = null;
            return;
        }

        // The transform is a LayoutTransform, so layout measures the rotated bounds; a Rotation of
        // 90 gives Angle 90.
        element.LayoutTransform = new RotateTransform
        {
            Angle = rotation,
            CenterX = .5,
            CenterY = .5
        };
    }

    #endregion
}
