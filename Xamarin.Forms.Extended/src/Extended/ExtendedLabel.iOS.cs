/*
 * A label view that keeps its text, font, color, alignment, trimming, wrapping, decoration and
 * line height as bindable properties, with the CLR properties only reading and writing that store.
 * Changes to text, font size, trimming, wrapping and line height call InvalidateMeasure through
 * their changed callbacks, and font family, style and weight changes do the same through the
 * interface hooks. Text color and horizontal alignment have no handler, so changing them never
 * triggers a new measure. All properties but LineHeight default to two-way binding.
 */
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
	/// <summary>
	/// Text is the content property, so text written between the XAML tags sets Text.
	/// </summary>
	[ContentProperty("Text")]
	public class ExtendedLabel : View, IExtendedFontElement, IDecorableTextElement
    {
        /// <summary>
        /// Assigned from ExtendedFontElement instead of being created here, so the label and any
        /// other user of that element share one property object.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;

		/// <summary>
		/// Every property that affects the text size invalidates the measure, so the layout asks
		/// for a new size after the change.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(propertyName: "FontSize",
																						   returnType: typeof(double),
																						   declaringType: typeof(ExtendedLabel),
																						   defaultValue: 14d,
																						   defaultBindingMode: BindingMode.TwoWay,
																						   propertyChanged: (bindable, oldvalue, newvalue) => ((ExtendedLabel)bindable).InvalidateMeasure());

		/// <summary>
		/// Like the family property, style and weight reuse the shared element's property objects
		/// and are not created with this type as the declaring type.
		/// </summary>
		public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;

        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;

        /// <summary>
        /// Changing the color does not affect the size, so it has no changed handler.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(propertyName: "TextColor",
																							returnType: typeof(Color),
																							declaringType: typeof(ExtendedLabel),
																							defaultValue: Color.Default,
																							defaultBindingMode: BindingMode.TwoWay);

		/// <summary>
		/// Defaults to Start. With no changed callback, an alignment change leaves the measured
		/// size alone.
		/// </summary>
		public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(propertyName: "HorizontalTextAlignment",
                                                                                                          returnType: typeof(TextAlignment),
                                                                                                          declaringType: typeof(ExtendedLabel),
                                                                                                          defaultValue: TextAlignment.Start,
                                                                                                          defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to null text. Every change, including to or from null, goes through
        /// OnTextPropertyChanged and so re-measures.
        /// </summary>
        public static readonly BindableProperty TextProperty =
		    BindableProperty.Create(propertyName: "Text",
		                            returnType: typeof(string),
		                            declaringType: typeof(ExtendedLabel),
		                            defaultValue: default(string),
		                            defaultBindingMode: BindingMode.TwoWay,
		                            propertyChanged: OnTextPropertyChanged);

        /// <summary>
        /// Font family, style, weight and decorations come from shared elements, and their changes
        /// arrive through the interface methods below. Line height is declared here.
        /// </summary>
        public static readonly BindableProperty TextDecorationsProperty = Label.TextDecorationsProperty;

		/// <summary>
		/// Defaults to None. Trimming can change the measured width, so each change invalidates the
		/// measure.
		/// </summary>
		public static readonly BindableProperty TextTrimmingProperty = BindableProperty.Create("TextTrimming", typeof(TextTrimming), typeof(ExtendedLabel), TextTrimming.None, BindingMode.TwoWay, propertyChanged: (bindable, oldvalue, newvalue) => ((ExtendedLabel)bindable).InvalidateMeasure());

		/// <summary>
		/// Defaults to -1. No binding mode is passed, so this one keeps the BindableProperty
		/// default of one-way. The callback unboxes the old and new values as double before handing
		/// them to OnLineHeightChanged.
		/// </summary>
		public static readonly BindableProperty LineHeightProperty = BindableProperty.Create(nameof(LineHeight), typeof(double), typeof(ExtendedLabel), -1d, propertyChanged: (bindable, oldvalue, newvalue) => ((ExtendedLabel)bindable).OnLineHeightChanged((double)oldvalue, (double)newvalue));

		/// <summary>
		/// Defaults to NoWrap. A wrapping change alters how many lines the text can take, so the
		/// measure is invalidated.
		/// </summary>
		public static readonly BindableProperty TextWrappingProperty = BindableProperty.Create(propertyName: "TextWrapping",
                                                            returnType: typeof(TextWrapping),
                                                            declaringType: typeof(ExtendedLabel),
                                                            defaultValue: TextWrapping.NoWrap,
                                                            defaultBindingMode: BindingMode.TwoWay,
                                                            propertyChanged: (bindable, oldvalue, newvalue) =>
                                                            {
                                                                ((ExtendedLabel)bindable)?.InvalidateMeasure();
                                                            });

		/// <summary>
		/// Gets or sets the FontFamily property, to apply a specific font.
		/// </summary>
		/// <value>The name of the font family to apply.</value>
		public string FontFamily
		{
			// Each wrapper goes through GetValue and SetValue, so setting from code fires the same
			// changed callbacks and bindings as setting from XAML.
			get { return (string)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}

		public double FontSize
		{
			// The cast unboxes the stored double, which is 14 until something sets it.
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public FontStyle FontStyle
		{
			get { return (FontStyle)GetValue(FontStyleProperty); }
			set { SetValue(FontStyleProperty, value); }
		}

		public FontWeight FontWeight
		{
			get { return (FontWeight)GetValue(FontWeightProperty); }
			set { SetValue(FontWeightProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

        public TextAlignment HorizontalTextAlignment
		{
			get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

		public TextTrimming TextTrimming
		{
			get { return (TextTrimming)GetValue(TextTrimmingProperty); }
			set { SetValue(TextTrimmingProperty, value); }
		}

        public string Text
        {
            // Returns null until Text is set, because the property's default is default(string).
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

		public TextDecorations TextDecorations
		{
			get { return (TextDecorations)GetValue(TextDecorationsProperty); }
			set { SetValue(TextDecorationsProperty, value); }
		}

		/// <summary>
		/// Reads -1 until it is set, because that is the property default.
		/// </summary>
		public double LineHeight
		{
			get { return (double)GetValue(LineHeightProperty); }
			set { SetValue(LineHeightProperty, value); }
		}

		public TextWrapping TextWrapping
		{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

        /// <summary>
        /// These explicit interface methods are the change hooks that the shared font and
        /// line-height elements call.
        /// </summary>
        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue)
        {
            // Old and new values are ignored. Any family change only asks the layout to measure
            // again.
            InvalidateMeasure();
        }

        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue)
        {
            InvalidateMeasure();
        }

        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue)
        {
            InvalidateMeasure();
        }

		/// <summary>
		/// Private and reached only through the LineHeightProperty callback. Both values are
		/// ignored and the label just re-measures.
		/// </summary>
		void OnLineHeightChanged(double oldValue, double newValue)
        {
            InvalidateMeasure();
        }

		/// <summary>
		/// Static because BindableProperty.Create takes a delegate with no instance. The bindable
		/// is cast back to the label to reach InvalidateMeasure.
		/// </summary>
		private static void OnTextPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ExtendedLabel)bindable).InvalidateMeasure();
        }
	}
}
