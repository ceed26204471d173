/*
 * Translates raw Android touch and click events into press, release, cancel and click
 * notifications on an extended button controller. A null controller means the events are simply
 * ignored.
 */
using Android.Views;
using Xamarin.Forms.Extended;

namespace Xamarin.Forms.Platform.Android
{
    public static class ExtendedButtonElementManager
    {
        public static bool OnTouch(VisualElement element, IExtendedButtonController buttonController, global::Android.Views.View v, MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    buttonController?.SendPressed();
                    break;
                case MotionEventActions.Up:
                    buttonController?.SendReleased();
                    break;
                case MotionEventActions.Cancel:
                    buttonController?.SendCanceled();
                    break;
            }
            
            // Returning false leaves the event unconsumed, so the view's own touch handling,
            // including the click detection that leads to OnClick, still runs.
            return false;
        }

        public static void OnClick(VisualElement element, IExtendedButtonController buttonController, global::Android.Views.View v)
        {
            buttonController?.SendClicked();
        }
    }
}
