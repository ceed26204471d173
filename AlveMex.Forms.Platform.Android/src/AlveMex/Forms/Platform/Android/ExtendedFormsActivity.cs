/*
 * Base activity that initialises Xamarin.Forms and the file picker and owns one indeterminate
 * progress spinner. OnCreate builds the spinner, LoadExtraViews adds it centred over the content
 * frame, and UpdateProgressBarVisibility shows or hides it. The spinner therefore exists only
 * after OnCreate and appears on screen only after LoadExtraViews.
 */
using Android.OS;
using Google.Android.Material.ProgressIndicator;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
    public class ExtendedFormsActivity : FormsAppCompatActivity
    {
        private global::Android.Widget.ProgressBar _progressBar;
        public global::Android.Widget.ProgressBar ProgressBar => _progressBar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            FormsAppCompatActivity.ToolbarResource = 0;

            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            CrossFilePicker.Init(new FilePickerImplementation());

            // Lollipop and newer use the platform ProgressBar. Older versions get a Material
            // indicator with size 64 and track thickness 6, converted to pixels.
            if (Xamarin.Forms.Forms.IsLollipopOrNewer)
            {
                _progressBar = new global::Android.Widget.ProgressBar(this);
            }
            else
            {
                _progressBar = new CircularProgressIndicator(this) { IndicatorSize = (int)this.ToPixels(64), TrackThickness = (int)this.ToPixels(6) };
            }

            _progressBar.Indeterminate = true;
            _progressBar.IndeterminateDrawable.SetColorFilter(global::Android.Graphics.Color.ParseColor("#FF0072C6"), FilterMode.SrcIn);
        }

        /// <summary>
        /// Adds a 76-unit square centred in the content frame, which requires OnCreate to have
        /// created the spinner first.
        /// </summary>
        public void LoadExtraViews()
        {
            (FindViewById(global::Android.Resource.Id.Content) as global::Android.Widget.FrameLayout).AddView(_progressBar, new global::Android.Widget.FrameLayout.LayoutParams((int)this.ToPixels(76), (int)this.ToPixels(76)) { Gravity = global::Android.Views.GravityFlags.Center });
        }

        public void UpdateProgressBarVisibility(bool isBusy)
        {
            if (_progressBar != null)
            {
                if (isBusy)
                {
                    _progressBar.Visibility = global::Android.Views.ViewStates.Visible;
                }
                else
                {
                    // Gone rather than Invisible, so the hidden spinner takes no layout space.
                    _progressBar.Visibility = global::Android.Views.ViewStates.Gone;
                }
            }
        }
    }
}
