using System;
namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Describes raw PCM. The format values are stored exactly as given and never checked against
    /// the payload length.
    /// </summary>
    public class PCMFrame : AudioFrame
    {
        public int SampleRate { get; }
        public int BitsPerSample { get; }
        public int Channels { get; }

        public PCMFrame(TimeSpan timestamp, ArraySegment<byte> frameSegment, int sampleRate, int bitsPerSample, int channels)
            : base(timestamp, frameSegment)
        {
            SampleRate = sampleRate;
            BitsPerSample = bitsPerSample;
            Channels = channels;
        }
    }
}
