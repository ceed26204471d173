/*
 * Renders an ExtendedSlider with an AppCompatSeekBar. The slider's double range is mapped onto a
 * fixed integer progress from 0 to 1000. The renderer is its own seek-bar listener. A tracking
 * flag, set only during a user drag, makes sure that only drag-driven progress is written back to
 * the element, while element value changes are pushed into the bar. It also applies a foreground
 * tint and a custom thumb bitmap sized by ThumbSize. Horizontal orientation is produced by
 * rotating the bar 270 degrees and laying it out with width and height swapped.
 * FormsAppCompatSeekBar limits the pressed state to touches that start on the bar.
 */
using System;
using System.ComponentModel;
using Android.Content;
using global::Android.Graphics;
using global::Android.Graphics.Drawables;
using global::Android.Runtime;
using global::Android.Views;
using global::Android.Widget;
using AndroidX.AppCompat.Widget;
using AlveMex.Forms.Platform.Android;
using Xamarin.Forms.Extended;
using SeekBar = Android.Widget.SeekBar;

namespace Xamarin.Forms.Platform.Android
{
    public class ExtendedSliderRenderer : ViewRenderer<ExtendedSlider, AppCompatSeekBar>, SeekBar.IOnSeekBarChangeListener
    {
        public ExtendedSliderRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use SliderRenderer(Context) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExtendedSliderRenderer()
        {
            AutoPackage = false;
        }

        /// <summary>
        /// This is the thumb the seek bar was created with. It is restored whenever the element's
        /// thumb does not resolve to a bitmap.
        /// </summary>
        Drawable defaultthumb;
        /// <summary>
        /// Cached range used by the Value conversion. It is refreshed from the element's Minimum
        /// and Maximum properties.
        /// </summary>
        double _max;
        double _min;
        /// <summary>
        /// True only between OnStartTrackingTouch and OnStopTrackingTouch, so progress changes made
        /// from code are not echoed back to the element.
        /// </summary>
        bool _isTrackingChange;

        /// <summary>
        /// Converts between the element value and progress on a scale of 0 to 1000. With min 0 and
        /// max 50, progress 250 gives 0 + 50*0.25 = 12.5, and setting 12.5 gives (12.5/50)*1000 =
        /// 250. The setter truncates, so the resolution is one thousandth of the range.
        /// </summary>
        double Value
        {
            get { return _min + (_max - _min) * (Control.Progress / 1000.0); }
            set { Control.Progress = (int) (((value - _min) / (_max - _min)) * 1000); }
        }

        #region IOnSeekBarChangeListener

        /// <summary>
        /// While the user drags, each progress step writes the converted Value to the element and
        /// then raises its value-changed event.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            if (_isTrackingChange)
                ((IElementController) Element).SetValueFromRenderer(Slider.ValueProperty, Value);

            if (_isTrackingChange)
                Element.SendValueChangedByRenderer();
        }

        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
            _isTrackingChange = true;

