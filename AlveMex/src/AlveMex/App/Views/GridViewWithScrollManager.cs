using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Device = Xamarin.Forms.Device;
using GridView = Xamarin.Forms.Extended.GridView;

namespace AlveMex.App.Views
{
    /// <summary>
    /// Grid that downloads icons only for the rows on screen once scrolling settles, caches each
    /// download by URL and disposes the native images when the items source is replaced.
    /// </summary>
    public class GridViewWithScrollManager : GridView
    {
        public GridViewWithScrollManager()
        {
            _httpClient = new NativeHttpClient();
            _imageManager = AppManagerBase.Current.CreateImageManager();
            this.Scroll += OnScrollChanged;
        }
 
        private bool _isScrollManagerEnabled;

        public bool IsScrollManagerEnabled
        {
            get{ return _isScrollManagerEnabled; }
            set{ _isScrollManagerEnabled = value; }
        }
 
        private CancellationTokenSource _scrollManagerCancellationTokenSource;
        /// <summary>
        /// Starts out already cancelled, so a view update that runs before the first
        /// CancelDownloads sees cancellation and assigns no icons.
        /// </summary>
        private CancellationToken _scrollManagerCancellationToken = new CancellationToken(true);
        /// <summary>
        /// True forces the next scroll event to start a download pass even when the visible range
        /// has not moved.
        /// </summary>
        private bool _isCollectionChangedCalled = true;
        private ScrollEventArgs _lastScrollEventArgs = null;
        private readonly HttpClient _httpClient;
        private ElementController _settings;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Keyed by icon URL. A download is stored as soon as it starts, so rows that share a URL
        /// reuse one task instead of downloading it again.
        /// </summary>
        private ConcurrentDictionary<string, Task<object>> _imageCache = new ConcurrentDictionary<string, Task<object>>();
        private CancellationTokenSource _downloadCancellation;
        private readonly IImageManager _imageManager;
        private List<SelectorItem> _itemsSourceCopy;

        private HttpClient GetHttpClient() => _httpClient;

        internal ElementController GetSettings() => _settings;

        internal void SetSettings(ElementController settings)
        {
            _settings = settings;
        }
 
        /// <summary>
        /// Replays the last scroll position, for example after downloads were paused while settings
        /// were inactive.
        /// </summary>
        public void ResumeDownloads()
        {
            ScrollEventArgs scrollEventArgs = _lastScrollEventArgs;
            if (scrollEventArgs != null)
                OnScrollChanged(this, scrollEventArgs);
        }
 
        /// <summary>
        /// Throws KeyNotFoundException when the URL is not cached, so check HasImageCached first.
        /// </summary>
        public Task<object> GetCachedImage(string url)
            => _imageCache[url];

        public bool HasImageCached(string url)
            => _imageCache.ContainsKey(url);

        public void CancelDownloads()
        {
            // The scroll token is swapped for a fresh one below, so icons from the old list are
            // not applied and later passes still get a live token.
            StopDownloadTask();
            if (_scrollManagerCancellationTokenSource != null && !_scrollManagerCancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    _scrollManagerCancellationTokenSource.Cancel();
                    _scrollManagerCancellationTokenSource.Dispose();
                }
                catch
                {
                }
            }

            _scrollManagerCancellationTokenSource = new CancellationTokenSource();
            _scrollManagerCancellationToken = _scrollManagerCancellationTokenSource.Token;
            // Makes the next scroll event start a download pass even when the visible range is
            // unchanged.
            _isCollectionChangedCalled = true;
        }

        private void StopDownloadTask()
        {
            if (_downloadCancellation != null && !_downloadCancellation.IsCancellationRequested)
            {
                try
                {
                    _downloadCancellation.Cancel();
                    _downloadCancellation.Dispose();
                }
                catch
                {
                }

                // Cleared only when a cancel was issued; an already-cancelled source is left in
                // place.
                _downloadCancellation = null;
            }
        }

        /// <summary>
        /// Must run before new downloads start. It disposes the old list's native images and every
        /// finished bitmap, then empties the cache.
        /// </summary>
        private void ClearImageCache()
        {
            foreach (var item in _itemsSourceCopy)
            {
                if (item.Icon is NativeImageSource nativeImageSource)
                {
                    _imageManager.DisposeNativeImage(nativeImageSource.Source);
                }
            }
            // Null is the signal that the cleanup is done, so OnScrollChanged calls this only once
            // per source change.
            _itemsSourceCopy = null;
            foreach (var cachedImageTask in _imageCache.Values)
            {
                // Unfinished tasks are skipped. Their bitmaps are not disposed here.
                if (cachedImageTask.IsCompleted)
                {
                    var cachedImageValue = cachedImageTask.Result;
                        _imageManager.DisposeNativeBitmap(cachedImageValue);
                }
            }
            _imageCache.Clear();

            if (Device.RuntimePlatform == "WPF")
            {
                try
                {
                    GC.Collect();
                }
                catch{}
            }
        }

