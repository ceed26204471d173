/*
 * Renders a ContentButton as a clickable Android view that carries the theme's selectable-item
 * highlight. The constructor resolves the highlight drawable from the current theme and installs
 * it. It also subscribes a click handler that forwards each tap to the element.
 */
using System.ComponentModel;
using Android.Content;
using global::Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Xamarin.Forms.Extended;

namespace Xamarin.Forms.Platform.Android
{
    class ContentButtonRenderer : VisualElementRenderer<ContentButton>
    {
        public ContentButtonRenderer(Context context) : base(context)
        {
            AutoPackage = true;

            var drawable = GetSelectableItemDrawable();

            // Setting Foreground on a plain View is only available from Marshmallow on. Older
            // versions place the highlight in the background instead.
            if (Forms.IsMarshmallowOrNewer)
            {
                Foreground = drawable;
            }
            else
            {
                Background = drawable;
            }

            // The handler is attached once, in the constructor. It reads Element when a click
            // happens, so it always targets the element that is current at that moment.
            Click += OnClick;
        }

        void OnClick(object sender, System.EventArgs e)
        {
            Element.SendClicked();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ContentButton> e)
        {
            base.OnElementChanged(e);

            // These are re-applied on every element change, so a newly assigned element is also
            // clickable and plays the click sound.
            SoundEffectsEnabled = true;
            Clickable = true;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// The themed attribute is resolved with resolveRefs true, so outValue holds the final
        /// drawable resource id. That id is then loaded through ContextCompat for the renderer's
        /// context.
        /// </summary>
        Drawable GetSelectableItemDrawable()
        {
            using (var outValue = new global::Android.Util.TypedValue())
            {
                var context = Context;
                
                context.Theme.ResolveAttribute(global::Android.Resource.Attribute.SelectableItemBackground, outValue, true);

                return ContextCompat.GetDrawable(context, outValue.ResourceId);
            }
        }
    }
}
