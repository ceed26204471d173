using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace AlveMex.Forms.Platform.Android
{
    /// <summary>
    /// Font icon span.
    /// </summary>
    class HorizontalFontIconSpan : ReplacementSpan
    {
        /// <summary>
        /// The typeface.
        /// </summary>
        readonly Typeface? _typeface;

        /// <summary>
        /// The glyph.
        /// </summary>
        readonly string? _glyph;

        /// <summary>
        /// The size of the text.
        /// </summary>
        readonly int _textSize;

        /// <summary>
        /// The left padding.
        /// </summary>
        readonly int _leftPadding;

        /// <summary>
        /// The right padding.
        /// </summary>
        readonly int _rightPadding;

        /// <summary>
        /// The offset.
        /// </summary>
        float _cachedOffset;

        /// <summary>
        /// The sum of ascent and descent.
        /// </summary>
        float _cachedAscentDescentSum;

        /// <summary>
        /// The measurement.
        /// </summary>
        float _cachedMeasurement;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:AlveMex.Forms.Platform.Android.HorizontalFontIconSpan"/> class.
        /// </summary>
        public HorizontalFontIconSpan(Typeface? typeface, string? glyph, int textSize, int leftPadding, int rightPadding)
        {
            _typeface = typeface;
            _textSize = textSize;
            _glyph = glyph;
            _leftPadding = leftPadding;
            _rightPadding = rightPadding;
        }

        /// <summary>
        /// Draw the specified canvas, text, start, end, x, top, y, bottom and paint.
        /// </summary>
        /// <returns>The draw.</returns>
        /// <param name="canvas">Canvas.</param>
        /// <param name="text">Text.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="top">Top.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="bottom">Bottom.</param>
        /// <param name="paint">Paint.</param>
        public override void Draw(Canvas? canvas, Java.Lang.ICharSequence? text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            // The paint may still hold the text's typeface and size, so the icon settings are
            // applied again before drawing.
            UpdatePaint(paint);
            canvas?.DrawText(_glyph!, x + _leftPadding, y - _cachedOffset, paint);
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <returns>The size.</returns>
        /// <param name="paint">Paint.</param>
        /// <param name="text">Text.</param>
        /// <param name="start">Start.</param>
        /// <param name="end">End.</param>
        /// <param name="fm">Fm.</param>
        public override int GetSize(Paint paint, Java.Lang.ICharSequence? text, int start, int end, Paint.FontMetricsInt? fm)
        {

            float ascentDescent = paint.Ascent() + paint.Descent();

            // The offset is recomputed only when the incoming paint's metrics change. Before
            // UpdatePaint runs, those metrics describe the surrounding text, which is why they are
            // read first.
            if (ascentDescent != _cachedAscentDescentSum)
            {
                _cachedAscentDescentSum = ascentDescent;
                // UpdatePaint changes the shared paint, so the ascent and descent read after it
                // belong to the icon, not to the text.
                UpdatePaint(paint);
                //Tweaked offset so that the icon will be aligned with text vertically
                _cachedOffset = (paint.Ascent() + paint.Descent() - _cachedAscentDescentSum) / 2;

                // The width is fixed to the text size instead of the measured glyph, so the span
                // keeps the same size whatever glyph it holds.
                _cachedMeasurement = _textSize; //Fixes the issue where icon might cause height to fluctuate.
            }
            // The padding sits outside the cached width. Draw shifts the glyph right by the left
            // padding to match.
            return (int)(_cachedMeasurement + _leftPadding + _rightPadding);
        }

        /// <summary>
        /// Updates the paint.
        /// </summary>
        /// <param name="textPaint">Text paint.</param>
        void UpdatePaint(Paint textPaint)
        {
            textPaint.SetTypeface(_typeface);
            textPaint.TextSize = _textSize;
        }
    }
}
