/*
 * Plays in-memory WAV audio and returns a task that completes when playback ends, fails or is
 * cancelled. The stream's bytes are copied into a WinRT in-memory stream that backs the player's
 * media source, and the end, failure and cancellation callbacks all finish one shared completion
 * source.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Playback;
using Windows.Storage.Streams;

static class AsyncStreamReader
{
    public static async Task PlayStreamAsync(Stream stream, CancellationToken cancellationToken)
    {
        var completionSource = new TaskCompletionSource<bool>();
        var player = new MediaPlayer();
        IRandomAccessStream ramStream = new InMemoryRandomAccessStream();
        player.AudioDevice = null;
        var writeStream = ramStream.AsStreamForWrite();
        // The stream must be a MemoryStream or the cast throws, and ToArray copies the whole
        // buffer whatever the stream's current position.
        writeStream.Write(((MemoryStream)stream).ToArray(), 0, (int)stream.Length);
        writeStream.Flush();
        ramStream.Seek(0);
        player.Source = Windows.Media.Core.MediaSource.CreateFromStream(ramStream, "audio/wav");
        player.MediaEnded += (s, a) =>
        {
            // TrySetResult is used because cancellation may already have completed the task.
            completionSource.TrySetResult(true);
        };
        player.MediaFailed += (s, a) =>
        {
            completionSource.TrySetResult(false);
        };

        // Cancelling pauses the player and completes the task normally, so the awaiting caller
        // sees no OperationCanceledException.
        using (cancellationToken.Register(() =>
        {
            if (player.CurrentState == MediaPlayerState.Playing)
            {
                player.Pause();
            }
            completionSource.TrySetResult(false);
        }))
        {
            player.Play();
            await completionSource.Task;
        }
    }
}
