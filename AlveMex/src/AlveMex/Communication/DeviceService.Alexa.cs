using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
/// <summary>
/// The Alexa part of DeviceService: a recorded request goes to the project's Alexa source.
/// </summary>
internal sealed partial class DeviceService
{
    internal async Task<SpeechRecognizerResponse> UploadStreamAsync(Stream stream, CancellationToken cancellationToken)
    {
        // Throws when no Alexa source is registered.
        return await System.Linq.Enumerable.First<AlexaVoiceService>(System.Linq.Enumerable.OfType<AlexaVoiceService>(this.sources)).Recognize(stream, cancellationToken);
    }
}
}
