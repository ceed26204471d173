/*
 * A checkbox whose checked state follows the activated state that Android dispatches to it. When a
 * containing view pushes its activated state down, the box checks or unchecks to match.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class CollectionViewCheckBox : AppCompatCheckBox
    {
        public CollectionViewCheckBox(Context context) : base(context)
        {
        }

        [System.Obsolete]
        protected CollectionViewCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        [System.Obsolete]
        public CollectionViewCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        [System.Obsolete]
        public CollectionViewCheckBox(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Does nothing; it is kept only so existing callers still compile.
        /// </summary>
        [System.Obsolete]
        public void SkipNextInvalidate()
        {
        }

        /// <summary>
        /// The base call runs first so the activated state is recorded. Checked is then set to the
        /// same value, so activation and check state never diverge.
        /// </summary>
        protected override void DispatchSetActivated(bool activated)
        {
            base.DispatchSetActivated(activated);
            Checked = activated;
        }
    }
}
