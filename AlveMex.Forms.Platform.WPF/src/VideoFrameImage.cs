/*
 * A WPF Image control that takes compressed video frames from a media frame source, decodes them
 * with a Media Foundation decoder transform on a background thread, and passes the decoded frames
 * to a render loop. Open subscribes to FrameReceived, which copies each frame into a byte array on
 * _blockingCollection. StartH264Decode sets up the decoder, then blocks in ReadDataBytes, where
 * ProcessVideo feeds each frame to the decoder and queues the decoded NV12 samples. Either
 * D3DProcess or SWProcess takes the newest decoded sample and waits for a UI-thread callback for
 * each frame. All loops share one token from _cts, which Open creates and Close cancels.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MediaFoundation;
using MediaFoundation.Misc;
using MediaFoundation.Transform;
using Xamarin.Forms.Extended;
using DIRECT3DSURFACE9 = DirectN.IDirect3DSurface9;
using D3DFORMAT = DirectN._D3DFORMAT;
using D3DMULTISAMPLE_TYPE = DirectN._D3DMULTISAMPLE_TYPE;
using D3DTEXTUREFILTERTYPE = DirectN._D3DTEXTUREFILTERTYPE;

sealed partial class VideoFrameImage : System.Windows.Controls.Image, IImageLayout
{
    /// <summary>
    /// Created by Open and cancelled, then disposed, by Close. Its token is captured by the receive
    /// handler, the decode thread and the render task, so one Cancel stops all of them.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Set by Open. Close clears it after detaching FrameReceived.
    /// </summary>
    private MediaFrameSource _mediaFrameSource;
    /// <summary>
    /// Unbounded queue of raw frame bytes. FrameReceived adds to it on the source's thread and
    /// ReadDataBytes takes from it on the decode thread.
    /// </summary>
    private BlockingCollection<byte[]> _blockingCollection;
    private System.Windows.Media.ImageSource _imageSource;
    /// <summary>
    /// While true, FrameReceived drops frames. The decode and render loops keep running and wait on
    /// their queues.
    /// </summary>
    private bool _stopped;
    /// <summary>
    /// Set only by Open for MJPEG. FrameReceived clears it on the first JpegFrame and starts the
    /// MJPG decoder there, so that decoder is started once per session.
    /// </summary>
    private bool _h264decode;
    /// <summary>
    /// Written by SetupVideoProcessorMFT and used as the RGB24 output's default stride.
    /// </summary>
    private int imageStride;
    private bool _decodeEnabled;
    private bool _renderEnabled;
    /// <summary>
    /// True while no image source is shown. UpdateImageSource(ImageSource) keeps it in step with
    /// Source.
    /// </summary>
    private bool _imageInit = true;
    /// <summary>
    /// A 32x32 default until a JpegFrame or the decoder's output type supplies the real frame size.
    /// </summary>
    private int _imageWidth = 32;
    private int _imageHeight = 32;

    public VideoFrameImage()
    {
    }

    /// <summary>
    /// Written from the frame-receive thread and the decode thread, and read when decoder and
    /// render target types are built. No lock guards it.
    /// </summary>
    public int ImageWidth { get { return _imageWidth; } private set { _imageWidth = value; } }

    public int ImageHeight { get { return _imageHeight; } private set { _imageHeight = value; } }

    public bool DecodeEnabled { get => _decodeEnabled; set => _decodeEnabled = value; }

    public bool RenderEnabled { get => _renderEnabled; set => _renderEnabled = value; }

    public event EventHandler<string> StatusChanged;

    #region Task

    /// <summary>
    /// Cancellation is checked first, so a cancelled pipeline stops with OperationCanceledException
    /// even when the native call itself succeeded.
    /// </summary>
    private void ThrowIfFail(DirectN.HRESULT hr, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        hr.ThrowOnError(true);
    }

    /// <summary>
    /// Same order as the DirectN overload, for Media Foundation HRESULTs.
    /// </summary>
    private void ThrowIfFail(HResult hr, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        MFError.ThrowExceptionForHR(hr);
    }

    /// <summary>
    /// Makes an empty sample with one memory buffer of maxLength bytes attached. Failures throw, so
    /// the return value is always 0. The caller owns both references. Because the sample holds the
    /// buffer, callers may release mediaBuffer at once and keep only the sample.
    /// </summary>
    private HResult CreateMediaBufferSample(int maxLength, out IMFSample sample, out IMFMediaBuffer mediaBuffer, CancellationToken token)
    {
        ThrowIfFail(MFExtern.MFCreateSample(out sample), token);
        ThrowIfFail(MFExtern.MFCreateMemoryBuffer(maxLength, out mediaBuffer), token);
        ThrowIfFail(sample.AddBuffer(mediaBuffer), token);
        return 0;
    }

    /// <summary>
    /// Wraps length bytes of a frame in a new sample. Lock maps the buffer's memory.
    /// SetCurrentLength then marks the copied bytes as valid data; for example, a 4096-byte frame
    /// in a fresh buffer (current length 0) ends with current length 4096. The caller owns the
    /// returned sample.
    /// </summary>
    private IMFSample CreateSample(byte[] bytes, int length, CancellationToken token)
    {
        IMFMediaBuffer mediaBuffer = null;
        IMFSample sample = null;
        var currentBuffer = IntPtr.Zero;

        int currentLength;

        try
        {
            ThrowIfFail(CreateMediaBufferSample(length, out sample, out mediaBuffer, token), token);
            ThrowIfFail(mediaBuffer.Lock(out currentBuffer, out _, out currentLength), token);
            Marshal.Copy(bytes, currentLength, currentBuffer, length);
            ThrowIfFail(mediaBuffer.Unlock(), token);
            ThrowIfFail(mediaBuffer.SetCurrentLength(currentLength + length), token);
            return sample;
        }
        finally
        {
            // The sample keeps the buffer alive, so this local reference is dropped on every path.
            SafeRelease(mediaBuffer);
        }
    }
    #endregion

    #region IImageLayout

    /// <summary>
    /// Only sets the flag. Decoding and rendering stay set up, so Play resumes without reopening.
    /// </summary>
    public void Stop()
    {
        _stopped = true;
    }

    public void Play()
    {
        _stopped = false;
    }

    /// <summary>
    /// Starts a session. FrameReceived and the decoder thread depend on the token source and byte
    /// queue created here.
    /// </summary>
    public void Open(IMediaSource mediaSource)
    {
        _stopped = false;
        _cts = new CancellationTokenSource();
        _mediaFrameSource = (MediaFrameSource)mediaSource;
        _mediaFrameSource.FrameReceived += FrameReceived;
        _blockingCollection = new BlockingCollection<byte[]>();

        // Clears any image left from an earlier session.
        UpdateImageSource(null);

        switch (_mediaFrameSource.VideoCodec)
        {
            // H264 decoding starts at once, using the current ImageWidth/ImageHeight. The real
            // size arrives later through the decoder's stream-change handling in ProcessVideo.
            case VideoCodec.H264:
                _h264decode = false;
                Task.Run(TryOpenVideoStream);
                break;
            // MJPEG defers decoder setup to the first JpegFrame, whose Width and Height give the
            // input type's frame size.
            case VideoCodec.MJPEG:
                _h264decode = true;
                break;
            default:
                // Other codecs throw after the handler is attached and the queue exists.
                throw new NotSupportedException();
        }

        // The source is started only after the handler is attached, so no early frames are missed.
        _mediaFrameSource.Play();
    }

    /// <summary>
    /// Cancel comes before Dispose, so any Take blocked on this token throws
    /// OperationCanceledException, and each loop's finally releases its COM objects. Exceptions
    /// from Cancel or Dispose are swallowed.
    /// </summary>
    public void Close()
    {
        _stopped = false;

        _h264decode = false;

        if (_mediaFrameSource != null)
        {
            _mediaFrameSource.FrameReceived -= FrameReceived;
            _mediaFrameSource = null;
        }

        if (_cts != null)
        {
            try
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }
            catch { }
        }

        if (_blockingCollection != null)
        {
            // FrameReceived swallows the exceptions that follow from adding to a disposed queue,
            // so late frames are dropped.
            _blockingCollection.Dispose();
            _blockingCollection = null;
        }

        UpdateImageSource(null);
    }

    /// <summary>
    /// Runs on the source's thread and swallows every exception. After Close, _cts is null, so
    /// reading Token throws here and the frame is ignored.
    /// </summary>
    private void FrameReceived(object sender, VideoFrame e)
    {
        try
        {
            var token = _cts.Token;

            if (_h264decode)
            {
                if (e is JpegFrame jFrame)
                {
                    // Cleared before starting the task, so later JPEG frames do not start a second
                    // decoder.
                    _h264decode = false;

                    ImageWidth = jFrame.Width;
                    ImageHeight = jFrame.Height;

                    // The token captured here ties the decoder thread to this session's token
                    // source.
                    Task.Run(() => StartH264Decode(MFMediaType.MJPG, token));
                }
            }

            // The check comes after decoder start-up, so a stopped control still sets up MJPEG
            // decoding on the first frame.
            if (_stopped)
            {
                return;
            }

            byte[] data;

            // Keyframes are sent as [SPS][PPS][frame] in one array. For example, SPS 10 bytes, PPS
            // 4 and frame 1000 give a 1014-byte array with the frame at offset 14.
            if (e is H264IFrame)
            {
                var iFrame = (H264IFrame)e;
                var length = iFrame.SpsSegment.Count + iFrame.PpsSegment.Count;

                data = new byte[length + e.FrameSegment.Count];

                Buffer.BlockCopy(iFrame.SpsSegment.Array, iFrame.SpsSegment.Offset, data, 0, iFrame.SpsSegment.Count);
                Buffer.BlockCopy(iFrame.PpsSegment.Array, iFrame.PpsSegment.Offset, data, iFrame.SpsSegment.Count, iFrame.PpsSegment.Count);
                Buffer.BlockCopy(e.FrameSegment.Array, e.FrameSegment.Offset, data, length, e.FrameSegment.Count);
            }
            else
            {
                // Other frames are copied, so the queued bytes do not depend on the source reusing
                // its segment arrays.
                data = new byte[e.FrameSegment.Count];

                Buffer.BlockCopy(e.FrameSegment.Array, e.FrameSegment.Offset, data, 0, e.FrameSegment.Count);
            }

            _blockingCollection.Add(data, token);
        }
        catch { }
    }

    /// <summary>
    /// Pulls one output sample from a transform. The ProcessOutput HRESULT is returned unchanged so
    /// callers can branch on need-more-input or stream-change; only the setup calls throw. If the
    /// transform does not provide samples, a sample of info.cbSize bytes is allocated here and
    /// returned to the caller.
    /// </summary>
    private HResult CreateVideoProcessorMFT(IMFTransform transform, out IMFSample sample, CancellationToken token)
    {
        sample = null;
        MFTOutputDataBuffer[] outputBuffers = new MFTOutputDataBuffer[1];
        bool supports;
        HResult hr;

        try
        {
            // Note: Some decoders will provide output samples, while others will depend
            // on the client to allocate them.
            ThrowIfFail(transform.GetOutputStreamInfo(0, out var info), token);
            outputBuffers[0].dwStreamID = 0;
            outputBuffers[0].dwStatus = MFTOutputDataBufferFlags.None;
            outputBuffers[0].pEvents = null;
            // ProvidesSamples tells whether the transform allocates the output sample or the
            // caller must supply one.
            supports = ((MFTOutputStreamInfoFlags)info.dwFlags & MFTOutputStreamInfoFlags.ProvidesSamples) != 0;

            if (!supports)
            {
                IMFMediaBuffer mediaBuffer = null;
                try
                {
                    // Allocate memory for sample.
                    ThrowIfFail(CreateMediaBufferSample((int)info.cbSize, out sample, out mediaBuffer, token), token);
                    // The output buffer array carries a raw COM pointer, so the managed sample is
                    // converted to its IUnknown.
                    outputBuffers[0].pSample = Marshal.GetIUnknownForObject(sample);
                }
                finally
                {
                    SafeRelease(mediaBuffer);
                }
            }

            // Try to retrieve a sample from MFT
            hr = transform.ProcessOutput(
                MFTProcessOutputFlags.None,
                1,
                outputBuffers,
                out _);

            // We can expect several kind of HRESULT here:
            // - S_OK:
            //   Suceed to retrieve toutput sample.
            // - MF_E_TRANSFORM_NEED_MORE_INPUT:
            //    Not enough input. To resolve this, give another sample through ProcessInput().
            // - MF_E_TRANSFORM_STREAM_CHANGE:
            //   This decoder cannot continue decoding because of changes in the number of
            //   output stream. Send MFT_MESSAGE_NOTIFY_END_OF_STREAM and MFT_MESSAGE_COMMAND_FLUSH to MFT.
            // - when the client has not set the output type:
            //   Set the output type with same format as the input type.
            //
            // See:
            // https://learn.microsoft.com/en-us/windows/win32/medfound/mft-processoutput
            if (hr == HResult.S_OK)
            {
                if (supports)
                {
                    // When the transform allocated the sample, the returned pointer is wrapped as
                    // a managed sample for the caller.
                    sample = (IMFSample)Marshal.GetObjectForIUnknown(outputBuffers[0].pSample);
                }
            }

            return hr;
        }
        finally
        {
            SafeRelease(outputBuffers[0].pSample);
        }
    }

    /// <summary>
    /// Drains all but the newest queued sample and releases each one, so the render loop always
    /// draws the latest frame. For example, with 4 queued, 3 are released and the next Take returns
    /// the fourth.
    /// </summary>
    private void SendSample(BlockingCollection<IMFSample> blockingCollection, CancellationToken token)
    {
        while (blockingCollection.Count > 1)
        {
            var sample = blockingCollection.Take(token);
            SafeRelease(sample);
        }
    }

    /// <summary>
    /// Decode-thread loop. Sample times are wall-clock ticks since the first frame. TimeSpan ticks
    /// are 100 ns, the unit Media Foundation uses, so a frame taken 40 ms after the first gets
    /// 400000. The loop ends when Take throws on cancellation.
    /// </summary>
    private void ReadDataBytes(IMFTransform transform, BlockingCollection<IMFSample> blockingCollection, CancellationToken token)
    {
        var tick = new DateTime(0);

        while (!token.IsCancellationRequested)
        {
            var bytes = _blockingCollection.Take(token);

            if (tick.Ticks == 0)
            {
                tick = DateTime.Now;
            }

            var end = DateTime.Now - tick;

            ProcessVideo(transform, blockingCollection, bytes, bytes.Length, end.Ticks, token);
        }
    }

    /// <summary>
    /// Feeds one compressed frame, then pulls outputs while the decoder returns S_OK. Each decoded
    /// sample goes to the render queue, and setting pass hands over its ownership.
    /// </summary>
    private void ProcessVideo(IMFTransform transform, BlockingCollection<IMFSample> blockingCollection, byte[] bytes, int length, long ticks, CancellationToken token)
    {
        var sample = CreateSample(bytes, length, token);

        if (sample != null)
        {
            try
            {
                ThrowIfFail(sample.SetSampleTime(ticks), token);
                ThrowIfFail(transform.ProcessInput(0, sample, 0), token);

                var hr = (HResult)0;

                while (hr == HResult.S_OK)
                {
                    var pass = false;
                    IMFSample videoSample = null;

                    try
                    {
                        hr = CreateVideoProcessorMFT(transform, out videoSample, token);

                        if (hr == HResult.S_OK)
                        {
                            blockingCollection.Add(videoSample);
                            pass = true;
                            // hr is S_OK here, so the loop asks for another output from the same
                            // input.
                            continue;
                        }

                        // The client must set the output type. Use the same format as the input.
                        if (hr == HResult.MF_E_TRANSFORM_STREAM_CHANGE)
                        {
                            // Walks the decoder's offered output types until it finds NV12. If
                            // none matches, GetOutputAvailableType fails and throws, which ends
                            // the walk.
                            var typeIndex = 0;
                            var pass2 = false;

                            while (!pass2)
                            {
                                IMFMediaType outputMediaType = null;

                                try
                                {
                                    ThrowIfFail(transform.GetOutputAvailableType(0, typeIndex, out outputMediaType), token);
                                    ThrowIfFail(outputMediaType.GetGUID(MFAttributesClsid.MF_MT_SUBTYPE, out var subType), token);

                                    if (subType == MFMediaType.NV12)
                                    {
                                        ThrowIfFail(MFExtern.MFGetAttributeSize(outputMediaType, MFAttributesClsid.MF_MT_FRAME_SIZE, out int width, out int height), token);

                                        // The new size is read later by SetupVideoProcessorMFT and
                                        // by D3DProcess's render-target creation.
                                        ImageWidth = width;
                                        ImageHeight = height;

                                        // Set video type.
                                        ThrowIfFail(transform.SetOutputType(0, outputMediaType, MFTSetTypeFlags.None), token);

                                        // Let the decoder process.
                                        ThrowIfFail(transform.ProcessMessage(MFTMessageType.CommandFlush, IntPtr.Zero), token);

                                        pass2 = true;
                                    }

                                    typeIndex++;
                                }
                                finally
                                {
                                    SafeRelease(outputMediaType);
                                }
                            }

                            // Then, submit the current input again.
                            ThrowIfFail(transform.ProcessInput(0, sample, 0), token);
                            // Resetting to S_OK keeps the drain loop going for the resubmitted
                            // input.
                            hr = HResult.S_OK;

                            continue;
                        }

                        // More input is needed.
                        if (hr == HResult.MF_E_TRANSFORM_NEED_MORE_INPUT)
                        {
                            // hr is not S_OK, so continue ends the drain loop and ReadDataBytes
                            // moves on to the next frame.
                            continue;
                        }

                        ThrowIfFail(hr, token);
                    }
                    finally
                    {
                        if (!pass)
                        {
                            SafeRelease(videoSample);
                        }
                    }
                }
            }
            finally
            {
                // The input sample is released only after all output attempts, including any
                // resubmission after a stream change.
                SafeRelease(sample);
            }
        }
    }

    /// <summary>
    /// Software render loop: converts decoded NV12 samples to RGB24 with a video processor
    /// transform. The processor is set up lazily on the first sample, so it uses the frame size the
    /// decoder reported through stream change. Any exception, cancellation included, leads to the
    /// catch block.
    /// </summary>
    private async Task SWProcess(BlockingCollection<IMFSample> blockingCollection, CancellationToken token)
    {
        var processor = new VideoProcessorMFT();
        var transform = (IMFTransform)processor;
        var initialized = false;

        try
        {
            while (!token.IsCancellationRequested)
            {
                // Stale frames are dropped before blocking, so slow UI updates skip frames instead
                // of building a backlog.
                SendSample(blockingCollection, token);

                var sample = blockingCollection.Take(token);

                if (!initialized)
                {
                    SetupVideoProcessorMFT(transform, token);
                    initialized = true;
                }

                IMFSample videoSample = null;
                IMFMediaBuffer mediaBuffer = null;

                try
                {
                    ThrowIfFail(transform.ProcessInput(0, sample, 0), token);
                    ThrowIfFail(CreateVideoProcessorMFT(transform, out videoSample, token), token);
                    ThrowIfFail(videoSample.GetBufferByIndex(0, out mediaBuffer), token);
                    ThrowIfFail(mediaBuffer.Lock(out var buffer, out _, out var currentLength), token);

                    // The buffer stays locked until the UI-thread callback finishes, so the
                    // pointer stays valid during the update.
                    await UpdateImageSource(buffer, currentLength);

                    ThrowIfFail(mediaBuffer.Unlock(), token);
                }
                finally
                {
                    SafeRelease(sample);
                    SafeRelease(mediaBuffer);
                    SafeRelease(videoSample);
                }
            }
        }
        catch
        {
            // Ends the decoder too, so no further samples are queued.
            try { blockingCollection.CompleteAdding(); } catch { }
        }
        finally
        {
            SafeRelease(processor);
        }
    }

    /// <summary>
    /// Hardware render loop for a decoder given a Direct3D manager, whose samples carry Direct3D 9
    /// surfaces. On the first sample, an X8R8G8B8 render target of the current
    /// ImageWidth×ImageHeight is created on the decoder surface's own device. Each later frame is
    /// StretchRect-copied into that target, which converts the format, before the UI update.
    /// </summary>
    private async Task D3DProcess(BlockingCollection<IMFSample> blockingCollection, CancellationToken token)
    {
        DIRECT3DSURFACE9 surface = null;
        IntPtr surfacePtr = IntPtr.Zero;
        DirectN.IDirect3DDevice9 device = null;

        try
        {
            while (!token.IsCancellationRequested)
            {
                SendSample(blockingCollection, token);

                var sample = blockingCollection.Take(token);
                DIRECT3DSURFACE9 sampleSurface = null;
                IMFMediaBuffer mediaBuffer = null;

                try
                {
                    ThrowIfFail(sample.ConvertToContiguousBuffer(out mediaBuffer), token);
                    ThrowIfFail(MFExtern.MFGetService(mediaBuffer, MFServices.MR_BUFFER_SERVICE, typeof(DIRECT3DSURFACE9).GUID, out var obj), token);
                    // The buffer service returns the surface behind the decoded sample.
                    sampleSurface = obj as DIRECT3DSURFACE9;

                    if (surface == null)
                    {
                        ThrowIfFail(sampleSurface.GetDevice(out device), token);
                        // Created once, using the size known at the first sample.
                        ThrowIfFail(device.CreateRenderTarget((uint)ImageWidth, (uint)ImageHeight, D3DFORMAT.D3DFMT_X8R8G8B8, D3DMULTISAMPLE_TYPE.D3DMULTISAMPLE_NONE, 0, true, out surface, IntPtr.Zero), token);

                        surfacePtr = Marshal.GetIUnknownForObject(surface);
                    }

                    ThrowIfFail(device.StretchRect(sampleSurface, IntPtr.Zero, surface, IntPtr.Zero, D3DTEXTUREFILTERTYPE.D3DTEXF_NONE), token);

                    await UpdateImageSource(surfacePtr);
                }
                finally
                {
                    SafeRelease(mediaBuffer);
                    SafeRelease(sample);
                    SafeRelease(sampleSurface);
                }
            }
        }
        catch
        {
            // Ends the decoder too, so no further samples are queued.
            try { blockingCollection.CompleteAdding(); } catch { }
        }
        finally
        {
            SafeRelease(surfacePtr);
            SafeRelease(surface);
            SafeRelease(device);
        }
    }

    /// <summary>
    /// Posts a callback to the UI thread and completes when it runs, so the render loop advances at
    /// most one frame per UI dispatch.
    /// </summary>
    private async Task UpdateImageSource(IntPtr surface)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
        {
            tcs.SetResult(true);
        });

        await tcs.Task;
    }

    /// <summary>
    /// Same pacing as the surface overload, used by the software path while its buffer is locked.
    /// </summary>
    private async Task UpdateImageSource(IntPtr surface, int frameIndex)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
        {
            tcs.SetResult(true);
        });

        await tcs.Task;
    }

    /// <summary>
    /// Start H264 Decode.
    /// </summary>
    /// <param name="subtype"></param>
    /// <param name="token"></param>
    private void StartH264Decode(Guid subtype, CancellationToken token)
    {
        // Decoder thread for one session. It builds and configures the transform, starts the
        // matching render task, then blocks in ReadDataBytes until cancellation or an error.
        IMFTransform transform = null;
        var blockingCollection = new BlockingCollection<IMFSample>();
        var d3dAware = false;

        // Media Foundation is started once and shared by later sessions.
        if (!MediaFoundationHelper.IsStarted())
        {
            MediaFoundationHelper.Startup();
        }

        try
        {
            IMFAttributes attributes = null;
            try
            {
                // The H264 decoder is set to low latency. A nonzero MF_SA_D3D_AWARE value means it
                // can decode into Direct3D surfaces, which selects D3DProcess.
                if (subtype == MFMediaType.H264)
                {
                    transform = (IMFTransform)new MSH264DecoderMFT();

                    ThrowIfFail(transform.GetAttributes(out attributes), token);
                    ThrowIfFail(attributes.SetUINT32(MFAttributesClsid.MF_LOW_LATENCY, 1), token);

                    ThrowIfFail(attributes.GetUINT32(MFAttributesClsid.MF_SA_D3D_AWARE, out var majorVersion), token);
                    if (majorVersion != 0)
                    {
                        d3dAware = true;

                        if (!Direct3DDeviceHelper.IsInitialized())
                        {
                            Direct3DDeviceHelper.InitializeDevice();
                        }

                        // Once the decoder has the Direct3D manager, its output samples hold
                        // surfaces rather than system memory.
                        ThrowIfFail(transform.ProcessMessage(MFTMessageType.SetD3DManager, Direct3DDeviceHelper.GetMonitorHandle()), token);
                    }
                }
                else if (subtype == MFMediaType.MJPG)
                {
                    // The MJPEG decoder gets low latency but no Direct3D manager, so it always
                    // uses SWProcess.
                    transform = (IMFTransform)new MSMJPGDecoderMFT();

                    ThrowIfFail(transform.GetAttributes(out attributes), token);
                    ThrowIfFail(attributes.SetUINT32(MFAttributesClsid.MF_LOW_LATENCY, 1), token);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            finally
            {
                SafeRelease(attributes);
            }

            IMFMediaType inputMediaType = null;
            try
            {
                ThrowIfFail(MFExtern.MFCreateMediaType(out inputMediaType), token);
                ThrowIfFail(inputMediaType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video), token);
                ThrowIfFail(inputMediaType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, subtype), token);
                // For MJPEG this size comes from the first JpegFrame. For H264 it is whatever the
                // fields hold at start-up.
                ThrowIfFail(MFExtern.MFSetAttributeSize(inputMediaType, MFAttributesClsid.MF_MT_FRAME_SIZE, ImageWidth, ImageHeight), token);
                ThrowIfFail(transform.SetInputType(0, inputMediaType, MFTSetTypeFlags.None), token);
            }
            finally
            {
                SafeRelease(inputMediaType);
            }

            IMFMediaType outputMediaType = null;
            try
            {
                ThrowIfFail(MFExtern.MFCreateMediaType(out outputMediaType), token);
                ThrowIfFail(outputMediaType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video), token);
                // NV12 output matches the type ProcessVideo picks after a stream change and the
                // input SetupVideoProcessorMFT declares.
                ThrowIfFail(outputMediaType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.NV12), token);
                ThrowIfFail(MFExtern.MFSetAttributeSize(outputMediaType, MFAttributesClsid.MF_MT_FRAME_SIZE, ImageWidth, ImageHeight), token);
                ThrowIfFail(transform.SetOutputType(0, outputMediaType, MFTSetTypeFlags.None), token);
            }
            finally
            {
                SafeRelease(outputMediaType);
            }

            ThrowIfFail(transform.GetInputStatus(0, out var flags), token);
            // Any status other than exactly AcceptData aborts setup.
            if (flags != MFTInputStatusFlags.AcceptData)
            {
                throw new Exception("Transform.GetInputStatus");
            }

            // Flush, begin-streaming and start-of-stream are sent in this order only after both
            // types are set.
            ThrowIfFail(transform.ProcessMessage(MFTMessageType.CommandFlush, IntPtr.Zero), token);
            ThrowIfFail(transform.ProcessMessage(MFTMessageType.NotifyBeginStreaming, IntPtr.Zero), token);
            ThrowIfFail(transform.ProcessMessage(MFTMessageType.NotifyStartOfStream, IntPtr.Zero), token);

            // The render task starts before this thread blocks, and both share the sample queue
            // and token.
            if (d3dAware)
            {
                Task.Run(() => D3DProcess(blockingCollection, token));
            }
            else
            {
                Task.Run(() => SWProcess(blockingCollection, token));
            }

            ReadDataBytes(transform, blockingCollection, token);
        }
        catch (Exception ex)
        {
            // A failure not caused by Close clears the shown image on the UI thread.
            if (!token.IsCancellationRequested)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => UpdateImageSource(null));
            }
        }
        finally
        {
            // The decoder and any decoded samples never drawn are released before the queue is
            // disposed.
            SafeRelease(transform);

            foreach (var item in blockingCollection.ToArray())
            {
                SafeRelease(item);
            }

            blockingCollection.Dispose();
        }
    }

    /// <summary>
    /// Drops the managed wrapper's COM reference. Null is ignored.
    /// </summary>
    private void SafeRelease(object value)
    {
        if (value != null)
        {
            Marshal.ReleaseComObject(value);
        }
    }

    /// <summary>
    /// Sets up the video processor transform to convert NV12 to RGB24 at the current
    /// ImageWidth×ImageHeight, then starts streaming with the same message order as the decoder.
    /// </summary>
    private void SetupVideoProcessorMFT(IMFTransform transform, CancellationToken token)
    {
        IMFMediaType inputMediaType = null;
        IMFMediaType outputMediaType = null;

        // Three bytes per pixel plus width mod 4. For example, width 1278 gives 3834 + 2 = 3836,
        // and width 1920 gives 5760 + 0 = 5760.
        imageStride = ImageWidth * 3 + ImageWidth % 4;

        try
        {
            ThrowIfFail(MFExtern.MFCreateMediaType(out inputMediaType), token);
            ThrowIfFail(inputMediaType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video), token);
            ThrowIfFail(inputMediaType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.NV12), token);
            ThrowIfFail(MFExtern.MFSetAttributeSize(inputMediaType, MFAttributesClsid.MF_MT_FRAME_SIZE, ImageWidth, ImageHeight), token);
            ThrowIfFail(transform.SetInputType(0, inputMediaType, MFTSetTypeFlags.None), token);

            ThrowIfFail(MFExtern.MFCreateMediaType(out outputMediaType), token);
            ThrowIfFail(outputMediaType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video), token);
            ThrowIfFail(outputMediaType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.RGB24), token);
            ThrowIfFail(MFExtern.MFSetAttributeSize(outputMediaType, MFAttributesClsid.MF_MT_FRAME_SIZE, ImageWidth, ImageHeight), token);
            ThrowIfFail(outputMediaType.SetUINT32(MFAttributesClsid.MF_MT_DEFAULT_STRIDE, imageStride), token);

            ThrowIfFail(transform.SetOutputType(0, outputMediaType, MFTSetTypeFlags.None), token);

            ThrowIfFail(transform.GetInputStatus(0, out var flags), token);
            // As with the decoder, any status other than AcceptData aborts setup. SWProcess's
            // catch then completes its queue.
            if (flags != MFTInputStatusFlags.AcceptData)
            {
                throw new Exception("Transform.GetInputStatus");
            }

            ThrowIfFail(transform.ProcessMessage(MFTMessageType.CommandFlush, IntPtr.Zero), token);
            ThrowIfFail(transform.ProcessMessage(MFTMessageType.NotifyBeginStreaming, IntPtr.Zero), token);
            ThrowIfFail(transform.ProcessMessage(MFTMessageType.NotifyStartOfStream, IntPtr.Zero), token);
        }
        finally
        {
            SafeRelease(inputMediaType);
            SafeRelease(outputMediaType);
        }
    }

    /// <summary>
    /// Source is a WPF dependency property, so this must run on the control's dispatcher thread.
    /// Open, Close and the decoder's error path call it.
    /// </summary>
    private void UpdateImageSource(System.Windows.Media.ImageSource source)
    {
        _imageInit = source == null;
        Source = source;
    }

    /// <summary>
    /// The IImageLayout members pass straight through to the Image's own layout properties.
    /// </summary>
    System.Windows.Media.Stretch IImageLayout.Stretch { get => Stretch; set => Stretch = value; }

    HorizontalAlignment IImageLayout.HorizontalAlignment { get => HorizontalAlignment; set => HorizontalAlignment = value; }

    VerticalAlignment IImageLayout.VerticalAlignment { get => VerticalAlignment; set => VerticalAlignment = value; }

    /// <summary>
    /// Pool-thread entry for H264. It reads the token from _cts at run time and starts the H264
    /// decoder with it.
    /// </summary>
    void TryOpenVideoStream()
    {
        StartH264Decode(MFMediaType.H264, _cts.Token);
    }
    #endregion
}
