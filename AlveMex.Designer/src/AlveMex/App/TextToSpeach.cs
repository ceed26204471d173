/*
 * Turns text into speech with a shared WinRT speech synthesizer and writes the synthesized stream
 * to a file, replacing any file already at that path.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace AlveMex.App
{
	internal static class TextToSpeach
	{
		/// <summary>
		/// Lazy creates the synthesizer on the first call, and every later call reuses that one
		/// instance.
		/// </summary>
		private static readonly Lazy<Windows.Media.SpeechSynthesis.SpeechSynthesizer> speechSynthesizer =
			new Lazy<Windows.Media.SpeechSynthesis.SpeechSynthesizer>();

		public static async Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken)
		{
			using (var stream = await speechSynthesizer.Value.SynthesizeTextToStreamAsync(text))
			using (var streamForRead = stream.AsStreamForRead())
			using (var f = File.Create(filePath))
			{
				// Copies the whole synthesized stream synchronously into the new file.
				streamForRead.CopyTo(f);
			}
		}
	}
}