        /// <summary>
        /// Returns null on an empty body or any failure, and a null result is cached like any
        /// other. Only a cancelled download is removed from the cache, so it can be fetched again
        /// later.
        /// </summary>
        private async Task<object> LoadCachedImageAsync(string imageUrl, CancellationToken cancellationToken)
        {
            Stream imageStream = null;
 
            try
            {
                var stream = await GetIconStream(imageUrl, cancellationToken);
                try
                {
                    // Turns a null stream into an exception so it reaches the catch below and the
                    // result is null.
                    if (stream == null)
                        throw new NullReferenceException();
                    
                    // The body is copied into memory so the network stream can be released before
                    // the bitmap is decoded on the main thread.
                    imageStream = new MemoryStream();
                    await stream.CopyToAsync(imageStream);
                    imageStream.Position = 0;
                    if (imageStream.Length <= 0)
                        return (object)null;
                }
                finally
                {
                    stream?.Dispose();
                }

                var tcs = new TaskCompletionSource<object>();
                // Native bitmaps and item icons are created on the UI thread. The task source
                // brings the result back to this thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var imageValue = await _imageManager.GetNativeBitmap(imageStream);
                        // Set before the matching items are updated, so a failure while assigning
                        // icons does not fail the cached task.
                        tcs.SetResult(imageValue);

                        try
                        {
                            var matchingItems =
                                ItemsSource?.Where(a => a.Icon is PlaceholderImageSource f && f?.Uri == imageUrl)
                                    .ToArray();
                            foreach (var item in matchingItems)
                            {
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    item.Icon = new NativeImageSource(imageUrl)
                                    {
                                        Source = _imageManager.GetNativeImage(imageValue)
                                    };
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
                return await tcs.Task;
            }
            catch (Exception ex)
            {
                // Only a cancelled download is removed, so it is retried on a later pass. Other
                // failures stay cached as null and are not retried.
                if (ex is TaskCanceledException || ex is OperationCanceledException || cancellationToken.IsCancellationRequested)
                    _imageCache.TryRemove(imageUrl, out _);
                return (object)null;
            }
            finally
            {
                imageStream?.Dispose();
            }
        }
 
        protected virtual async Task<Stream> GetIconStream(
          string iconUrl,
          CancellationToken cancellationToken)
        {
            // Credentials in the URL, for example user:pass@host, are sent as a Basic
            // Authorization header. They are then stripped from the URI that is requested.
            var ubuilder = new UriBuilder(iconUrl);
            if (string.IsNullOrEmpty(ubuilder.UserName) && string.IsNullOrEmpty(ubuilder.Password))
            {
                var responseB =
                    await GetHttpClient().GetAsync(iconUrl, cancellationToken);
                return await responseB.Content.ReadAsStreamAsync();
            }

            using var request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;
            // For user "a" and password "b" the header is "Basic " followed by the Base64 of
            // "a:b", which is "YTpi".
            request.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ubuilder.UserName + ":" + ubuilder.Password)));
            ubuilder.UserName = null;
            ubuilder.Password = null;
            request.RequestUri = ubuilder.Uri;
            var response = await GetHttpClient().SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // Only the credentialed path checks the status code. The plain path streams the body
            // of any response.
            response.EnsureSuccessStatusCode(); 
            return await response.Content.ReadAsStreamAsync();
        }

        protected override void OnItemsSourceChanging(object oldValue, object newValue)
        {
            CancelDownloads();

            // Keeps the outgoing list so the next scroll event can dispose its images. The cleanup
            // is deferred to OnScrollChanged, which holds the lock.
            _itemsSourceCopy = ItemsSource;

            base.OnItemsSourceChanging(oldValue, newValue);
        }

        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private void OnScrollChanged(object sender, ScrollEventArgs args)
        {
            lock (_lockObject)
            {
                // A non-null copy means the items source changed since the last scroll event.
                var imageCacheCleared = _itemsSourceCopy != null;
                if (imageCacheCleared)
                {
                    ClearImageCache();
                }
                
                if (IsScrollManagerEnabled)
                {
                    var lastScrollEventArgs = _lastScrollEventArgs;
                    var scrollChanged = lastScrollEventArgs is null ||
                                        (lastScrollEventArgs.FirstVisibleItem != args.FirstVisibleItem ||
                                         lastScrollEventArgs.VisibleItemCount != args.VisibleItemCount);
                    // Stored before the IsActive check so ResumeDownloads can replay the newest
                    // position.
                    _lastScrollEventArgs = args;
                    // GetSettings must have been set before scroll events arrive, or this throws.
                    if (!GetSettings().IsLoaded)
                        return;
    
                    // Any pass already running is cancelled and replaced, so only the newest range
                    // is downloaded.
                    if (imageCacheCleared || _isCollectionChangedCalled || scrollChanged)
                    {
                        StopDownloadTask();
                        _isCollectionChangedCalled = false;
                        _downloadCancellation = new CancellationTokenSource();
                        var downloadCancellationToken = _downloadCancellation.Token;
                        Task.Run(() => HandleScrollStartedAsync(args, downloadCancellationToken));
                    }
                }
            }
        }

        private async Task HandleScrollStartedAsync(
          ScrollEventArgs args,
          CancellationToken cancellationToken)
        {
            try
            {
                var firstVisibleItem = args.FirstVisibleItem;
                var visibleItemCount = args.VisibleItemCount;
                // The 500 ms delay is the debounce. A newer scroll event cancels this token before
                // the delay ends, so only a settled position proceeds.
                await Task.Delay(500, cancellationToken);
 
                if (GetSettings().IsLoaded)
                {
                    await UpdateDataAfterScroll(firstVisibleItem, visibleItemCount, cancellationToken);
                    if (GetSettings().IsLoaded)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        Device.BeginInvokeOnMainThread(() =>
                            UpdateViewAfterScroll(firstVisibleItem, visibleItemCount, _scrollManagerCancellationToken));
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                App.Current.Manager.ShowToast(ex.Message);
            }
        }


        /// <summary>
        /// Hook for subclasses to load data for the visible range before icons are resolved. The
        /// default does nothing.
        /// </summary>
        protected virtual Task UpdateDataAfterScroll(
          int firstVisibleItem,
          int visibleItemCount,
          CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected virtual void UpdateViewAfterScroll(
          int firstVisibleItem,
          int visibleItemCount,
          CancellationToken cancellationToken)
        {
            var buildTaskRerun = false;
        
            {
                for (var index = firstVisibleItem;
                    index < firstVisibleItem + visibleItemCount;
                    ++index)
                {
                    // Guards against a range that runs past the end of a list that has since
                    // become shorter.
                    if (index < ItemsSource.Count)
                    {
                        var selectorItem = ItemsSource[index];
 
                        {
                            if (selectorItem.Icon is PlaceholderImageSource f && f?.Uri is string uri && !string.IsNullOrEmpty(uri))
                            {
                                Task<object> imageLoaderTask;

                                if (_imageCache.TryGetValue(uri, out imageLoaderTask))
                                {
                                    if (imageLoaderTask.IsCompleted)
                                    {
                                        {
                                            // A null result means the download failed or was
                                            // empty, so the row keeps its URI icon.
                                            if (imageLoaderTask.Result != null &&
                                                !(selectorItem.Icon is NativeImageSource)) {
                                                selectorItem.Icon = new NativeImageSource(uri)
                                                {
                                                    Source = _imageManager.GetNativeImage(imageLoaderTask.Result)
                                                };
                                              }
                                        }
                                    }
                                    else if (imageLoaderTask.IsCanceled)
                                    {
                                        _imageCache.TryRemove(uri, out _);
                                        buildTaskRerun = true;
                                    }
                                }
                                else
                                {
                                    buildTaskRerun = true;
                                }
                            }
                        }
                    }
                }
            }
            
            // A single pass downloads every missing URL in the range.
            if (buildTaskRerun)
            {
                Task.Run(() => DownloadAfterScroll(firstVisibleItem, visibleItemCount, cancellationToken)); 
            }
        }

        /// <summary>
        /// Runs on a background thread and reads ItemsSource without the lock. Each URL is started
        /// once, and existing entries, including null results, are skipped.
        /// </summary>
        protected void DownloadAfterScroll(
            int firstVisibleItem,
            int visibleItemCount,
            CancellationToken cancellationToken)
        {
            for (int index = firstVisibleItem;
                index < firstVisibleItem + visibleItemCount;
                ++index)
            {
                if (index < ItemsSource.Count)
                {
                    string imageUrl;
                    if (ItemsSource[index].Icon is PlaceholderImageSource f && f?.Uri is { } && !string.IsNullOrEmpty(imageUrl = f?.Uri))
                    {
                        if (_imageCache.TryGetValue(imageUrl, out var imageTaskTask))
                        {
                            continue;
                        }

                        var imageTask = LoadCachedImageAsync(imageUrl, cancellationToken);
                        // The task is stored after it has started, so a download that finishes
                        // synchronously and removes itself may be stored here again.
                        _imageCache[imageUrl] = imageTask;
                    }
                }
            }
        }
    }
}
