/*
 * Renders a hyperlink-style label: after the base label setup, the text view gets the theme accent
 * link color and becomes clickable. The underline flag is OR-ed into the existing paint flags, so
 * flags already set are kept.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
    public class HyperlinkButtonRenderer : LabelRenderer
    {
        public HyperlinkButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetLinkTextColor(Theme.AccentColor.ToAndroid());
                Control.PaintFlags = Control.PaintFlags | PaintFlags.UnderlineText;
                Control.Clickable = true;
            }
        }
    }
}
