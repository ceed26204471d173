using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Play, Pause, Stop and Refresh only raise request events. Handlers do the real work and
    /// report progress back through TransportState and OnError.
    /// </summary>
    public class MediaElement : View, IMediaElement
    {
        public static readonly BindableProperty IsMutedProperty = BindableProperty.Create(nameof(IsMuted), typeof(bool), typeof(MediaElement), false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsLoopingProperty = BindableProperty.Create(nameof(IsLooping), typeof(bool), typeof(MediaElement), false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(MediaElement), Aspect.AspectFit, BindingMode.TwoWay);
        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }

        public bool IsLooping
        {
            get { return (bool)GetValue(IsLoopingProperty); }
            set { SetValue(IsLoopingProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }


        

        public event EventHandler PauseRequested;
        public event EventHandler PlayRequested;
        public event EventHandler StopRequested;
        public event EventHandler RefreshRequested;


        public static readonly BindableProperty AreTransportControlsEnabledProperty =
            BindableProperty.Create(nameof(AreTransportControlsEnabled), typeof(bool), typeof(MediaElement), false, defaultBindingMode: BindingMode.TwoWay);

        public bool AreTransportControlsEnabled
        {
            get { return (bool)GetValue(AreTransportControlsEnabledProperty); }
            set { SetValue(AreTransportControlsEnabledProperty, value); }
        }

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(IMediaSource), typeof(MediaElement), null, defaultBindingMode: BindingMode.TwoWay);

        public IMediaSource Source
        {
            get { return (IMediaSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }


        /// <summary>
        /// The event is raised only on an actual change. Setting the same state again is silent.
        /// </summary>
        private MediaTransportState _transportState;
        public event EventHandler TransportStateChanged;
        public MediaTransportState TransportState
        {
            get { return _transportState; }
            set
            {
                if (_transportState != value)
                {
                    _transportState = value;
                    TransportStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// Raises the event on the caller's thread. With no subscribers nothing happens.
        /// </summary>
        public void Pause()
        {
            PauseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Play()
        {
            PlayRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the pending refresh flag before raising StopRequested, so a later
        /// OnRendererLoaded will not restart playback.
        /// </summary>
        public void Stop()
        {
            _refreshNeeded = false;
            StopRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Behaves exactly like Stop, including clearing the refresh flag.
        /// </summary>
        public void StopImmediately()
        {
            Stop();
        }

        /// <summary>
        /// Sets the flag before raising the event. It stays set until Stop, so every later
        /// OnRendererLoaded raises RefreshRequested again.
        /// </summary>
        public void Refresh()
        {
            _refreshNeeded = true;
            RefreshRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool _refreshNeeded;

        /// <summary>
        /// Raises RefreshRequested again for handlers attached after Refresh was called. It does
        /// nothing if Stop came last or Refresh was never called.
        /// </summary>
        public void OnRendererLoaded()
        {
            if (_refreshNeeded)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Forwards the message unchanged to Error subscribers. With none, it is dropped.
        /// </summary>
        public void OnError(string message)
        {
            Error?.Invoke(this, message);
        }
        public event EventHandler<string> Error;
    }
}