            ((ISliderController) Element)?.SendDragStarted();
        }

        /// <summary>
        /// Clearing the flag first means later progress updates made from code are ignored. A final
        /// value-changed event is still sent after drag-completed.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
            _isTrackingChange = false;

            ((ISliderController) Element)?.SendDragCompleted();

            Element.SendValueChangedByRenderer();
        }

        #endregion

        protected override AppCompatSeekBar CreateNativeControl()
        {
            return new FormsAppCompatSeekBar(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedSlider> e)
        {
            base.OnElementChanged(e);

            // One-time setup for the native bar: 7 units of vertical padding, Max set to 1000 to
            // match the Value scale, this renderer as listener, and the original thumb saved.
            if (e.OldElement == null)
            {
                var seekBar = CreateNativeControl();
                SetNativeControl(seekBar);
                seekBar.SetPadding(seekBar.PaddingLeft, (int) Context.ToPixels(7), seekBar.PaddingRight,
                    (int) Context.ToPixels(7));
                seekBar.Max = 1000;
                seekBar.SetOnSeekBarChangeListener(this);
                defaultthumb = seekBar.Thumb;
            }

            UpdateOrientation();

            Slider model = e.NewElement;
            if (model == null)
                return;

            _min = model.Minimum;
            _max = model.Maximum;
            // _min and _max must be set before Value, because the setter divides by the range.
            Value = model.Value;
            UpdateForegroundColor();
            UpdateThumbImage();
        }

        void UpdateForegroundColor()
        {
            if (Control != null && Element != null)
            {
                // The foreground colour tints the progress track. It tints the thumb only when no
                // custom thumb is set, so a custom thumb image keeps its own colours.
                var colorFilter = Element.ForegroundColor.ToAndroid();
                
                Control.ProgressDrawable.SetColorFilter(colorFilter, FilterMode.SrcIn);

                if (Element.Thumb == null)
                {
                    Control.Thumb.SetColorFilter(colorFilter, FilterMode.SrcIn);
                }
            }
        }
        
        SeekBar NativeSeekbar => Control;

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var slider = Element;

            if (e.PropertyName == Slider.MaximumProperty.PropertyName)
            {
                _max = slider.Maximum;
            }

            else if (e.PropertyName == Slider.MinimumProperty.PropertyName)
            {
                _min = slider.Minimum;
            }

            else if (e.PropertyName == Slider.ValueProperty.PropertyName)
            {
                // The comparison skips rewriting progress when the element value already matches.
                // This happens when the change came from the bar itself, so truncation cannot
                // shift the thumb.
                if (Value != slider.Value)
                    Value = slider.Value;
            }

            else if (e.PropertyName == ExtendedSlider.OrientationProperty.PropertyName)
            {
                UpdateOrientation();
            }
            else if (e.PropertyName == ExtendedSlider.ForegroundColorProperty.PropertyName)
            {
                UpdateForegroundColor();
            }
            else if (e.PropertyName == Slider.ThumbImageSourceProperty.PropertyName)
            {
                UpdateThumbImage();
            }
        }

        void UpdateOrientation()
        {
            if (Element == null || Control == null)
                return;

            // Horizontal applies a 270-degree rotation and the other orientation applies none.
            // OnLayout swaps the bar's width and height to match.
            if (Element.Orientation == SliderOrientation.Horizontal)
            {
                Control.Rotation = 270;
            }
            else
            {
                Control.Rotation = 0;
            }
        }

        /// <summary>
        /// A bitmap thumb is scaled so its height equals ThumbSize converted to pixels, keeping its
        /// aspect ratio. For a 100x50 bitmap with ThumbSize 16 at density 3, the target is 48 px
        /// and the width is 96, so both scales are 0.96. A ThumbSize of zero or less hides the
        /// thumb. Anything that is not a bitmap restores the default thumb.
        /// </summary>
        void UpdateThumbImage()
        {
            var thumb = ImageManager.GetDrawable(Element.Thumb);

            if (thumb is BitmapDrawable bitmapDrawable)
            {
                var thumbSize = Element.ThumbSize;

                if (thumbSize > 0)
                {
                    var b = bitmapDrawable.Bitmap;

                    int width = b.Width;
                    int height = b.Height;

                    var scale = width / (double) height;

                    var scaledSize = (int) Context.ToPixels(thumbSize);

                    float scaleWidth = (float) (int) (scale * scaledSize) / width;
                    float scaleHeight = (float) scaledSize / height;

                    var matrix = new global::Android.Graphics.Matrix();

                    matrix.PostScale(scaleWidth, scaleHeight);

                    // The extra 90 degrees, combined with the bar's 270-degree rotation, makes a
                    // full turn, so the thumb image appears upright.
                    if (Element.Orientation == SliderOrientation.Horizontal)
                        //rotate the Bitmap
                        matrix.PostRotate(90);

                    var resizedBitmap = Bitmap.CreateBitmap(b, 0, 0,
                        width, height, matrix, false);

                    // The bitmap density is set to the screen's density so the drawable is not
                    // scaled a second time when it is drawn.
                    resizedBitmap.Density = (int) (Context.Resources.DisplayMetrics.DensityDpi);

                    Control.SetThumb(new BitmapDrawable(Context.Resources, resizedBitmap));
                }
                else
                {
                    // Mutate gives the thumb its own drawable state, so setting alpha 0 hides only
                    // this bar's thumb.
                    Control.Thumb.Mutate().SetAlpha(0);
                }
            }
            else
            {
                Control.SetThumb(defaultthumb);
            }
        }

        /// <summary>
        /// In horizontal mode the bar is laid out with its width and height swapped, centred in the
        /// renderer's box, and then rotated about its centre. For l=0, t=0, r=300, b=40, the bar
        /// gets (130, -130, 170, 170), a 40x300 box centred at (150, 20). After rotation it covers
        /// the 300x40 area.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (Element != null && Element.Orientation == SliderOrientation.Horizontal)
            {
                if (Control == null)
                {
                    return;
                }

                AppCompatSeekBar view = Control;

                int width = r - l;
                int height = b - t;
                int x = width / 2;
                int y = (height - width) / 2;

                view.Layout(-(height / 2) + x, y, height / 2 + x, width + y);
            }
            else
            {
                base.OnLayout(changed, l, t, r, b);
            }
        }
    }

    /// <summary>
    /// Seek bar that accepts a pressed state only during a touch that began on it.
    /// DuplicateParentStateEnabled is off so it does not copy the parent's pressed state.
    /// </summary>
    class FormsAppCompatSeekBar : AppCompatSeekBar
    {
        bool isTouching = false;

        public FormsAppCompatSeekBar(Context context) : base(context)
        {
            DuplicateParentStateEnabled = false;
        }
        
        /// <summary>
        /// Down opens a touch so the following press is accepted. Up clears pressed before the base
        /// handling runs, which also ends the touch, so stray presses are ignored until the next
        /// Down.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    isTouching = true;
                    break;
                case MotionEventActions.Up:
                    Pressed = false;
                    break;
                case MotionEventActions.Cancel:
                    break;
                case MotionEventActions.Outside:
                    break;
                case MotionEventActions.Move:
                    break;
                default:
                    break;
            }

            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// The setter is ignored outside a touch. Setting false both unpresses the bar and closes
        /// the touch.
        /// </summary>
        public override bool Pressed
        {
            get => base.Pressed;
            set
            {
                if (isTouching)
                {
                    base.Pressed = value;
                    isTouching = value;
                }
            }
        }
    }
}
