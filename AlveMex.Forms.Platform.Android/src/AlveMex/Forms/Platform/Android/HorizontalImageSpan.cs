using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;

namespace AlveMex.Forms.Platform.Android
{
    internal class HorizontalImageSpan : ReplacementSpan
    {
        #region "Fields"
        private readonly Drawable? _drawable;
        private readonly int _leftPadding;
        private readonly int _rightPadding;
        private int _drawableHeight;
        private int _drawableWidth;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Initializes a new instance of the ImageSpan class.
        /// </summary>
        /// <param name="drawable">The drawable that should be shown as a span.</param>
        /// <param name="leftPadding">The space to left of image in derived text view.</param>
        /// <param name="rightPadding">The space to right of image in derived text view.</param>
        public HorizontalImageSpan(Drawable? drawable, int leftPadding, int rightPadding)
        {
            _drawable = drawable;
            _leftPadding = leftPadding;
            _rightPadding = rightPadding;
        }
        #endregion

        #region "Override methods"
        /// <summary>
        ///  Implements <see cref="ReplacementSpan.Draw(Canvas, Java.Lang.ICharSequence, int, int, float, int, int, int, Paint)"/>
        /// </summary>
        public override void Draw(Canvas? canvas, Java.Lang.ICharSequence? text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            var fontHeight = paint.Ascent() + paint.Descent();
            // A positive value raises the image. Half the difference between the drawable height
            // and the (negative) ascent plus descent sum puts the image's middle near the text's
            // middle.
            var vOffset = (_drawableHeight - fontHeight) / 2;
            canvas?.Save();
            // The canvas origin moves to the span start plus the left padding, so the drawable's
            // bounds are taken from there.
            canvas?.Translate(x + _leftPadding, y - vOffset);
            _drawable?.Draw(canvas!);
            // Restore undoes the translate, leaving the canvas unchanged for the text drawn after
            // this span.
            canvas?.Restore();
        }

        /// <summary>
        ///  Implements <see cref="ReplacementSpan.GetSize(Paint, Java.Lang.ICharSequence, int, int, Paint.FontMetricsInt)"/>
        /// </summary>
        public override int GetSize(Paint paint, Java.Lang.ICharSequence? text, int start, int end, Paint.FontMetricsInt? fontMetrics)
        {
            // Sizes are read from the drawable's bounds on every layout pass, so Draw uses the
            // height from the last measurement. A null drawable gives a width of 0, leaving only
            // the padding.
            UpdateSize();
            return _drawableWidth + _leftPadding + _rightPadding;
        }

        /// <summary>
        /// Update the size of the image.
        /// </summary>
        private void UpdateSize()
        {
            _drawableHeight = _drawable?.Bounds.Height() ?? 0;
            _drawableWidth = _drawable?.Bounds.Width() ?? 0;
        }
        #endregion
    }
}
