/*
 * Runs a voice interaction with a popup. Start begins a round that records until silence and shows
 * a live voice level. The round then uploads the audio, plays any spoken reply, and either
 * finishes the popup or starts another round when the reply expects more speech. Stop cancels the
 * shared token, which ends the current round and any further rounds.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.App
{
    public class AlexaHandler
    {
        CancellationTokenSource cts;
        IAlexaPopup alexaPopup;

        public AlexaHandler(IAlexaPopup alexaPopup)
        {
            this.alexaPopup = alexaPopup;
        }

        /// <summary>
        /// Runs one listening round. Errors other than cancellation close the popup and show an
        /// alert, and the recorder is disposed on every path.
        /// </summary>
        async void RunAsync(CancellationToken cancellationToken)
        {
            bool alreadyFinished = false;
            var a = alexaPopup.GetA();
            var a20 = 20.0;
            var a40 = 40.0;
            // Slope that maps the clamped 20–40 dB range linearly from a down to 0. For example,
            // with a = 10 and 30 dB, (30 - 20) * -0.5 + 10 = 5.
            var aa = (0.0 - a) / (a40 - a20);
            IAlexaRecorder recorder = null;
            alexaPopup.ShowSpeakNow();
            try
            {
                var sw = DateTime.Now;
                recorder = alexaPopup.CreateRecorder();
                await recorder.StartAsync(cancellationToken);
                // Recording continues until silence is reported after more than two seconds have
                // passed, so a quiet start doesn't end capture, or until cancellation.
                while (!(recorder.SilenceDetected && DateTime.Now.Subtract(sw).TotalSeconds > 2) && !cancellationToken.IsCancellationRequested)
                {
                    await recorder.RefreshAsync();
                    if (!double.IsNaN(recorder.Rmsdb))
                    {
                        var db = recorder.Rmsdb;
                        if (db < a20)
                            db = a20;
                        if (db > a40)
                            db = a40;
                        var pa = (db - a20) * aa + a;
                        alexaPopup.UpdateVoiceLevelDisplay(pa);
                    }
                    // Cancellation during this delay throws TaskCanceledException, which is caught
                    // below without an alert.
                    await Task.Delay(150, cancellationToken);
                }
                await recorder.StopAsync();
                if (cancellationToken.IsCancellationRequested)
                    return;
                alexaPopup.ShowWorking();
                using var str = recorder.GetStream();
                Communication.SpeechRecognizerResponse resp = await Task.Run(() => Communication.DeviceService.Current.UploadStreamAsync(str, cancellationToken));
                var shouldSpeak = resp.HasSpeakDirective;
                var execAndShowResponseCard = resp.HasExpectSpeechDirective;
                if (shouldSpeak)
                {
                    alexaPopup.ShowResponding();
                    await Task.Run(() => alexaPopup.Speak(resp.Audio));
                }
                // When the reply expects speech, Finish is skipped and a new round starts after
                // the finally block, following a two-second pause if audio was played.
                if (execAndShowResponseCard)
                {
                    if (shouldSpeak)
                    {
                        await Task.Delay(2000, cancellationToken);
                    }
                    alreadyFinished = true;
                }
                else
                {
                    alexaPopup.Finish();
                }
            }
            catch (TaskCanceledException) { }
            catch (Exception ex)
            {
                alexaPopup.Finish();
                await Communication.DeviceService.Current.DisplayAlert("Alexa Error", ex.Message, null, "OK");
            }
            finally
            {
                if (recorder != null)
                {
                    recorder.Dispose();
                    recorder = null;
                }
            }
            // The chained round reuses the same token, so Stop also ends later rounds.
            if (alreadyFinished && !cancellationToken.IsCancellationRequested)
                RunAsync(cancellationToken);

        }
        public void Start()
        {
            // Each Start creates a new token source, which Stop cancels and disposes.
            cts = new CancellationTokenSource();
            RunAsync(cts.Token);
        }
        public void Stop()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
        }
    }
}
