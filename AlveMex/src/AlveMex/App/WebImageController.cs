/*
 * Adapts the media element controller to still web images. Playback restarts whenever the source
 * changes, and on resume it follows the same rule as on load. The refresh rate depends only on the
 * auto refresh settings, and the codec is always JPEG.
 */
using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using AlveMex.Communication;
using AlveMex.Data;
using Xamarin.Forms;

namespace AlveMex.App
{
    class WebImageController : MediaElementController
    {
        public bool AutoRefresh { get; set; }

        public int AutoRefreshInterval { get; set; }

        protected override bool AutoPlayOnSourceChanges => true;

        protected override bool AutoPlayOnResuming => AutoPlayOnLoaded;

        protected override bool AutoPlayOnLoaded
        {
            get
            {
                if (AutoRefresh)
                {
                    // Auto refresh on load
                    return true;
                }

                // Plays on load when auto refresh is on, or when the view is a web image view with
                // no image set yet; any other view type yields false.
                WebImageView imageView = MediaElementView as WebImageView;
                return (imageView != null && !imageView.IsImageSet);
            }
        }

        protected override int GetOverrideRefreshRate(int refreshRate)
        {
            // The incoming rate is ignored: -1 when auto refresh is off, otherwise the configured
            // interval.
            if (!AutoRefresh)
                return -1;

            return AutoRefreshInterval;
        }

        protected override IPCameraCodec GetOverrideCodec(IPCameraCodec codec)
        {
            return IPCameraCodec.JPEG;
        }
    }
}
