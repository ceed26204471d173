using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AlveMex.Controls
{
    /// <summary>
    /// Replaces the inherited IsEnabled, IsChecked, IsVisible and IsHitTestVisible with dependency
    /// properties of its own, and adds Text, Rotation and a trigger list. Font, alignment and
    /// border properties are hidden from the property grid.
    /// </summary>
    public class RadioButton : System.Windows.Controls.RadioButton
    {
        /// <summary>
        /// Gets or sets the trigger collection with all assosiated triggers.
        /// </summary>
        /// <value>The triggers.</value>
        public TriggersCollection Triggers
        {
            get;
            set;
        }

        /// <summary>
        /// Without this constructor the button would have no trigger collection, and its content
        /// would not follow Text.
        /// </summary>
        public RadioButton()
        {
            // Implicit styles only match the exact type, so a style keyed by the base RadioButton
            // would not reach this subclass on its own. This reference points Style at that
            // resource, and because it is dynamic it follows later changes to the resource.
            this.SetResourceReference(StyleProperty, typeof(System.Windows.Controls.RadioButton));
            // Each instance gets its own empty collection. The public setter can still replace it,
            // and can also set it to null.
            this.Triggers = [];
            // Content follows Text. Text has no default value, so it starts as null and the button
            // shows "RadioButton". An empty string is not null, so it shows nothing. Setting
            // Content directly replaces this binding.
            this.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, new System.Windows.Data.Binding("Text")
            {
                Source = this,
                TargetNullValue = "RadioButton"
            });
        }

        /// <summary>
        /// Specifies the name of the font family used to display the text within the UI element. This is a dependency property.
        /// </summary>
        [Browsable(false)]
        public new FontFamily FontFamily
        {
            // Browsable(false) only hides this from the property grid. The new wrapper still reads
            // and writes the inherited FontFamilyProperty, so XAML and styles can set it. The same
            // holds for the alignment and border properties below.
            get
            {
                return (FontFamily)this.GetValue(FontFamilyProperty);
            }
            set
            {
                this.SetValue(FontFamilyProperty, value);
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
                return (System.Windows.VerticalAlignment)this.GetValue(VerticalContentAlignmentProperty);
            }
            set
            {
                this.SetValue(VerticalContentAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the border thickness of the user interface (UI) element.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Thickness BorderThickness
        {
            get
            {
                return (System.Windows.Thickness)this.GetValue(BorderThicknessProperty);
            }
            set
            {
                this.SetValue(BorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            name: "Text",
            propertyType: typeof(string),
            ownerType: typeof(RadioButton));

        /// <summary>
        /// Gets or sets the displayed text
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            // This is registered without metadata, so the default is null, which the Content
            // binding shows as the fallback text.
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            name: "IsEnabled",
            propertyType: typeof(bool),
            ownerType: typeof(RadioButton),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the RadioButton is available 
        /// for interaction with the user.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            // This is registered under this class, so it is a second IsEnabled property next to
            // UIElement.IsEnabledProperty. Its value is stored apart from the inherited one. The
            // static field and this property hide the inherited members.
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
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            name: "IsChecked",
            propertyType: typeof(bool),
            ownerType: typeof(RadioButton),
            typeMetadata: new PropertyMetadata(defaultValue: false));

        /// <summary>
        /// Gets or sets a value that indicates whether the RadioButton is checked.
        /// True if it is checked; otherwose false. The default is false.
        /// </summary>
        /// <value><c>true</c> if this instance is checked; otherwise, <c>false</c>.</value>
        public bool IsChecked
        {
            // This is stored apart from ToggleButton.IsCheckedProperty, and it is typed bool
            // rather than bool?, so it has no indeterminate state.
            get
            {
                return (bool)this.GetValue(IsCheckedProperty);
            }
            set
            {
                this.SetValue(IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            name: "IsVisible",
            propertyType: typeof(bool),
            ownerType: typeof(RadioButton),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the RadioButton is visible.
        /// True if it is visible; otherwose false. The default is true.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible
        {
            // UIElement.IsVisible is read-only. This one is settable and is stored separately from
            // it.
            get
            {
                return (bool)this.GetValue(IsVisibleProperty);
            }
            set
            {
                this.SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the IsHitTestVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register(
            name: "IsHitTestVisible",
            propertyType: typeof(bool),
            ownerType: typeof(RadioButton),
            typeMetadata: new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// Gets or sets a value that indicates whether the RadioButton response to user-mouse interaction.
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
            ownerType: typeof(RadioButton),
            typeMetadata: new PropertyMetadata(
                defaultValue: 0,
                propertyChangedCallback: OnRotationChanged));

        /// <summary>
        /// Gets or sets the Rotation angle in degrees where 360 is a full rotation.
        /// </summary>
        /// <value>The rotation angle.</value>
        public int Rotation
        {
            // The change callback only runs when the value changes. The default 0 never triggers
            // it, so a new control gets no LayoutTransform from here.
            get
            {
                return (int)this.GetValue(RotationProperty);
            }
            set
            {
                this.SetValue(RotationProperty, value);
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
                // This also covers 0 and negative multiples: C# % keeps the sign, and -720 % 360
                // is 0. It sets null rather than applying a 0° rotation, which also drops any
                // LayoutTransform that was set elsewhere.
                control.LayoutTransform = null;
                return;
            }

            // Other values are passed on unreduced. For example, 450 draws like 90, and -90 turns
            // counter-clockwise. As a LayoutTransform, the rotated bounds take part in layout, so
            // a 100 x 40 control turned by 90 takes up 40 x 100. The centre is given in
            // device-independent units, and layout places the rotated bounds itself, so only the
            // angle changes the result.
            control.LayoutTransform = new RotateTransform()
            {
                Angle = value,
                CenterX = .5,
                CenterY = .5
            };
        }
    }
}
