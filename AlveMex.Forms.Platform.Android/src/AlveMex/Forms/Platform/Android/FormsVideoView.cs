/*
 * Plays video on an Android SurfaceView through one of several IMediaPlayer implementations,
 * chosen by source type and codec, and implements MediaController's control interface so a
 * standard controller can drive it. Playback needs both a source, supplied by Play, and a surface,
 * supplied by SurfaceCreated, so OpenVideo is called from both paths and returns early until both
 * exist. _startRequested records whether playback is wanted, and OnPrepared or SurfaceChanged
 * start the player once it is prepared and the surface matches the video size. A seek requested
 * too early is held in _seekWhenPrepared until the player reaches a playback state. State changes
 * go through UpdateCurrentState, which raises CurrentStateChanged only when the state actually
 * differs.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AlveMex.Forms.Platform.Android
{
	public class FormsVideoView : SurfaceView, ISurfaceHolderCallback, MediaController.IMediaPlayerControl
	{
		// Properties
		public bool IsLooping { get; set; }
		public bool IsMuted { get; set; }
		/// <summary>
		/// Play reads this and hands it to SetVideoSource, which copies it into _source, the source
		/// the current player was opened with.
		/// </summary>
		public Xamarin.Forms.Extended.IMediaSource Source { get; set; }
		public int VideoWidth { get; private set; }
		public int VideoHeight { get; private set; }

		// Events
		public event EventHandler CurrentStateChanged;
		public event EventHandler<string> ErrorReceived;
		public event EventHandler VideoSizeChanged;

		private Xamarin.Forms.Extended.IMediaSource _source;
		/// <summary>
		/// Set by Start and SetVideoSource, and cleared by Pause, completion, errors and
		/// Release(true); SurfaceCreated, SurfaceChanged and OnPrepared consult it to decide
		/// whether to open or start.
		/// </summary>
		private bool _startRequested;
		private ISurfaceHolder _surfaceHolder;
		private IMediaPlayer _mediaPlayer;
		/// <summary>
		/// Zero means no session yet; once one is known, every new player is given it, so the id
		/// stays the same across reopens.
		/// </summary>
		private int _audioSession;
		private int _surfaceWidth;
		private int _surfaceHeight;
		private MediaController _mediaController;
		/// <summary>
		/// Pending seek in milliseconds, saved by SeekTo while the player cannot seek; zero means
		/// none.
		/// </summary>
		private int _seekWhenPrepared;

		public MediaState CurrentState { get; private set; } = MediaState.Idle;

		public FormsVideoView(Context context) : base(context)
		{
			// The surface stays invisible until a nonzero video size is known; Release sets it
			// back to 0.
			Alpha = 0;

			VideoWidth = 0;
			VideoHeight = 0;

			// OpenVideo cannot run until SurfaceCreated hands over the holder.
			Holder.AddCallback(this);

			Focusable = true;
			FocusableInTouchMode = true;
			CurrentState = MediaState.Idle;
			_startRequested = false;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// With no video size yet, the desired size is 0, so an Unspecified spec yields 0 while
			// AtMost or Exactly yields the spec size.
			var width = GetDefaultSize(VideoWidth, widthMeasureSpec);
			var height = GetDefaultSize(VideoHeight, heightMeasureSpec);
			if (VideoWidth > 0 && VideoHeight > 0)
			{
				var wMode = MeasureSpec.GetMode(widthMeasureSpec);
				var wSize = MeasureSpec.GetSize(widthMeasureSpec);
				var hMode = MeasureSpec.GetMode(heightMeasureSpec);
				var hSize = MeasureSpec.GetSize(heightMeasureSpec);

				if (wMode == MeasureSpecMode.Exactly && hMode == MeasureSpecMode.Exactly)
				{
					// the size is fixed
					width = wSize;
					height = hSize;
					// for compatibility, we adjust size based on aspect ratio
					if (VideoWidth * height < width * VideoHeight)
					{
						// Here the video is narrower than the fixed box, so width shrinks to keep
						// its ratio.
						width = height * VideoWidth / VideoHeight;
					}
					else if (VideoWidth * height > width * VideoHeight)
					{
						// Example: a 1920x1080 video in an exact 1000x1000 box gives 1920*1000 >
						// 1000*1080, so height becomes 1000*1080/1920 = 562 after integer
						// truncation.
						height = width * VideoHeight / VideoWidth;
					}
				}
				else if (wMode == MeasureSpecMode.Exactly)
				{
					// only the width is fixed, adjust the height to match aspect ratio if possible
					width = wSize;
					// Example: a 1920x1080 video with exact width 800 gets height 450; if an
					// AtMost limit of 400 applies, height is clipped to 400 and the ratio is lost.
					height = width * VideoHeight / VideoWidth;
					if (hMode == MeasureSpecMode.AtMost && height > hSize)
					{
						// couldn't match aspect ratio within the constraints
						height = hSize;
					}
				}
				else if (hMode == MeasureSpecMode.Exactly)
				{
					// only the height is fixed, adjust the width to match aspect ratio if possible
					height = hSize;
					width = height * VideoWidth / VideoHeight;
					if (wMode == MeasureSpecMode.AtMost && width > wSize)
					{
						// couldn't match aspect ratio within the constraints
						width = wSize;
					}
				}
				else
				{
					// neither the width nor the height are fixed, try to use actual video size
					width = VideoWidth;
					height = VideoHeight;
					// Example: a 1920x1080 video under AtMost 1000x500 gets height 500 and width
					// 500*1920/1080 = 888, which then passes the width check.
					if (hMode == MeasureSpecMode.AtMost && height > hSize)
					{
						// too tall, decrease both width and height
						height = hSize;
						width = height * VideoWidth / VideoHeight;
					}

					// Runs after the height check and may shrink height further, so both AtMost
					// limits hold at the end.
					if (wMode == MeasureSpecMode.AtMost && width > wSize)
					{
						// too wide, decrease both width and height
						width = wSize;
						height = width * VideoHeight / VideoWidth;
					}
				}
			}
			else
			{
				// no size yet, just adopt the given spec sizes
			}

			SetMeasuredDimension(width, height);
		}

		public int ResolveAdjustedSize(int desiredSize, int measureSpec)
		{
			return GetDefaultSize(desiredSize, measureSpec);
		}

		/// <summary>
		/// Resetting the pending seek makes a new source start from position 0. If no surface
		/// exists yet, OpenVideo returns early and SurfaceCreated reopens later, because
		/// _startRequested is now true.
		/// </summary>
		private void SetVideoSource(Xamarin.Forms.Extended.IMediaSource source)
		{
			_startRequested = true;
			_source = source;
			_seekWhenPrepared = 0;

			OpenVideo();
			RequestLayout();
			Invalidate();
		}

		/// <summary>
		/// Passing true also clears the start request, so a later surface creation will not reopen
		/// the video.
		/// </summary>
		public virtual void StopPlayback()
		{
			Release(true);
		}

		private void OpenVideo()
		{
			if (_source == null || _surfaceHolder == null)
				// not ready for playback just yet, will try again later
				return;
			// we shouldn't clear the target state, because somebody might have
			// called start() previously
			Release(false);
			try
			{
				// create the appropriate type of MediaPlayer
				if (_source is Xamarin.Forms.Extended.MediaUriSource)
				{
					// URI sources use FormsMediaPlayer, while frame sources pick a player by
					// codec.
					_mediaPlayer = new FormsMediaPlayer(Context);
				}
				else if (_source is Xamarin.Forms.Extended.MediaFrameSource mediaSource)
				{
					switch (mediaSource.VideoCodec)
					{
						// check if we are on kitkat or lollipop+
						case Xamarin.Forms.Extended.VideoCodec.VP9:
							if (Xamarin.Forms.Forms.IsLollipopOrNewer)
								_mediaPlayer = new FormsMediaFramePlayer();
							else
								_mediaPlayer = new FormsMediaFramePlayerKitKat();
							break;
						case Xamarin.Forms.Extended.VideoCodec.MJPEG:
							_mediaPlayer = new FormsMediaJPEGFramePlayer();
							break;
						default:
							// This throw is caught below and turns into the Error state and an
							// ErrorReceived event.
							throw new System.NotSupportedException();
					}
				}
				// Release removes these handlers again before the player is disposed.
				_mediaPlayer.VideoSizeChanged += OnVideoSizedChanged;
				_mediaPlayer.ErrorReceived += OnErrorReceived;
				_mediaPlayer.Completion += OnCompletion;
				_mediaPlayer.Prepared += OnPrepared;
				_mediaPlayer.IsMuted = IsMuted;
				_mediaPlayer.Looping = IsLooping;

				// The first player donates its session id, and later players reuse it.
				if (_audioSession != 0)
					_mediaPlayer.AudioSessionId = _audioSession;
				else
					_audioSession = _mediaPlayer.AudioSessionId;

				// Preparing keeps IsInPlaybackState false until OnPrepared, so Start and SeekTo
				// calls made in the meantime are only recorded.
				UpdateCurrentState(MediaState.Preparing);
				AttachMediaController();
				_mediaPlayer.OpenVideo(_surfaceHolder, _source);
			}
			catch (System.Exception)
			{
				// Any failure while creating or opening the player ends here: the start request is
				// dropped and MediaError.Unknown is reported through OnErrorReceived.
				UpdateCurrentState(MediaState.Error);
				_startRequested = false;
				OnErrorReceived(_mediaPlayer, MediaError.Unknown);
			}
		}

		/// <summary>
		/// Hides the old controller before replacing it. Attaching does nothing until a player
		/// exists, and OpenVideo attaches again.
		/// </summary>
		public void SetMediaController(MediaController controller)
		{
			if (_mediaController != null)
				_mediaController.Hide();
			_mediaController = controller;
			AttachMediaController();
		}

		private void AttachMediaController()
		{
			// get anchor from parent view
			if (_mediaPlayer != null && _mediaController != null)
			{
				_mediaController.SetMediaPlayer(this);
				var anchorView = Parent is View ? (View)Parent : this;
				_mediaController.SetAnchorView(anchorView);
				// During OpenVideo the state is Preparing, so the controller starts disabled;
				// OnPrepared enables it.
				_mediaController.Enabled = IsInPlaybackState();
			}
		}

		/// <summary>
		/// Fixing the buffer to the video size makes the surface report a change, and
		/// SurfaceChanged starts playback when the sizes match.
		/// </summary>
		private void OnVideoSizedChanged(object sender, MediaPlayer.VideoSizeChangedEventArgs e)
		{
			UpdateVideoSize();
			if (VideoWidth != 0 && VideoHeight != 0)
			{
				Alpha = 1;
				Holder.SetFixedSize(VideoWidth, VideoHeight);
				RequestLayout();
			}
		}

		private void OnPrepared(object sender, EventArgs e)
		{
			UpdateCurrentState(MediaState.Prepared);

			if (_mediaController != null)
				_mediaController.Enabled = true;

			UpdateVideoSize();

			var seekToPosition = _seekWhenPrepared;  // mSeekWhenPrepared may be changed after seekTo() call
			// The state is already Prepared, so this seek goes to the player and clears the
			// pending value.
			if (seekToPosition != 0)
				SeekTo(seekToPosition);
			if (VideoWidth != 0 && VideoHeight != 0)
			{
				Alpha = 1;
				Holder.SetFixedSize(VideoWidth, VideoHeight);
				if (_surfaceWidth == VideoWidth && _surfaceHeight == VideoHeight)
				{
					// We didn't actually change the size (it was already at the size
					// we need), so we won't get a "surface changed" callback, so
					// start the video here instead of in the callback.
					if (_startRequested)
					{
						Start();
						if (_mediaController != null)
							_mediaController.Show();
					}
					else if (!IsPlaying &&
						(seekToPosition != 0 || CurrentPosition > 0))
					{
						if (_mediaController != null)
						{
							// Show the media controls when we're paused into a video and make 'em stick.
							_mediaController.Show(0);
						}
					}
				}
			}
			else
			{
				// We don't know the video size yet, but should start anyway.
				// The video size might be reported to us later.
				if (_startRequested)
				{
					Start();
				}
			}
		}

		/// <summary>
		/// Clearing the start request keeps a later surface change from restarting playback.
		/// </summary>
		private void OnCompletion(object sender, EventArgs e)
		{
			UpdateCurrentState(MediaState.PlaybackCompleted);
			_startRequested = false;
			if (_mediaController != null)
				_mediaController.Hide();
		}

		/// <summary>
		/// Also called directly from OpenVideo's catch block. The Error state makes
		/// IsInPlaybackState false, so Start, Pause and SeekTo stop reaching the player.
		/// </summary>
		protected void OnErrorReceived(object sender, MediaError e)
		{
			UpdateCurrentState(MediaState.Error);
			_startRequested = false;
			if (_mediaController != null)
				_mediaController.Hide();
			ErrorReceived?.Invoke(this, e.ToString());
		}

		void ISurfaceHolderCallback.SurfaceChanged(ISurfaceHolder holder, Format format, int w, int h)
		{
			// Stored so OnPrepared can tell whether SetFixedSize will trigger another callback.
			_surfaceWidth = w;
			_surfaceHeight = h;
			var isValidState = _startRequested;
			var hasValidSize = (VideoWidth == w && VideoHeight == h);
			if (_mediaPlayer != null && isValidState && hasValidSize)
			{
				if (_seekWhenPrepared != 0)
				{
					SeekTo(_seekWhenPrepared);
				}
				// Start still checks the playback state; while Preparing it only keeps the
				// request.
				Start();
			}
		}

		void ISurfaceHolderCallback.SurfaceCreated(ISurfaceHolder holder)
		{
			// Reopens when a start was requested, which covers Play called before the surface
			// existed and a surface that was destroyed and recreated.
			_surfaceHolder = holder;
			if (_startRequested)
				OpenVideo();
		}

		void ISurfaceHolderCallback.SurfaceDestroyed(ISurfaceHolder holder)
		{
			// after we return from this we can't use the surface any more
			_surfaceHolder = null;

			if (_mediaController != null)
				_mediaController.Hide();
			// Passing false keeps the start request, so the video reopens when a surface returns;
			// the current position is not saved.
			Release(false);
		}

		private void Release(bool cleartargetstate)
		{
			// Handlers are removed before Stop so no late events reach this view. The start
			// request is cleared only when a player existed.
			Alpha = 0;
			if (_mediaPlayer != null)
			{
				_mediaPlayer.VideoSizeChanged -= OnVideoSizedChanged;
				_mediaPlayer.ErrorReceived -= OnErrorReceived;
				_mediaPlayer.Completion -= OnCompletion;
				_mediaPlayer.Prepared -= OnPrepared;
				_mediaPlayer.Stop();
				_mediaPlayer.Release();
				_mediaPlayer.Dispose();
				_mediaPlayer = null;
				UpdateCurrentState(MediaState.Idle);
				if (cleartargetstate)
					_startRequested = false;
			}
		}

		public override bool OnTouchEvent(MotionEvent ev)
		{
			// Only the press toggles controls; the event still goes to the base class.
			if (ev.Action == MotionEventActions.Down && IsInPlaybackState() && _mediaController != null)
			{
				ToggleMediaControlsVisiblity();
			}

			return base.OnTouchEvent(ev);
		}

		public override bool OnTrackballEvent(MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down && IsInPlaybackState() && _mediaController != null)
			{
				ToggleMediaControlsVisiblity();
			}

			return base.OnTrackballEvent(ev);
		}

		public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// Back, volume, menu and call keys are left to the system.
			bool isKeyCodeSupported = keyCode != Keycode.Back &&
									 keyCode != Keycode.VolumeUp &&
									 keyCode != Keycode.VolumeDown && keyCode != Keycode.VolumeMute &&
									 keyCode != Keycode.Menu && keyCode != Keycode.Call &&
									 keyCode != Keycode.Endcall;

			if (IsInPlaybackState() && isKeyCodeSupported && _mediaController != null)
			{
				// These branches consume the key by returning true.
				if (keyCode == Keycode.Headsethook || keyCode == Keycode.MediaPlayPause)
				{
					if (_mediaPlayer.IsPlaying)
					{
						Pause();
						_mediaController.Show();
					}
					else
					{
						Start();
						_mediaController.Hide();
					}
					return true;
				}
				else if (keyCode == Keycode.MediaPlay)
				{
					if (!_mediaPlayer.IsPlaying)
					{
						Start();
						_mediaController.Hide();
					}

					return true;
				}
				else if (keyCode == Keycode.MediaStop || keyCode == Keycode.MediaPause)
				{
					if (_mediaPlayer.IsPlaying)
					{
						Pause();
						_mediaController.Show();
					}

					return true;
				}
				else
				{
					// Other supported keys toggle the controls and still fall through to the base
					// class.
					ToggleMediaControlsVisiblity();
				}
			}

			return base.OnKeyDown(keyCode, e);
		}

		private void ToggleMediaControlsVisiblity()
		{
			if (_mediaController.IsShowing)
			{
				_mediaController.Hide();
			}
			else
			{
				_mediaController.Show();
			}
		}

		/// <summary>
		/// The request is recorded even when the player is not ready, so OnPrepared or
		/// SurfaceChanged start later.
		/// </summary>
		public virtual void Start()
		{
			if (IsInPlaybackState())
			{
				_mediaPlayer.Start();
				UpdateCurrentState(MediaState.Playing);
			}
			_startRequested = true;
		}

		public virtual void Pause()
		{
			if (IsInPlaybackState())
			{
				if (_mediaPlayer.IsPlaying)
				{
					_mediaPlayer.Pause();
					UpdateCurrentState(MediaState.Paused);
				}
			}
			// Clearing the request also cancels a start still pending during preparation.
			_startRequested = false;
		}

		public void Suspend()
		{
			// Keeps the start request, unlike StopPlayback.
			Release(false);
		}

		public int Duration
		{
			get
			{
				if (IsInPlaybackState())
				{
					return _mediaPlayer.Duration;
				}

				// -1 signals that no duration is available outside a playback state.
				return -1;
			}
		}

		public int CurrentPosition
		{
			get
			{
				if (IsInPlaybackState())
				{
					return _mediaPlayer.CurrentPosition;
				}

				return 0;
			}
		}

		public void SeekTo(int msec)
		{
			if (IsInPlaybackState())
			{
				_mediaPlayer.SeekTo(msec);
				_seekWhenPrepared = 0;
			}
			else
			{
				_seekWhenPrepared = msec;
			}
		}

		public bool IsPlaying
		{
			get { return IsInPlaybackState() && _mediaPlayer.IsPlaying; }
		}

		public int BufferPercentage
		{
			get
			{
				if (_mediaPlayer != null)
				{
					return _mediaPlayer.BufferPercentage;
				}

				return 0;
			}
		}

		/// <summary>
		/// True for any state other than Error, Idle and Preparing, and only while a player exists.
		/// </summary>
		private bool IsInPlaybackState()
		{
			return (_mediaPlayer != null &&
					CurrentState != MediaState.Error &&
					CurrentState != MediaState.Idle &&
					CurrentState != MediaState.Preparing);
		}

		public bool CanPause()
		{
			// These Can* checks report false when no player exists.
			return _mediaPlayer != null && _mediaPlayer.CanPause();
		}

		public bool CanSeekBackward()
		{
			return _mediaPlayer != null && _mediaPlayer.CanSeekBackward();
		}

		public bool CanSeekForward()
		{
			return _mediaPlayer != null && _mediaPlayer.CanSeekForward();
		}

		public int AudioSessionId
		{
			get
			{
				// With no session yet, a temporary platform MediaPlayer is created only to obtain
				// an id, then released; OpenVideo gives this id to the next player.
				if (_audioSession == 0)
				{
					var foo = new MediaPlayer();
					_audioSession = foo.AudioSessionId;
					foo.Release();
				}
				return _audioSession;
			}
		}

		public void Play()
		{
			if (!IsPlaying)
			{
				// Outside a playback state CurrentPosition is 0, so this opens the source afresh
				// from the start.
				if (CurrentPosition > 0)
				{
					Start();
				}
				else
				{
					SetVideoSource(Source);
				}
			}
		}

		private void UpdateCurrentState(MediaState currentState)
		{
			// fire off an event for currentstate
			if (CurrentState != currentState)
			{
				CurrentState = currentState;
				CurrentStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void UpdateVideoSize()
		{
			// Needs a live player; it is called only from player callbacks.
			var width = _mediaPlayer.VideoWidth;
			var height = _mediaPlayer.VideoHeight;
			if (VideoHeight != height || VideoWidth != width)
			{
				VideoHeight = height;
				VideoWidth = width;
				VideoSizeChanged?.Invoke(this, EventArgs.Empty);
			}
		}

	}
}
