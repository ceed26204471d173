using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace AlveMex.Controls
{
    /// <summary>
    /// Differs from Shape only in its default style key, so its look comes from a style keyed by
    /// typeof(Ellipse).
    /// </summary>
    public class Ellipse : Shape
    {
        /// <summary>
        /// Without this override, Ellipse would inherit Shape's key and be drawn with Shape's
        /// style.
        /// </summary>
        static Ellipse()
        {
            // set the default style key
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Ellipse),
                new FrameworkPropertyMetadata(typeof(Ellipse)));
        }
    }

    /// <summary>
    /// Differs from Shape only in its default style key, so its look comes from a style keyed by
    /// typeof(Rectangle).
    /// </summary>
    public class Rectangle : Shape
    {
        /// <summary>
        /// Without this override, Rectangle would inherit Shape's key and be drawn with Shape's
        /// style.
        /// </summary>
        static Rectangle()
        {
            // set the default style key
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Rectangle),
                new FrameworkPropertyMetadata(typeof(Rectangle)));
        }
    }


    /// <summary>
    /// A Control, not System.Windows.Shapes.Shape: stroke and fill are stored as plain dependency
    /// properties. Unlike the other controls here, it defines no IsEnabled of its own, so the
    /// inherited UIElement.IsEnabled stays in use.
    /// </summary>
    public class Shape : System.Windows.Controls.Control
    {
        /// <summary>
        /// Gets or sets the trigger collection with all assosiated triggers.
        /// </summary>
        /// <value>The triggers.</value>
        public TriggersCollection Triggers { get; set; } = [];

        /// <summary>
        /// This is the key for Shape itself. Ellipse and Rectangle override it again for their own
        /// types.
        /// </summary>
        static Shape()
        {
            // set the default style key
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Shape),
                new FrameworkPropertyMetadata(typeof(Shape)));
        }

        /// <summary>
        /// Identifies the StrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
            name: "StrokeThickness",
            propertyType: typeof(double),
            ownerType: typeof(Shape));

        /// <summary>
        /// Gets or sets the width of the stroke. The stroke itself can be described
        /// with the Stroke property.
        /// </summary>
        /// <value>The width of the stroke.</value>
        public double StrokeThickness
        {
            // This is registered without metadata, so the default is 0 and there is no range
            // check. Negative values are accepted, and a change does not by itself invalidate
            // measure or render.
            get
            {
                return (double)this.GetValue(StrokeThicknessProperty);
            }
            set
            {
                this.SetValue(StrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            name: "Stroke",
            propertyType: typeof(System.Windows.Media.Brush),
            ownerType: typeof(Shape));

        /// <summary>
        /// Gets or sets the Brush used to paint the outline.
        /// </summary>
        public System.Windows.Media.Brush Stroke
        {
            // The default is null, and the same goes for Fill. A new Shape has neither an outline
            // brush nor a fill until one is set.
            get
            {
                return (System.Windows.Media.Brush)this.GetValue(StrokeProperty);
            }
            set
            {
                this.SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            name: "Fill",
            propertyType: typeof(System.Windows.Media.Brush),
            ownerType: typeof(Shape));

        /// <summary>
        /// Gets or sets the Brush used to paint the interior.
        /// </summary>
        public System.Windows.Media.Brush Fill
        {
            get
            {
                return (System.Windows.Media.Brush)this.GetValue(FillProperty);
            }
            set
            {
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Specifies the size of the font that is used to display text within the UI element. This is a dependency property. 
        /// </summary>
        [Browsable(false)]
        public new double FontSize
        {
            // Browsable(false) only hides this from the property grid. The wrapper uses the
            // inherited FontSizeProperty, so XAML and styles still set it. The same holds for the
            // other hidden properties below, Background and Padding included.
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        /// <summary>
        /// Specifies the name of the font family used to display the text within the UI element. This is a dependency property.
        /// </summary>
        [Browsable(false)]
        public new FontFamily FontFamily
        {
            get
            {
                return (FontFamily)GetValue(FontFamilyProperty);
            }
            set
            {
                SetValue(FontFamilyProperty, value);
            }
        }

        /// <summary>
        /// Specifies the font weight. This is a dependency property.
        /// </summary>
        [Browsable(false)]
        public new FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }
            set
            {
                SetValue(FontWeightProperty, value);
            }
        }

        /// <summary>
        /// Specifies the font style. This is a dependency property.
        /// </summary>
        [Browsable(false)]
        public new FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }
            set
            {
                SetValue(FontStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Brush used to paint the Foreground.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Media.Brush Foreground
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(ForegroundProperty);
            }
            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Brush used to paint the Background.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Media.Brush Background
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }

        /// <summary>
        /// Signals the relative horizontal alignment of the user interface (UI) element.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.HorizontalAlignment HorizontalContentAlignment
        {
            get
            {
                return (System.Windows.HorizontalAlignment)this.GetValue(HorizontalContentAlignmentProperty);
            }
            set
            {
                this.SetValue(HorizontalContentAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Signals the relative vertical alignment of the user interface (UI) element.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.VerticalAlignment VerticalContentAlignment
        {
            get
            {
                return (System.Windows.VerticalAlignment)GetValue(VerticalContentAlignmentProperty);
            }
            set
            {
                SetValue(VerticalContentAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the border thickness of the user interface (UI) element.
        /// </summary>
        [Browsable(false)]
        public new Thickness BorderThickness
        {
            get
            {
                return (Thickness)GetValue(BorderThicknessProperty);
            }
            set
            {
                SetValue(BorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the padding of the user interface (UI) element.
        /// </summary>
        [Browsable(false)]
        public new Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }
            set
            {
                SetValue(PaddingProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            name: "IsVisible",
            propertyType: typeof(bool),
            ownerType: typeof(Shape),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the ShapeControl is visible.
        /// True if it is visible; otherwose false. The default is true.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible
        {
            // UIElement.IsVisible is read-only. This one is settable and is stored separately from
            // it.
            get
            {
                return (bool)GetValue(IsVisibleProperty);
            }
            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsHitTestVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register(
            name: "IsHitTestVisible",
            propertyType: typeof(bool),
            ownerType: typeof(Shape),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the ShapeControl response to user-mouse interaction.
        /// True if it is hittable; otherwose false. The default is true.
        /// </summary>
        public bool IsHitTestVisible
        {
            // This is stored apart from UIElement.IsHitTestVisibleProperty, and it has the same
            // default of true.
            get
            {
                return (bool)this.GetValue(IsHitTestVisibleProperty);
            }
            set
            {
                this.SetValue(IsHitTestVisibleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Rotation dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            name: "Rotation",
            propertyType: typeof(int),
            ownerType: typeof(Shape),
            typeMetadata: new PropertyMetadata(
                defaultValue: 0,
                propertyChangedCallback: OnRotationChanged));

        /// <summary>
        /// Gets or sets the Rotation angle in degrees where 360 is a full rotation.
        /// </summary>
        /// <value>The rotation angle.</value>
        public int Rotation
        {
            // The change callback only runs when the value changes, so the default 0 never sets a
            // LayoutTransform.
            get
            {
                return (int)GetValue(RotationProperty);
            }
            set
            {
                SetValue(RotationProperty, value);
            }
        }

        /// <summary>
        /// Function that is called, when the rotation property is changed.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only a FrameworkElement has LayoutTransform. Any other object is ignored.
            if (obj is not FrameworkElement control)
            {
                return;
            }

            // The property is registered as int, so this unboxing matches the stored type.
            int value = (int)e.NewValue;

            // multiples of 360 mean no rotation, so the transform is removed
            if ((value % 360) == 0)
            {
                // This also covers 0 and negative multiples, since -720 % 360 is 0 in C#. It sets
                // null rather than applying a 0° rotation, which also drops any LayoutTransform
                // that was set elsewhere.
                control.LayoutTransform = null;
                return;
            }

            // Other values are not reduced. For example, 450 draws like 90, and -90 turns
            // counter-clockwise. As a LayoutTransform, the rotated bounds take part in layout, so
            // a 100 x 40 shape turned by 90 takes up 40 x 100. The centre is in device-independent
            // units, and layout places the rotated bounds itself, so only the angle matters.
            control.LayoutTransform = new RotateTransform()
            {
                Angle = value,
                CenterX = .5,
                CenterY = .5
            };
        }
    }
}
