/*
 * Android activity that serves as the IAlexaPopup for the AlexaHandler it creates, showing voice
 * prompt states and playing spoken replies. OnStart and OnStop start and stop that handler, so it
 * runs only while the activity is visible. The Show methods set the header text and switch between
 * the progress spinner and the voice level view with its button. Speak writes an audio stream to a
 * temp file, plays it with MediaPlayer, and finishes once playback completes or fails, cleaning up
 * either way.
 */
using Android.App;
using Android.Views.Animations;
using System;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using AlveMex.App;
using System.IO;
using Xamarin.Essentials;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Media;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.SpeechUtils
{
    /// <summary>
    /// Screen size and orientation changes are handled in place, so rotating does not recreate the
    /// activity and rerun OnCreate, which would build a new AlexaHandler.
    /// </summary>
    [Activity(Theme = "@style/AlexaActivityTheme",MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTask)]
    public class RecordAudioActivity : Activity, IAlexaPopup
    {
        AlexaHandler _alexaHandler;
        MediaPlayer _player;
        TextView _header;
        View _imageButton;
        ProgressBar _progressBar;
        View _voiceLevelView;

        public IAlexaRecorder CreateRecorder()
        {
            return new AlexaRecorder();
        }
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(AlveMex.Forms.Platform.Android.Resource.Layout.RecordAudioActivity);

            _voiceLevelView = FindViewById(AlveMex.Forms.Platform.Android.Resource.Id.FrameLayout1);
            _progressBar = FindViewById<ProgressBar>(AlveMex.Forms.Platform.Android.Resource.Id.progressbar);
            _imageButton = FindViewById(AlveMex.Forms.Platform.Android.Resource.Id.imageButton);

            _header = FindViewById<TextView>(AlveMex.Forms.Platform.Android.Resource.Id.header);

            AlveMex.Forms.Platform.Android.CustomDrawableExtensions.SetColorFilterSrcIn(_progressBar.IndeterminateDrawable, Android.Graphics.Color.ParseColor("#00c1e0"));

            // The handler is only created here and started in OnStart, so OnCreate must have run
            // before the first start.
            _alexaHandler = new AlexaHandler(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _alexaHandler.Start();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _alexaHandler.Stop();
        }
        public void ShowResponding()
        {
            _header.Text = "Responding";
        }

        public void ShowSpeakNow()
        {
            _header.Text = "Speak now";
            // Speak now hides the spinner and shows the level view and button; ShowWorking below
            // does the exact reverse.
            _progressBar.Visibility = ViewStates.Gone;
            _voiceLevelView.Visibility = ViewStates.Visible;
            _imageButton.Visibility = ViewStates.Visible;
        }

        public void ShowWorking()
        {
            _header.Text = "Working";
            _progressBar.Visibility = ViewStates.Visible;
            _voiceLevelView.Visibility = ViewStates.Gone;
            _imageButton.Visibility = ViewStates.Gone;
        }

        public async Task Speak(Stream stream)
        {
            string tempFile = null;
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                // MediaPlayer is given a file path, so the stream is first copied to a temp file.
                tempFile = System.IO.Path.GetTempFileName();
                using (var destinationStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                {
                    // The buffer is sized from stream.Length, so the stream passed in must report
                    // its length.
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    destinationStream.Write(buffer, 0, buffer.Length);
                }

                _player = new MediaPlayer();
                // Completion resolves the task with true and Error with false; either way the
                // await below resumes, and the result is not inspected.
                _player.Completion += (o, e) => tcs.TrySetResult(true);
                _player.Error += (o, e) => tcs.TrySetResult(false);
                _player.SetDataSource(tempFile);
                // Prepare runs synchronously and must finish before Start.
                _player.Prepare();
                _player.Start();
                await tcs.Task;
            }
            finally
            {
                // Runs on success or exception, so the player is always released and the temp file
                // removed.
                if (_player != null)
                {
                    _player.Release();
                    _player = null;
                }

                if (tempFile != null && File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }
        }

        public void UpdateVoiceLevelDisplay(double level)
        {
            // ToPixels converts the level to pixels, and the same value is applied as padding on
            // all four sides of the level view.
            var pixels = (int)this.ToPixels(level);
            _voiceLevelView.SetPadding(pixels, pixels, pixels, pixels);
        }

        public double GetA()
        {
            return 30;
        }
    }
}
