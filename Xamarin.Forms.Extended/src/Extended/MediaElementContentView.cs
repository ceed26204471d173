namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Holds the view that plays a media source (a MediaElement, or an image view for still
    /// pictures) and the playback settings a page sets on it; PlaybackState reports back the
    /// state of that view.
    /// </summary>
    public class MediaElementContentView : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(MediaElementContentView), null, BindingMode.TwoWay);
        // Read-only: the state is reported by the view, never set from a page.
        static readonly BindablePropertyKey PlaybackStatePropertyKey = BindableProperty.CreateReadOnly(nameof(PlaybackState), typeof(MediaTransportState), typeof(MediaElementContentView), MediaTransportState.Stopped);
        public static readonly BindableProperty PlaybackStateProperty = PlaybackStatePropertyKey.BindableProperty;
        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElementContentView), false, BindingMode.TwoWay);
        public static readonly BindableProperty IsMutedProperty = BindableProperty.Create(nameof(IsMuted), typeof(bool), typeof(MediaElementContentView), false, BindingMode.TwoWay);
        public static readonly BindableProperty AreTransportControlsEnabledProperty = BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(MediaElementContentView), false, BindingMode.TwoWay);

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public MediaTransportState PlaybackState
        {
            get { return (MediaTransportState)GetValue(PlaybackStateProperty); }
            set { SetValue(PlaybackStatePropertyKey, value); }
        }

        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }

        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }

        public bool AreTransportControlsEnabled
        {
            get { return (bool)GetValue(AreTransportControlsEnabledProperty); }
            set { SetValue(AreTransportControlsEnabledProperty, value); }
        }
    }
}
