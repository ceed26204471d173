/*
 * A WPF control that shows an icon named by a string, with icon size, monochrome, rotation and its
 * own enabled, visible and hit-test flags held as dependency properties. The static constructor
 * makes the theme style keyed by this type supply its template. Several inherited visual
 * properties are redeclared with new and marked non-browsable, yet they still read and write the
 * base dependency properties. Setting Rotation replaces the control's LayoutTransform through a
 * change callback.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlveMex.Controls;

public class IconElement : Control {
    /// <summary>
    /// The default must be written as 20d, because the property type is double and a boxed int
    /// default fails at registration.
    /// </summary>
    public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(nameof(IconSize), typeof(double), typeof(IconElement), new PropertyMetadata(20d));

    public static readonly DependencyProperty ShowAsMonochromeProperty = DependencyProperty.Register(nameof(ShowAsMonochrome), typeof(bool), typeof(IconElement), new PropertyMetadata(false));
    /// <summary>
    /// No metadata is given, so Icon defaults to null.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(string), typeof(IconElement));
    /// <summary>
    /// These three keys are registered on IconElement, so they are distinct from the UIElement
    /// properties of the same name, and setting them leaves the inherited flags untouched.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(nameof(IsEnabled), typeof(bool), typeof(IconElement), new PropertyMetadata(true));
    public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(IconElement), new PropertyMetadata(true));
    public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register(nameof(IsHitTestVisible), typeof(bool), typeof(IconElement), new PropertyMetadata(true));

    /// <summary>
    /// The callback fires only when the stored value actually changes, so setting the same angle
    /// again does nothing.
    /// </summary>
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(int), typeof(IconElement), new PropertyMetadata(0, OnRotationChanged));

    /// <summary>
    /// A plain CLR property rather than a dependency property, so it cannot be bound or styled;
    /// each instance starts with its own collection.
    /// </summary>
    public TriggersCollection? Triggers { get; set; } = new TriggersCollection();

    static IconElement() {
        // Without this override the control would take the base Control style and get no icon
        // template.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IconElement), new FrameworkPropertyMetadata(typeof(IconElement)));
    }

    #region Hidden visualization properties

    [Browsable(false)]
    public new Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }

    [Browsable(false)]
    public new double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

    [Browsable(false)]
    public new FontFamily FontFamily { get => (FontFamily)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }

    [Browsable(false)]
    public new FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }

    [Browsable(false)]
    public new FontStyle FontStyle { get => (FontStyle)GetValue(FontStyleProperty); set => SetValue(FontStyleProperty, value); }

    [Browsable(false)]
    public new HorizontalAlignment HorizontalContentAlignment { get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }

    [Browsable(false)]
    public new Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

    [Browsable(false)]
    public new VerticalAlignment VerticalContentAlignment { get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); set => SetValue(VerticalContentAlignmentProperty, value); }

    [Category("Common")]
    public double IconSize { get => (double)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }

    public bool ShowAsMonochrome { get => (bool)GetValue(ShowAsMonochromeProperty); set => SetValue(ShowAsMonochromeProperty, value); }
    public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
    public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    public bool IsHitTestVisible { get => (bool)GetValue(IsHitTestVisibleProperty); set => SetValue(IsHitTestVisibleProperty, value); }

    public int Rotation { get => (int)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }

    /// <summary>
    /// Uses the FrameworkElement cast, which always succeeds for an IconElement.
    /// </summary>
    private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
        if (obj is not FrameworkElement element) {
            return;
        }

        var newValue = (int)e.NewValue;
        // Any multiple of 360, including 0 and -720, clears the transform; 450 is kept as Angle
        // 450, which draws the same as 90.
        if (newValue % 360 == 0) {
            element.LayoutTransform = null;
            return;
        }

        // Angle is in degrees, and a new transform is created on each change rather than the old
        // one being mutated.
        element.LayoutTransform = new RotateTransform {
            Angle = newValue,
            CenterX = 0.5,
            CenterY = 0.5
        };
    }
    #endregion
}
