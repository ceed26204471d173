/*
 * Draws a label whose text is combined with an icon drawable, as an Android text view that is its
 * own native view. SetElement stores the new element and calls OnElementChanged. OnElementChanged
 * unhooks PropertyChanged on the old element, hooks it on the new one and pushes the element's
 * state into the view through the Update methods. Later property changes go through
 * OnElementPropertyChanged to the matching Update method. UpdateText stores the drawable it builds
 * in _iconDrawable, which UpdateBitmapIconColor recolours, and OnTouchEvent reads the flag kept by
 * UpdateInputTransparent.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.FastRenderers;

using AndroidCanvas = global::Android.Graphics.Canvas;
using APaint = global::Android.Graphics.PaintFlags;
using ATextUtils = global::Android.Text.TextUtils;
using AView = global::Android.Views.View;
using Xamarin.Forms;
using System.ComponentModel;
using Xamarin.Forms.Extended;
using Android.Content.Res;
using AlveMex.Forms.Platform.Android;

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class LabelWithIconRenderer : FormsTextView, IVisualElementRenderer, IRegisterable, IViewRenderer, AView.IOnFocusChangeListener, ITabStop
    {
        /// <summary>
        /// The view's own label-for id, captured on the first SetLabelFor call so that a later null
        /// id can restore it.
        /// </summary>
        int? _defaultLabelFor;
        bool _isDisposed;
        /// <summary>
        /// Copy of Element.InputTransparent, kept by UpdateInputTransparent and read on every touch
        /// by OnTouchEvent.
        /// </summary>
        bool _inputTransparent;

        /// <summary>
        /// Null until the first element is assigned; UpdateTextColor checks for null and does
        /// nothing until then.
        /// </summary>
        Lazy<TextColorSwitcher> _textColorSwitcher;

        AutomationPropertiesProvider _automationPropertiesProvider;
        VisualElementTracker _tracker;
        VisualElementRenderer _visualElementRenderer;
        /// <summary>
        /// The drawable output by SetTextAndIcon in UpdateText; each rebuild replaces the
        /// reference, and UpdateBitmapIconColor tints whatever it currently holds.
        /// </summary>
        global::Android.Graphics.Drawables.Drawable _iconDrawable;

        /// <summary>
        /// Initialize sets up the helpers and the native defaults before BackgroundManager attaches
        /// to this view.
        /// </summary>
        public LabelWithIconRenderer(global::Android.Content.Context context) : base(context)
        {
            Initialize();
            BackgroundManager.Init(this);
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LabelWithIconRenderer() : base(Forms.Context)
        {
            Initialize();
            BackgroundManager.Init(this);
        }

        /// <summary>
        /// The element is IconAndLabel and the control is the renderer itself, because this
        /// renderer draws directly with no wrapped child view.
        /// </summary>
        protected Extended.IconAndTextControl Element => IconAndLabel;
        protected FormsTextView Control => this;
        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        /// <summary>
        /// Null because the renderer is a single text view with no container.
        /// </summary>
        global::Android.Views.ViewGroup IVisualElementRenderer.ViewGroup => null;

        VisualElementTracker IVisualElementRenderer.Tracker => _tracker;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

        Extended.IconAndTextControl IconAndLabel { get; set; }

        AView ITabStop.TabStop => this;

        /// <summary>
        /// Initialize registers this renderer as the focus listener; the native focus state is
        /// pushed into the element's read-only IsFocused through SetValueFromRenderer.
        /// </summary>
        void AView.IOnFocusChangeListener.OnFocusChange(AView v, bool hasFocus)
        {
            ((IElementController)IconAndLabel).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, hasFocus);
        }

        /// <summary>
        /// Measures with the raw constraints Forms passes in. If the measured size changed, a
        /// layout request may be issued; if not, ForceLayout only marks the view so the next layout
        /// pass reaches it. For example, a view measured 200x40 before and after takes the
        /// ForceLayout branch.
        /// </summary>
        SizeRequest IVisualElementRenderer.GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            var oldHeight = MeasuredHeight;
            var oldWidth = MeasuredWidth;

            Measure(widthConstraint, heightConstraint);

            if (oldHeight != MeasuredHeight || oldWidth != MeasuredWidth)
            {
                this.MaybeRequestLayout();
            }
            else
            {
                ForceLayout();
            }

            // The forms side is based on a textview that can expand form zero width and height
            // and this matches that behavior
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), Size.Zero);
        }

        /// <summary>
        /// Rejects a null element or one that is not an IconAndTextControl, then stores the new
        /// element before raising OnElementChanged, so handlers and the Update methods read the new
        /// one.
        /// </summary>
        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!(element is Xamarin.Forms.Extended.IconAndTextControl))
            {
                throw new ArgumentException($"{nameof(element)} must be of type {nameof(IconAndLabel)}");
            }

            var oldElement = IconAndLabel;
            IconAndLabel = (Xamarin.Forms.Extended.IconAndTextControl)element;

            Internals.Performance.Start(out var reference);

            // The cast leaves OldElement null on the first assignment, so no handler is unhooked
            // then.
            OnElementChanged(new ElementChangedEventArgs<Xamarin.Forms.Extended.IconAndTextControl>(oldElement as Xamarin.Forms.Extended.IconAndTextControl, IconAndLabel));

            SendVisualElementInitialized(element, this);

            Internals.Performance.Stop(reference);
        }

        /// <summary>
        /// After the first call _defaultLabelFor is never null, so a null id falls back to the
        /// captured value and the int cast has a value to convert.
        /// </summary>
        void IVisualElementRenderer.SetLabelFor(int? id)
        {
            if (_defaultLabelFor == null)
            {
                _defaultLabelFor = AndroidX.Core.View.ViewCompat.GetLabelFor(this);
            }

            AndroidX.Core.View.ViewCompat.SetLabelFor(this, (int)(id ?? _defaultLabelFor));
        }

        void IVisualElementRenderer.UpdateLayout() => _tracker?.UpdateLayout();

        void IViewRenderer.MeasureExactly()
        {
            ViewRenderer.MeasureExactly(this, Element, Context);
        }

        /// <summary>
        /// The flag makes a second Dispose return at once, without reaching the base class again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (disposing)
            {
                OnFocusChangeListener = null;

                // The handler is removed first, so a property change during teardown cannot reach
                // an Update method.
                if (Element != null)
                {
                    Element.PropertyChanged -= OnElementPropertyChanged;
                }

                _automationPropertiesProvider?.Dispose();

                _tracker?.Dispose();
                _visualElementRenderer?.Dispose();

                BackgroundManager.Dispose(this);

                // The renderer property is cleared only while it still points at this renderer, so
                // a renderer that has replaced this one stays attached.
                if (Element != null)
                {
                    if (Platform.GetRenderer(Element) == (IVisualElementRenderer)this)
                    {
                        Element.ClearValue(Platform.RendererProperty);
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        public override bool OnTouchEvent(global::Android.Views.MotionEvent e)
        {
            // Returning false leaves the touch unconsumed, so it passes on when the view is
            // disabled or input transparent.
            if (!Enabled || _inputTransparent && Enabled)
            {
                return false;
            }

            return base.OnTouchEvent(e);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Extended.IconAndTextControl> e)
        {
            // Listeners hear of the change before the new element's values have been applied to
            // the view.
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));

            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            if (e.NewElement != null)
            {
                // A disposed renderer still raises the event and unhooks the old element, but sets
                // up nothing for the new one.
                if (!_isDisposed)
                {
                    this.EnsureId();

                    if (_tracker == null)
                    {
                        SetTracker(new VisualElementTracker(this));
                    }

                    e.NewElement.PropertyChanged += OnElementPropertyChanged;

                    // The switcher is created once and keeps the view's original TextColors, so
                    // clearing the element's text colour falls back to the native default; until
                    // this runs, UpdateTextColor does nothing.
                    if (_textColorSwitcher == null)
                    {
                        _textColorSwitcher = new Lazy<TextColorSwitcher>(() => new TextColorSwitcher(TextColors, true));
                    }

                    // Colour is applied before UpdateText, and UpdateText tints the drawable it
                    // has just built, so the icon matches the text colour.
                    UpdatePadding();
                    UpdateGravity();
                    UpdateTextDecorations();
                    UpdateTextColor();

                    UpdateInputTransparent();
                    UpdateText();

                    ElevationHelper.SetElevation(this, e.NewElement);
                }
            }
        }

        /// <summary>
        /// Each property that changes the combined text and icon goes to UpdateText, which rebuilds
        /// both. ElementPropertyChanged is raised afterwards for every property, whether or not a
        /// branch handled it.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.TextColorProperty.PropertyName)
            {
                UpdateTextColor();
            }
            else if (e.PropertyName == VisualElement.InputTransparentProperty.PropertyName)
            {
                UpdateInputTransparent();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.HorizontalContentAlignmentProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.VerticalContentAlignmentProperty.PropertyName)
            {
                UpdateGravity();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.TextProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.IconProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.IconSizeProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.IconPositionProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.IconSpacingProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.FontFamilyProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.FontSizeProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.FontStyleProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.FontWeightProperty.PropertyName)
            {
                UpdateText();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.ShowIconAsMonochromeProperty.PropertyName)
            {
                // Toggling monochrome only re-tints the current drawable, with no rebuild of the
                // text.
                UpdateBitmapIconColor();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.IconAndTextControl.TextDecorationsProperty.PropertyName)
            {
                UpdateTextDecorations();
            }


            ElementPropertyChanged?.Invoke(this, e);
        }

        private void SetTracker(VisualElementTracker tracker)
        {
            _tracker = tracker;
        }

        internal void OnNativeFocusChanged(bool hasFocus)
        {
        }

        internal void SendVisualElementInitialized(VisualElement element, AView nativeView) => Forms.SendViewInitialized(element, nativeView);

        /// <summary>
        /// Called by both constructors. Tag points back to the renderer, and the focus listener is
        /// this object, which feeds IOnFocusChangeListener.OnFocusChange. Long text is cut with an
        /// ellipsis at the end, and both scroll bars are off.
        /// </summary>
        void Initialize()
        {
            this._automationPropertiesProvider = new AutomationPropertiesProvider(this);
            this._visualElementRenderer = new VisualElementRenderer(this);

            SoundEffectsEnabled = false;

            OnFocusChangeListener = this;
            Tag = this;

            Ellipsize = ATextUtils.TruncateAt.End;
            VerticalScrollBarEnabled = false;
            HorizontalScrollBarEnabled = false;
        }

        /// <summary>
        /// Combines the horizontal and vertical alignment flags into a single Gravity value.
        /// </summary>
        void UpdateGravity()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            ((global::Android.Widget.TextView)Control).Gravity = Element.HorizontalContentAlignment.ToHorizontalGravityFlags() | Element.VerticalContentAlignment.ToVerticalGravityFlags();
        }

        void UpdatePadding()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // A default thickness is zero on every side, so padding is set to zero without any
            // unit conversion.
            if (Element.Padding == default)
            {
                Control.SetPadding(0, 0, 0, 0);
                return;
            }

            // Each side is converted to pixels and truncated by the int cast; for example, 8,4,8,4
            // at a density of 2 gives 16,8,16,8.
            Control.SetPadding(
                    (int)Context.ToPixels(Element.Padding.Left),
                    (int)Context.ToPixels(Element.Padding.Top),
                    (int)Context.ToPixels(Element.Padding.Right),
                    (int)Context.ToPixels(Element.Padding.Bottom));
        }

        private void UpdateText()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // Sets the text and the icon together and writes the new drawable into _iconDrawable,
            // which the next line tints.
            this.SetTextAndIcon(Element, Element.Text, Element.Icon, false, out _iconDrawable);

            UpdateBitmapIconColor();
        }

        private void UpdateTextDecorations()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // An unset property leaves the current paint flags alone, so decorations from the
            // native style are kept.
            if (!Element.IsSet(IconAndTextControl.TextDecorationsProperty))
            {
                return;
            }

            var textDecorations = Element.TextDecorations;

            // Each decoration is set or cleared on its own; for example, Underline alone clears
            // strike-through and sets underline.
            if ((textDecorations & TextDecorations.Strikethrough) == 0)
            {
                PaintFlags = PaintFlags & ~APaint.StrikeThruText;
            }
            else
            {
                PaintFlags |= APaint.StrikeThruText;
            }

            if ((textDecorations & TextDecorations.Underline) == 0)
            {
                PaintFlags = PaintFlags & ~APaint.UnderlineText;
            }
            else
            {
                PaintFlags |= APaint.UnderlineText;
            }
        }

        void UpdateInputTransparent()
        {
            if (Element == null || _isDisposed)
            {
                return;
            }

            // Only the flag is stored here; touches are filtered later in OnTouchEvent.
            _inputTransparent = Element.InputTransparent;
        }

        void UpdateTextColor()
        {
            if (Element == null || _isDisposed || _textColorSwitcher == null)
            {
                return;
            }

            // Reading Value creates the switcher on first use. The icon is then re-tinted so that
            // a monochrome icon follows the new text colour.
            _textColorSwitcher.Value.UpdateTextColor(this, IconAndLabel.TextColor);

            UpdateBitmapIconColor();
        }

        /// <summary>
        /// Does nothing when there is no drawable. SrcAtop paints the text colour over the icon's
        /// opaque pixels and keeps its shape. Clearing the filter brings back the drawable's own
        /// colours.
        /// </summary>
        void UpdateBitmapIconColor()
        {
            if (_iconDrawable != null)
            {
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
