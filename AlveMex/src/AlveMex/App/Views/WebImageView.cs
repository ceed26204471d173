using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Communication;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Views
{
    /// <summary>
    /// Shows a camera picture read through its connection: Play or Refresh reads a snapshot (again
    /// every RefreshRate ms when that is above 0) or the frames of an MJPEG stream until Stop.
    /// A bitmap handed over by the connection (a browser's cached picture) is shown as a copy.
    /// </summary>
    public class WebImageView : ContentView, IMediaElement
    {
        private readonly ExtendedImage _image = new ExtendedImage();
        private readonly IImageManager _imageManager = AppManagerBase.Current.CreateImageManager();
        private CancellationTokenSource _cancellation;
        private MediaTransportState _transportState;
        private object _bitmap;

        public WebImageView()
        {
            Content = _image;
        }

        public event EventHandler TransportStateChanged;

        public event EventHandler<string> Error;

        public IMediaSource Source { get; set; }

        public string Url { get; set; }

        internal StreamProperties StreamProperties { get; set; }

        internal ICameraConnection UrlConnection { get; set; }

        public bool IsImageSet => _image.Source != null;

        public MediaTransportState TransportState
        {
            get { return _transportState; }
            private set
            {
                if (_transportState != value)
                {
                    _transportState = value;
                    TransportStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void SetAspect(Aspect aspect)
        {
            _image.Aspect = aspect;
        }

        /// <summary>
        /// Stops reading and clears the picture (a new source starts empty).
        /// </summary>
        public void ResetView()
        {
            Stop();
            ShowBitmap(null);
        }

        public async void UpdatePoster()
        {
            var connection = UrlConnection;
            try
            {
                using (var poster = await connection.GetPoster(CancellationToken.None))
                    await ShowAsync(poster, CancellationToken.None);
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, ex.Message);
            }
        }

        public void Play()
        {
            Refresh();
        }

        public void Pause()
        {
            Stop();
        }

        public async void Refresh()
        {
            Stop();
            if (UrlConnection == null || StreamProperties == null || string.IsNullOrEmpty(Url))
                return;

            var cancellation = _cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            TransportState = MediaTransportState.Playing;
            try
            {
                while (true)
                {
                    using (var stream = await UrlConnection.GetStream(Url, token))
                    {
                        do
                            await ShowAsync(stream, token);
                        while (stream.Boundary != null && stream.NativeBitmap == null);
                    }

                    if (StreamProperties == null || StreamProperties.RefreshRate <= 0)
                        break;
                    await Task.Delay(StreamProperties.RefreshRate, token);
                }
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                    Error?.Invoke(this, ex.Message);
            }

            if (_cancellation == cancellation)
            {
                _cancellation = null;
                TransportState = MediaTransportState.Stopped;
            }
        }

        public void Stop()
        {
            _cancellation?.Cancel();
            _cancellation = null;
            TransportState = MediaTransportState.Stopped;
        }

        public void StopImmediately()
        {
            Stop();
        }

        /// <summary>
        /// One picture: the connection's bitmap, the next frame of a multipart stream, or the
        /// whole body of a snapshot; decoded on the main thread.
        /// </summary>
        private async Task ShowAsync(CameraStream stream, CancellationToken token)
        {
            if (stream.NativeBitmap != null)
            {
                await Device.InvokeOnMainThreadAsync(() => ShowBitmap(_imageManager.CloneBitmap(stream.NativeBitmap)));
                return;
            }

            Stream picture = stream.Boundary != null ? new MemoryStream(await stream.ReadMjpegImageAsync(token)) : stream.Stream;
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                var bitmap = await _imageManager.GetNativeBitmap(picture);
                if (token.IsCancellationRequested)
                    _imageManager.DisposeNativeBitmap(bitmap);
                else
                    ShowBitmap(bitmap);
            });
        }

        private void ShowBitmap(object bitmap)
        {
            var oldImage = _image.Source;
            var oldBitmap = _bitmap;
            _bitmap = bitmap;
            _image.Source = bitmap != null ? _imageManager.GetNativeImage(bitmap) : null;
            if (oldImage != null)
                _imageManager.DisposeNativeImage(oldImage);
            if (oldBitmap != null)
                _imageManager.DisposeNativeBitmap(oldBitmap);
        }
    }
}
