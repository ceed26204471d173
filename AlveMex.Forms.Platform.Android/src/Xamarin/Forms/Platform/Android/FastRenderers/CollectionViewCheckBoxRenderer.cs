/*
 * Renders an AndroidCheckBox Forms element as a native checkbox that is itself the renderer, so
 * there is no wrapping view group. SetElement swaps the element and calls OnElementChanged, which
 * moves the PropertyChanged subscription from the old element to the new one, creates the tracker
 * and colour switcher once, and pushes each supported property to the native view. After that,
 * OnElementPropertyChanged sends each changed property name to one Update method, and most of
 * those return early when there is no element or the renderer is disposed. UpdateText stores the
 * icon drawable, which UpdateBitmapIconColor then tints. Dispose unhooks the element and tears
 * down the helpers once.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using AlveMex.Forms.Platform.Android;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;
using ToggleButton = Android.Widget.ToggleButton;
using CheckBox = Android.Widget.CheckBox;
using VisualElement = Xamarin.Forms.VisualElement;
using View = Android.Views.View;

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    /// <summary>
    /// Custom renderer for the AndroidCheckBox control.
    /// </summary>
    public class CollectionViewCheckBoxRenderer : CollectionViewCheckBox, IVisualElementRenderer, IRegisterable, IViewRenderer, View.IOnFocusChangeListener, ITabStop
    {
        /// <summary>
        /// Holds the label-for id the view had before the first SetLabelFor call, so that a later
        /// null id can restore it.
        /// </summary>
        int? _defaultLabelFor;
        bool _isDisposed;
        /// <summary>
        /// Mirrors Element.InputTransparent so that OnTouchEvent can read it without going back to
        /// the element.
        /// </summary>
        bool _inputTransparent;
        /// <summary>
        /// Stays null until the first element is assigned, and UpdateTextColor does nothing while
        /// it is null.
        /// </summary>
        Lazy<TextColorSwitcher> _textColorSwitcher;
        AutomationPropertiesProvider _automationPropertiesProvider;
        VisualElementTracker _tracker;
        VisualElementRenderer _visualElementRenderer;

        AndroidCheckBox _button;
        /// <summary>
        /// Holds the drawable produced by the last UpdateText; UpdateBitmapIconColor acts only when
        /// this is non-null.
        /// </summary>
        global::Android.Graphics.Drawables.Drawable _iconDrawable;

        /// <summary>
        /// Occurs when the element changes.
        /// </summary>
        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        /// <summary>
        /// Occurs when an element property has been changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

        public CollectionViewCheckBoxRenderer(Context context) : base(context)
        {
            Initialize();

            BackgroundManager.Init(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Xamarin.Forms.Platform.Android.FastRenderers.CollectionViewCheckBoxRenderer"/> class.
        /// </summary>
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CollectionViewCheckBoxRenderer() : base(Forms.Context)
        {
            Initialize();

            BackgroundManager.Init(this);
        }

        /// <summary>
        /// Gets the underlying rendered Form's <see cref="Xamarin.Forms.Extended.AndroidCheckBox"/>.
        /// </summary>
        /// <value>The Form Element being rendered.</value>
        protected AndroidCheckBox Element { get { return IconAndLabel; } }

        /// <summary>
        /// Gets the underlying <see cref="T:Xamarin.Forms.Platform.Android.CollectionViewCheckBox"/>.
        /// </summary>
        /// <value>The Native Android control being rendered.</value>
        protected CollectionViewCheckBox Control { get { return this; } }

        VisualElement IVisualElementRenderer.Element { get { return Element; } }

        global::Android.Views.View IVisualElementRenderer.View { get { return this; } }

        /// <summary>
        /// Returns null because the renderer is the view itself, so no separate group contains it.
        /// </summary>
        global::Android.Views.ViewGroup IVisualElementRenderer.ViewGroup { get { return null; } }

        VisualElementTracker IVisualElementRenderer.Tracker { get { return _tracker; } }

        AndroidCheckBox IconAndLabel
        {
            get { return _button; }
            set { _button = value; }
        }

        View ITabStop.TabStop => this;

        /// <summary>
        /// Called because Initialize sets this object as its own focus listener; it writes native
        /// focus into the read-only IsFocused property through SetValueFromRenderer.
        /// </summary>
        void IOnFocusChangeListener.OnFocusChange(View v, bool hasFocus)
        {
            ((IElementController)IconAndLabel).SetValueFromRenderer(Xamarin.Forms.VisualElement.IsFocusedPropertyKey, hasFocus);
        }

        /// <summary>
        /// Returns the <see cref="SizeRequest"/>.
        /// </summary>
        /// <param name="widthConstraint">The SizeRequest's width constraint</param>
        /// <param name="heightConstraint">The SizeRequest's height constraint</param>
        /// <returns>Returns the SizeRequest</returns>
        SizeRequest IVisualElementRenderer.GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            // The previous measured size is kept so the new measurement can be compared with it.
            int oldMeasuredHeight = MeasuredHeight;
            int oldMeasuredWidth = MeasuredWidth;
            Measure(widthConstraint, heightConstraint);

            // A size change requests a new layout pass, while an unchanged size only marks the
            // view with ForceLayout; the reported minimum size is always zero.
            if (oldMeasuredHeight != MeasuredHeight || oldMeasuredWidth != MeasuredWidth)
                this.MaybeRequestLayout();
            else
                ForceLayout();

            return new SizeRequest(new Xamarin.Forms.Size(MeasuredWidth, MeasuredHeight), Xamarin.Forms.Size.Zero);
        }

        /// <summary>
        /// Sets the <see cref="T:Xamarin.Forms.Extended.AndroidCheckBox"/> for the Renderer.
        /// </summary>
        /// <param name="element">The element to set and use for the Renderer.</param>
        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (!(element is AndroidCheckBox))
                throw new ArgumentException("element must be of type IconAndLabel");

            // The outgoing element is kept so that OnElementChanged can unsubscribe from it before
            // subscribing to the new one.
            var oldElement = IconAndLabel;
            IconAndLabel = (AndroidCheckBox)element;

            string elementChangedTrace;
            // The performance trace covers both the change handling and the view-initialized
            // notification.
            Performance.Start(out elementChangedTrace);
            OnElementChanged(new ElementChangedEventArgs<AndroidCheckBox>(oldElement as AndroidCheckBox, IconAndLabel));
            SendVisualElementInitialized(element, this);
            Performance.Stop(elementChangedTrace);
        }

        void IVisualElementRenderer.SetLabelFor(int? id)
        {
            // The default is read only on the first call. For example, if the view started with
            // label-for 42, SetLabelFor(7) sets 7 and a later SetLabelFor(null) restores 42.
            if (_defaultLabelFor == null)
                _defaultLabelFor = ViewCompat.GetLabelFor(this);

            ViewCompat.SetLabelFor(this, (int)(id ?? _defaultLabelFor));
        }

        /// <summary>
        /// The tracker exists only after an element has been assigned, so before that this does
        /// nothing.
        /// </summary>
        void IVisualElementRenderer.UpdateLayout() => _tracker?.UpdateLayout();

        void IViewRenderer.MeasureExactly() => ViewRenderer.MeasureExactly(this, Element, Context);
        protected override void Dispose(bool disposing)
        {
            // Guards against running the teardown twice, because Dispose can be reached more than
            // once.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (disposing)
            {
                // Detaches this object as its own focus listener, so focus events stop reaching a
                // disposed renderer.
                OnFocusChangeListener = null;

                if (Element != null)
                {
                    Element.PropertyChanged -= OnElementPropertyChanged;
                }

                _automationPropertiesProvider?.Dispose();
                _tracker?.Dispose();
                _visualElementRenderer?.Dispose();

                BackgroundManager.Dispose(this);

                // The renderer property is cleared only while this renderer is still the one
                // registered, so a replacement renderer stays linked to the element.
                if (Element != null && Platform.GetRenderer(Element) == this)
                {
                    Element.ClearValue(Platform.RendererProperty);
                }
            }

            base.Dispose(disposing);
        }
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Touches are handled only when the view is enabled and not input-transparent;
            // returning false lets the event go on to views behind it.
            if (!Enabled || (_inputTransparent && Enabled))
            {
                return false;
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Raises the <see cref="E:ElementChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:Xamarin.Forms.Platform.Android.ElementChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnElementChanged(ElementChangedEventArgs<AndroidCheckBox> e)
        {
            // Listeners are told of the change before the new element is subscribed and its values
            // are pushed to the view.
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            if (e.NewElement != null)
            {
                if (!_isDisposed)
                {
                    // Gives the native view an id if it has none.
                    this.EnsureId();

                    if (_tracker == null)
                    {
                        SetTracker(new VisualElementTracker(this));
                    }

                    e.NewElement.PropertyChanged += OnElementPropertyChanged;

                    // The colour switcher is created lazily so it captures TextColors only on
                    // first use; it is created once and reused for every new element.
                    _textColorSwitcher = _textColorSwitcher ?? new Lazy<TextColorSwitcher>(delegate
                    {
                        return new TextColorSwitcher(TextColors, true);
                    });

                    // Pushes every supported property to the native view at once. UpdateText runs
                    // after UpdateTextColor and calls UpdateBitmapIconColor itself, so the new
                    // icon is tinted even though the earlier tint call had no drawable yet.
                    UpdatePadding();
                    UpdateGravity();
                    UpdateTextDecorations();
                    UpdateTextColor();
                    UpdateInputTransparent();
                    UpdateIsChecked();
                    UpdateText();
                    this.SetElevation(e.NewElement);
                }
            }
        }

        /// <summary>
        /// Called when an element property has been changed.
        /// </summary>
        /// <param name="sender">The element that triggered the property change.</param>
        /// <param name="e">The <see cref="T:System.Componentmodel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the first matching branch runs, and each property name maps to a single Update
            // method.
            if (e.PropertyName == AndroidCheckBox.IsCheckedProperty.PropertyName)
            {
                UpdateIsChecked();
            }
            else if (e.PropertyName == IconAndTextControl.TextColorProperty.PropertyName)
            {
                UpdateTextColor();
            }
            else if (e.PropertyName == Xamarin.Forms.VisualElement.InputTransparentProperty.PropertyName)
            {
                UpdateInputTransparent();
            }
            else if (e.PropertyName == IconAndTextControl.HorizontalContentAlignmentProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.VerticalContentAlignmentProperty.PropertyName)
            {
                UpdateGravity();
            }
            else if (e.PropertyName == IconAndTextControl.TextProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.IconProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.IconSizeProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.IconPositionProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.IconSpacingProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.FontFamilyProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.FontSizeProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.FontStyleProperty.PropertyName ||
                e.PropertyName == IconAndTextControl.FontWeightProperty.PropertyName
                )
            {
                // Any text, icon or font property rebuilds the text and icon together, because
                // SetTextAndIcon lays them out as one unit.
                UpdateText();
            }
            else if (e.PropertyName == IconAndTextControl.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
            else if (e.PropertyName == IconAndTextControl.ShowIconAsMonochromeProperty.PropertyName)
            {
                UpdateBitmapIconColor();
            }
            else if (e.PropertyName == IconAndTextControl.TextDecorationsProperty.PropertyName)
            {
                UpdateTextDecorations();
            }

            // Raised for every property change, including names that no branch above handles.
            ElementPropertyChanged?.Invoke(this, e);
        }
        void SetTracker(VisualElementTracker tracker)
        {
            _tracker = tracker;
        }

        internal void OnNativeFocusChanged(bool hasFocus)
        {
        }

        internal void SendVisualElementInitialized(VisualElement element, global::Android.Views.View nativeView)
        {
            // Sends the Forms view-initialized notification for this element and its native view.
            Forms.SendViewInitialized(element, nativeView);
        }

        void Initialize()
        {
            // Sets up the automation and visual-element helpers that Dispose later releases.
            _automationPropertiesProvider = new AutomationPropertiesProvider(this);
            _visualElementRenderer = new VisualElementRenderer(this);
            
            SoundEffectsEnabled = false;
            OnFocusChangeListener = this;
            // The view's tag refers back to the renderer.
            Tag = this;
            // Text too long for the available width is cut off at the end with an ellipsis.
            Ellipsize = TextUtils.TruncateAt.End;

            // ColorStateList entries are matched in order: the checked state uses the accent
            // colour, and the empty state set matches every other state, giving the foreground
            // colour at 70% alpha. If the empty entry came first, it would match the checked state
            // too.
            var tintList = new global::Android.Content.Res.ColorStateList(new[]
            {
                new[] { global::Android.Resource.Attribute.StateChecked },
                new int[0]
            }, new int[]
            {
                Theme.AccentColor.ToAndroid(),
                Theme.ForegroundColor.MultiplyAlpha(0.7).ToAndroid()
            });

            SupportButtonTintList = tintList;

            VerticalScrollBarEnabled = false;
            HorizontalScrollBarEnabled = false;
        }

        void UpdateGravity()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // The horizontal and vertical gravity flags are combined with OR, so both alignments
            // apply together.
            Control.Gravity = Element.HorizontalContentAlignment.ToHorizontalGravityFlags() |
                              Element.VerticalContentAlignment.ToVerticalGravityFlags();
        }

        void UpdatePadding()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // A default (all-zero) Thickness clears padding outright. Any other value converts
            // each side from device-independent units to pixels, and the int cast truncates: 4 at
            // density 2.625 gives 10.5 and then 10.
            if (Element.Padding == default(Thickness))
            {
                Control.SetPadding(0, 0, 0, 0);
            }
            else
            {
                Control.SetPadding((int)Context.ToPixels(Element.Padding.Left), (int)Context.ToPixels(Element.Padding.Top), (int)Context.ToPixels(Element.Padding.Right), (int)Context.ToPixels(Element.Padding.Bottom));
            }
        }


        void UpdateText()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // SetTextAndIcon hands back the new icon drawable, which has no tint yet, so the
            // monochrome colour is applied again straight after.
            this.SetTextAndIcon(Element, Element.Text, Element.Icon, false, out _iconDrawable);
            UpdateBitmapIconColor();
        }

        void UpdateTextDecorations()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // Decorations are applied only when explicitly set on the element, so the native paint
            // flags keep their defaults otherwise.
            if (!Element.IsSet(IconAndTextControl.TextDecorationsProperty))
            {
                return;
            }

            var decorations = Element.TextDecorations;
            // Each decoration flag is set or cleared on its own. For example, Underline alone
            // clears strike-through and sets underline.
            if ((decorations & TextDecorations.Strikethrough) == 0)
            {
                PaintFlags &= ~PaintFlags.StrikeThruText;
            }
            else
            {
                PaintFlags |= PaintFlags.StrikeThruText;
            }

            if ((decorations & TextDecorations.Underline) == 0)
            {
                PaintFlags &= ~PaintFlags.UnderlineText;
            }
            else
            {
                PaintFlags |= PaintFlags.UnderlineText;
            }
        }

        void UpdateInputTransparent()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            _inputTransparent = Element.InputTransparent;
        }

        void UpdateIsChecked()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // Checked is assigned only when it differs from the element's value, so setting it
            // again to the same value is avoided.
            if (Checked != Element.IsChecked)
            {
                Checked = Element.IsChecked;
            }
        }

        void UpdateTextColor()
        {
            // The switcher is null until the first element is assigned, and text colour cannot be
            // applied without it.
            if (Element == null || _isDisposed || _textColorSwitcher == null)
            {
                return;
            }

            _textColorSwitcher.Value.UpdateTextColor(this, IconAndLabel.TextColor);
            UpdateBitmapIconColor();
        }

        void UpdateBitmapIconColor()
        {
            if (_iconDrawable != null)
            {
                // SrcAtop paints the text colour only over the drawable's opaque pixels, so the
                // icon keeps its shape but takes a single colour. Otherwise the filter is removed
                // and the icon's own colours show.
                if (Element.ShowIconAsMonochrome)
                {
                    _iconDrawable.SetColorFilter(Element.TextColor.ToAndroid(), FilterMode.SrcAtop);
                }
                else
                {
                    _iconDrawable.ClearColorFilter();
                }
            }
        }
    }
}
