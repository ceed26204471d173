using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace AlveMex.Controls
{
    /// <summary>
    /// A plain Control with its own IsEnabled, IsVisible, IsHitTestVisible and Rotation, plus a
    /// trigger list that each instance gets empty from its initializer. Fonts, alignment, border,
    /// padding and brushes are hidden from the property grid.
    /// </summary>
    public class SimpleControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Gets or sets the trigger collection with all assosiated triggers.
        /// </summary>
        /// <value>The triggers.</value>
        public TriggersCollection Triggers { get; set; } = [];

        /// <summary>
        /// Points the default style lookup at typeof(SimpleControl). Without this override, the key
        /// inherited from Control would apply instead.
        /// </summary>
        static SimpleControl()
        {
            // set the default style key
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SimpleControl),
                new FrameworkPropertyMetadata(typeof(SimpleControl)));
        }

        /// <summary>
        /// Specifies the size of the font that is used to display text within the UI element. This is a dependency property. 
        /// </summary>
        [Browsable(false)]
        public new double FontSize
        {
            // Browsable(false) only hides this from the property grid. The wrapper uses the
            // inherited FontSizeProperty, so XAML and styles still set it. The same holds for the
            // other hidden properties below.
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
        /// Identifies the IsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            name: "IsEnabled",
            propertyType: typeof(bool),
            ownerType: typeof(SimpleControl),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the control is available 
        /// for interaction with the user.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            // This is registered under this class, so it is a second IsEnabled property next to
            // UIElement.IsEnabledProperty. Its value is stored apart from the inherited one, and
            // the field and property hide the inherited members.
            get
            {
                return (bool)this.GetValue(IsEnabledProperty);
            }
            set
            {
                this.SetValue(IsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            name: "IsVisible",
            propertyType: typeof(bool),
            ownerType: typeof(SimpleControl),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the control is visible.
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
            ownerType: typeof(SimpleControl),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the control response to user-mouse interaction.
        /// True if it is hittable; otherwose false. The default is true.
        /// </summary>
        public bool IsHitTestVisible
        {
            // This is stored apart from UIElement.IsHitTestVisibleProperty, and it has the same
            // default of true.
            get
            {
                return (bool)GetValue(IsHitTestVisibleProperty);
            }
            set
            {
                SetValue(IsHitTestVisibleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Rotation dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            name: "Rotation",
            propertyType: typeof(int),
            ownerType: typeof(SimpleControl),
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
            // a 100 x 40 control turned by 90 takes up 40 x 100. The centre is in
            // device-independent units, and layout places the rotated bounds itself, so only the
            // angle matters.
            control.LayoutTransform = new RotateTransform()
            {
                Angle = value,
                CenterX = .5,
                CenterY = .5
            };
        }
    }
}
