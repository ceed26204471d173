/*
 * Plays an audio stream to completion with a WinRT MediaPlayer and exposes playback as an
 * awaitable Task. One TaskCompletionSource is completed by whichever comes first: the end of the
 * media, a playback failure, or cancellation. The event handlers, the cancellation callback and
 * the finally block all share the player and that source.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage.Streams;

namespace AlveMex.App
{
	internal static class AudioPlayer
	{
		// Based on https://docs.microsoft.com/en-us/uwp/api/windows.media.playback.mediaplayer
		// and https://docs.microsoft.com/en-us/uwp/api/windows.media.playback.mediaplayer.mediafailed#examples
		public static async Task PlayAudio(Stream stream, CancellationToken cancellationToken)
		{
			MediaPlayer player = null;
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

			// TrySetResult and TrySetException let whichever of end, failure or cancellation comes
			// first win, and make later calls no-ops; the null check covers events raised after
			// tcs is cleared.
			void OnMediaEnded(MediaPlayer sender, object args) => tcs?.TrySetResult(true);
			void OnMediaFailed(MediaPlayer sender, MediaPlayerFailedEventArgs args)
				=> tcs?.TrySetException(new Exception($"MediaPlayer Failed '{args.ErrorMessage}'"));

			try
			{
				using (var randomAccessStream = stream.AsRandomAccessStream())
				{
					player = new MediaPlayer();
					// The stream is always declared as MPEG audio.
					player.Source = MediaSource.CreateFromStream(randomAccessStream, "audio/mpeg");
					player.MediaEnded += OnMediaEnded;
					player.MediaFailed += OnMediaFailed;

					player.Play();

					// Stop playback and complete if the task is cancelled
					using (var ctr = cancellationToken.Register(() =>
					{
						try
						{
							if (player != null)
							{
								player.Pause();
								player.Source = null;
							}
						}
						catch { }

						// Cancellation completes with a result rather than an exception, so a
						// cancelled call returns normally.
						tcs?.TrySetResult(true);
					}))
					{
						await tcs.Task;
					}

					// Clearing tcs turns any late MediaEnded or MediaFailed callbacks into no-ops.
					tcs = null;
				}
			}
			finally
			{
				// Runs on success, failure and cancellation alike, so the handlers are detached
				// before the player is disposed.
				if (player != null)
				{
					player.MediaEnded -= OnMediaEnded;
					player.MediaFailed -= OnMediaFailed;
					player.Dispose();
					player = null;
				}
			}
		}
	}
}
