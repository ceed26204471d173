using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.App
{
    /// <summary>
    /// The platform's Alexa screen (Android RecordAudioActivity) that AlexaHandler drives.
    /// </summary>
    public interface IAlexaPopup
    {
        IAlexaRecorder CreateRecorder();
        double GetA();
        void ShowSpeakNow();
        void ShowWorking();
        void ShowResponding();
        void UpdateVoiceLevelDisplay(double level);
        Task Speak(Stream stream);
        void Finish();
    }

    /// <summary>
    /// Records the spoken request and reports its level (Rmsdb) and the silence after it.
    /// </summary>
    public interface IAlexaRecorder : IDisposable
    {
        bool SilenceDetected { get; }
        double Rmsdb { get; }
        Task StartAsync(CancellationToken cancellationToken);
        Task RefreshAsync();
        Task StopAsync();
        Stream GetStream();
    }
}
