using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using System;

namespace AlveMex.Forms.Platform.Android
{
    /// <summary>
    /// Custom typeface span.
    /// </summary>
    class CustomTypefaceSpan : MetricAffectingSpan
    {
        /// <summary>
        /// The typeface.
        /// </summary>
        public Typeface? Typeface { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlveMex.Forms.Platform.Android.CustomTypefaceSpan"/> class.
        /// </summary>
        /// <param name="typeface">Typeface.</param>
        public CustomTypefaceSpan(Typeface? typeface)
        {
            // A null typeface is rejected here, so the null check in UpdateTypeface never fails
            // for instances built through this constructor.
            Typeface = typeface ?? throw new ArgumentNullException(nameof(typeface));
        }

        /// <summary>
        /// Updates the draw state.
        /// </summary>
        /// <param name="tp">text paint</param>
        public override void UpdateDrawState(TextPaint? tp)
        {
            // Draw and measure states both get the same typeface, so the measured width of the
            // text matches the width that is drawn.
            UpdateTypeface(tp);
        }

        /// <summary>
        /// Updates the measure state.
        /// </summary>
        /// <param name="textPaint">text paint</param>
        public override void UpdateMeasureState(TextPaint textPaint)
        {
            UpdateTypeface(textPaint);
        }

        /// <summary>
        /// Updates the typeface.
        /// </summary>
        /// <param name="paint">Paint.</param>
        void UpdateTypeface(Paint paint)
        {
            // Only the typeface is changed; the paint's size, color and other settings stay as the
            // surrounding text set them.
            if (Typeface != null)
                paint.SetTypeface(Typeface);
        }
    }
}
