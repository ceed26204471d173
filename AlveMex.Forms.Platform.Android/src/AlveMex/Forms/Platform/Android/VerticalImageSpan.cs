/*
 * Draws a drawable inline in text in place of a character run, aligned either to the font's
 * descent or to the baseline. GetSize reads the drawable's bounds, returns their width and widens
 * the line's font metrics so the image fits. Draw then moves the canvas to the image's top edge.
 * Draw reuses the height stored by GetSize, so the layout's GetSize call must come first.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;

namespace AlveMex.Forms.Platform.Android
{
    internal class VerticalImageSpan : ReplacementSpan
    {
        #region "Fields"
        /// <summary>
        /// Both sizes come from the drawable's bounds on every GetSize call, never from its
        /// intrinsic size.
        /// </summary>
        private int _drawableWidth;
        private int _drawableHeight;
        private readonly Drawable? _drawable;
        private readonly SpanAlign _verticalAlignment;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Initializes a new instance of the ImageSpan class.
        /// </summary>
        /// <param name="drawable">The drawable that should be shown as a span.</param>
        /// <param name="verticalAlignment">The vertical alignment of the image.</param>
        public VerticalImageSpan(Drawable? drawable, SpanAlign verticalAlignment)
        {
            _drawable = drawable;
            _verticalAlignment = verticalAlignment;
        }
        #endregion

        #region "Override methods"
        /// <summary>
        ///  Implements <see cref="ReplacementSpan.Draw(Canvas, Java.Lang.ICharSequence, int, int, float, int, int, int, Paint)"/>
        /// </summary>
        public override void Draw(Canvas? canvas, Java.Lang.ICharSequence? text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
            // The offset is negative, so the canvas origin moves up to where the image's top edge
            // should sit.
            var transY = y + GetOffsetAboveBaseline(paint);
            canvas?.Save();
            canvas?.Translate(x, transY);
            _drawable?.Draw(canvas!);
            canvas?.Restore();
        }

        /// <summary>
        ///  Implements <see cref="ReplacementSpan.GetSize(Paint, Java.Lang.ICharSequence, int, int, Paint.FontMetricsInt)"/>
        /// </summary>
        public override int GetSize(Paint paint, Java.Lang.ICharSequence? text, int start, int end, Paint.FontMetricsInt? fontMetrics)
        {
            UpdateSize();
            if (fontMetrics != null)
            {
                var offsetAboveBaseline = GetOffsetAboveBaseline(paint);
                // Despite its name, this is the image's bottom edge relative to the baseline. With
                // Bottom alignment, descent 5 and height 20, the offset is -15 and this is 5.
                var imageCenterBelowBaseline = _drawableHeight + offsetAboveBaseline;

                // Metrics above the baseline are negative, so they only move further up. A font
                // taller than the image keeps its own values.
                if (offsetAboveBaseline < fontMetrics.Ascent)
                    fontMetrics.Ascent = offsetAboveBaseline;

                if (offsetAboveBaseline < fontMetrics.Top)
                    fontMetrics.Top = offsetAboveBaseline;

                if (imageCenterBelowBaseline > fontMetrics.Descent)
                    fontMetrics.Descent = imageCenterBelowBaseline;

                if (imageCenterBelowBaseline > fontMetrics.Bottom)
                    fontMetrics.Bottom = imageCenterBelowBaseline;
            }
            // Unlike the horizontal spans, no padding is added to the width.
            return _drawableWidth;
        }
        #endregion

        #region "Methods"

        private int GetOffsetAboveBaseline(Paint paint)
        {
            switch (_verticalAlignment)
            {
                case SpanAlign.Bottom:
                    // Puts the image's bottom on the font's descent line.
                    return (int)paint.Descent() - _drawableHeight;
                case SpanAlign.Baseline:
                    // Puts the image's bottom on the baseline.
                    return -_drawableHeight;
                default:
                    // Any other SpanAlign value fails in both GetSize and Draw.
                    throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Update the size of the image.
        /// </summary>
        private void UpdateSize()
        {
            var bounds = _drawable!.Bounds;
            _drawableWidth = bounds.Width();
            _drawableHeight = bounds.Height();
        }
        #endregion
    }
}
