using System;
using System.Threading.Tasks;
using Android.Media;
using Java.Util.Concurrent.Atomic;
using Math = System.Math;
using AlveMex.App;

namespace AlveMex.SpeechUtils
{
    /// <summary>
    /// Abstract Audio recorder, wraps an actual <see cref="SpeechRecord"/>, which is Android's implementation of
    /// raw audio recording.
    /// </summary>
    abstract class AbstractAudioRecorder : AudioRecorder
    {

        protected const AudioSource DEFAULT_AUDIO_SOURCE = AudioSource.VoiceRecognition;
        protected const int DEFAULT_SAMPLE_RATE = 16000;
        protected const short RESOLUTION_IN_BYTES = 2;
        protected const short CHANNELS = 1; // Android only suppots mono

        /**
         * The audio encoding is PCM signed 16 bits, and according to Android documentation, is
         * "guaranteed to be supported by devices".
         */
        const Android.Media.Encoding RESOLUTION = Android.Media.Encoding.Pcm16bit;

        /**
         * Constant to multiply the calculated buffer size by.
         */
        const int BUFFER_SIZE_MULTIPLIER = 4;
        /**
         * The default audio recording buffer length.
         */
        const int DEFAULT_BUFFER_LENGTH_IN_MILLIS = 35000; // 35 seconds

        /**
         * Our actual recorder instance.
         */
        SpeechRecord mRecorder;

        double mAvgEnergy;
        readonly int mSampleRate;
        readonly int mSamplesInOneSec;
        readonly int mSamplesInOneMilliSec;

        readonly bool mAlwaysListen;
        SUState mState;
        readonly byte[] mRecording;
        int mRecordedLength;
        bool mRecordingBufferIsFullWithData;

        readonly int mRecordingBufferLengthMillis;

        int mConsumedLength;

        byte[] mBuffer;
        public abstract string getWsArgs();
        private readonly object syncLock = new object();
        AtomicLong mRecordedSessionId = new AtomicLong(0);
        AtomicLong mConsumedSessionId = new AtomicLong(0);
        protected AbstractAudioRecorder(AudioSource audioSource, int sampleRate, int recordingBufferLengthMillis, bool alwaysListen)
        {
            mSampleRate = sampleRate;

            mSamplesInOneSec = RESOLUTION_IN_BYTES * mSampleRate; //44100
            mSamplesInOneMilliSec = (int)(mSamplesInOneSec / 1000.0); //44.1 (i.e. 44.1 samples per milli)

            mRecordingBufferLengthMillis = recordingBufferLengthMillis;

            mRecording = new byte[mSamplesInOneMilliSec * mRecordingBufferLengthMillis];

            mAlwaysListen = alwaysListen;
        }

        protected AbstractAudioRecorder(AudioSource audioSource, int sampleRate) : this(audioSource, sampleRate, DEFAULT_BUFFER_LENGTH_IN_MILLIS, false)
        {
        }

        protected SpeechRecord createRecorder(AudioSource audioSource, int sampleRate,
            int bufferSize)
        {

            if (mRecorder != null)
            {
                Release();
            }

            mRecorder = new SpeechRecord(audioSource, sampleRate, ChannelIn.Mono, RESOLUTION, bufferSize, false, false, false);//Wide Band


            if (getSpeechRecordState() != Android.Media.State.Initialized)
            {
                throw new Exception("SpeechRecord initialization failed");
            }


            return mRecorder;
        }

        protected void createBuffer(int framePeriod)
        {
            mBuffer = new byte[framePeriod * RESOLUTION_IN_BYTES];
        }

        protected int getBufferSize()
        {
            int bufferSize = AudioRecord.GetMinBufferSize(mSampleRate, ChannelIn.Mono, RESOLUTION);
            if (bufferSize == unchecked((int)AudioRecordError.BadValue))
            {
                throw new Exception("SpeechRecord.getMinBufferSize: parameters not supported by hardware");
            }
            else if (bufferSize == unchecked((int)AudioRecordError.Error))
            {
                Log.e("SpeechRecord.getMinBufferSize: unable to query hardware for output properties");
                // probably analog input, but unquerio
                int SR = mSampleRate;
                int periodSec = 0;
                bufferSize = unchecked((int)((int)SR * periodSec * RESOLUTION_IN_BYTES));
            }

            // Bump it up a bit to avoid overrun
            int bufferSizeMul = BUFFER_SIZE_MULTIPLIER * bufferSize;
            Log.i("SpeechRecord buffer size: " + bufferSizeMul + ", min size = " + bufferSize);

            return bufferSizeMul;
        }

        public byte[] consumeRecordingAndTruncate()
        {
            lock (syncLock)
            {
                int start = getConsumedLength();
                byte[] audio = getCurrentRecording(start);
                setRecordedLength(0);
                setConsumedLength(0);

                return audio;
            }
        }

        public int getSampleRate()
        {
            return mSampleRate;
        }

        protected int getNumOfSamplesIn(int millis)
        {
            //there are 44.1 samples in one milli
            return Math.Abs(millis) * mSamplesInOneMilliSec;
        }

        protected bool isRecordedSessionSameAsConsumedSession()
        {
            return mRecordedSessionId.Get() == mConsumedSessionId.Get();
        }

        protected int getStatus(int numOfBytes, int len)
        {
            Log.i("Read bytes: request/actual: " + len + "/" + numOfBytes);

            if (numOfBytes < 0)
            {
                Log.e("AudioRecord error: " + numOfBytes);
                return numOfBytes;
            }

            if (numOfBytes > len)
            {
                Log.e("Read more bytes than is buffer length:" + numOfBytes + ": " + len);
                return -100;
            }

            if (numOfBytes == 0)
            {
                Log.e("Read zero bytes");
                return -200;
            }

            if (mRecording.Length < mRecordedLength + numOfBytes)
            {
                Log.e("Recorder buffer overflow: " + mRecordedLength);
                return -300;
            }
            return 0;
        }

        private bool isConsumePointerCrossed(bool reachedTheEndOfRecordingBuffer, int numOfBytesRead)
        {
            bool stateForPointerShift = numOfBytesRead > 0 && mRecordingBufferIsFullWithData
                && isRecordedSessionSameAsConsumedSession();

            return stateForPointerShift && ((mRecordedLength - numOfBytesRead < mConsumedLength
                && mRecordedLength >= mConsumedLength)
                || (reachedTheEndOfRecordingBuffer && mConsumedLength < mRecordedLength));
        }

        public long markNewRecordingSession()
        {
            return mRecordedSessionId.IncrementAndGet();
        }
        protected int read(SpeechRecord recorder, byte[] buffer)
        {
            int len = buffer.Length;
            int numOfBytesRead = recorder.Read(buffer, 0, len);

            if (numOfBytesRead == 0 && mAlwaysListen)
            {
                consumeRecordingAndTruncate(); // stuff was not consume and are about to be lost
                mBuffer = new byte[mBuffer.Length]; // reset buffer to not pass same data to the recognizer
                createRecorder(recorder.AudioSource, recorder.SampleRate, getBufferSize());
                Start();
            }

            int status = getStatus(numOfBytesRead, len);

            bool reachedTheEndOfRecordingBuffer = false;
            if (mAlwaysListen && status == -300)
            {
                reachedTheEndOfRecordingBuffer = true; // if status is -300 record got to the end of recording buffer
                status = 0;

                if (!mRecordingBufferIsFullWithData)
                {
                    mRecordingBufferIsFullWithData = true;
                }
            }

            if (status == 0 && numOfBytesRead >= 0)
            {  //SUCCESS
                if (!reachedTheEndOfRecordingBuffer)
                {
                    Array.Copy(buffer, 0, mRecording, mRecordedLength, numOfBytesRead);
                    mRecordedLength += numOfBytesRead;
                }
                else
                {
                    int firstCopyLength = mRecording.Length - mRecordedLength;
                    Array.Copy(buffer, 0, mRecording, mRecordedLength, firstCopyLength);
                    Array.Copy(buffer, firstCopyLength, mRecording, 0, numOfBytesRead - firstCopyLength);
                    mRecordedLength = numOfBytesRead - firstCopyLength;
                }
                if (isConsumePointerCrossed(reachedTheEndOfRecordingBuffer, numOfBytesRead))
                {
                    Log.i("recorder session changed. mRecordedLength was: " + (mRecordedLength - numOfBytesRead) +
                      " and now it is: " + mRecordedLength + " while the mConsumedLength is: " + mConsumedLength);
                    markNewRecordingSession();
                }
            }

            return mAlwaysListen ? 0 : status;
        }

        public SUState getState()
        {

            return mState;
        }

        protected void setState(SUState state)
        {
            mState = state;
        }

        public byte[] getCompleteRecording()
        {
            return getCurrentRecording(0);
        }

        public byte[] getCompleteRecordingAsWav()
        {
            return getRecordingAsWav(getCompleteRecording(), mSampleRate);
        }

        public static byte[] getRecordingAsWav(byte[] pcm, int sampleRate)
        {
            return AudioUtils.getRecordingAsWav(pcm, sampleRate, RESOLUTION_IN_BYTES, CHANNELS);
        }

        public byte[] consumeRecording()
        {
            lock (syncLock)
            {
                //not terribly clear what to do if there is not nothing to consume. Wainting for recording would dead lock
                byte[] audio = getCurrentRecording(mConsumedLength);

                if (audio == null)
                {
                    return null;
                }

                mConsumedLength += audio.Length;

                mConsumedSessionId.Set(mRecordedSessionId.Get()); //hey we're going to consume this section so we don't want
                                                                  //the pointers to shift on us.
                return audio;
            }
        }

        protected byte[] getCurrentRecording(int startPos)
        {

            int len = getLength() - startPos;

            byte[] audio = new byte[len];
            Array.Copy(mRecording, startPos, audio, 0, len);
            Log.i("Copied from: " + startPos + ": " + audio.Length + " bytes");
            return audio;
        }

        protected int getConsumedLength()
        {
            return mConsumedLength;
        }
        protected void setConsumedLength(int len)
        {
            mConsumedLength = len;
        }
        protected void setRecordedLength(int len)
        {
            mRecordedLength = len;
        }

        public int getLength()
        { //recorded length
            return mRecordedLength;
        }

        public bool IsPausing()
        {
            double pauseScore = getPauseScore();
            Log.i("Pause score: " + pauseScore);
            return pauseScore > 7.0;
        }

        public double GetRmsdb()
        {
            long rms = getRms(mRecordedLength, mBuffer.Length);

            double rmsv = Math.Sqrt(rms / (mBuffer.Length / 2)); //PCM means we only have half the numbers, since the bits are twice as large

            if (rmsv > 1.0)
            {
                double rmsdb = 10 * Math.Log10(rmsv);
                return rmsdb;
            }

            return 0.0;
        }

        private double getPauseScore()
        {
            long energy = getRms(mRecordedLength, mSamplesInOneSec); //chose 1 sec as the span
            if (energy == 0) return 0.0;

            double pauseScore = mAvgEnergy / energy;

            //Don't want a straight average!!!
            mAvgEnergy = (2 * mAvgEnergy + energy) / 3; //special because this one is weighted towards the more recent energy, but still considers past energy

            return pauseScore;
        }

        /**
         * Gracefully cleans up resources used by this instance. This instance cannot
         * be reused after calling this.
         */
        public void Release()
        {
            lock (syncLock)
            {
                if (mRecorder != null)
                {
                    if (mRecorder.RecordingState == RecordState.Recording)
                    {
                        Stop();
                    }
                    mRecorder.Release();
                    mRecorder = null;
                }
            }
        }

        /**
         * Starts recording audio.
         */
        public void Start()
        {
            if (getSpeechRecordState() == Android.Media.State.Initialized)
            {
                mRecorder.StartRecording();
                if (mRecorder.RecordingState == RecordState.Recording)
                {
                    setState(SUState.RECORDING);

                    // start a new thread to read available audio bytes
                    Task.Run(() => recorderLoop(mRecorder));
                }
                else
                {
                    handleError("startRecording() failed");
                }
                return;
            }

            handleError("start() called on illegal state");
        }

        /**
         * Stops audio recording.
         */
        public void Stop()
        {

            if (getSpeechRecordState() == Android.Media.State.Initialized && mRecorder.RecordingState == RecordState.Recording)
            {
                try
                {
                    mRecorder.Stop();
                    setState(SUState.STOPPED);
                }
                catch (Exception e) // why would this fail?!
                {
                    handleError("native stop() called in illegal state: " + e.Message);
                }
            }
            else
            {
                handleError("stop() called in illegal state");
            }
        }

        /**
         * A loop used to get and process prime buffers filled with data.
         *
         * @param recorder the <code>SpeechRecord</code> instance to process data from.
         */
        protected void recorderLoop(SpeechRecord recorder)
        {
            while (recorder.RecordingState == RecordState.Recording)
            {
                int status = read(recorder, mBuffer);
                if (status < 0)
                {
                    handleError("status = " + status);
                    break;
                }
            }
        }

        long getRms(int end, int span)
        {
            int start = end - span;
            if (start < 0) start = 0;
            if (start % 2 != 0) start++;
            long accum = 0;
            for (int i = start; i < end; i += 2)
            {
                short sample = getShort(mRecording[i], mRecording[i + 1]);
                accum += (sample * sample);
            }
            return accum;
        }

        static short getShort(byte argB1, byte argB2)
        {
            return (short)(argB1 | (argB2 << 8));
        }

        /**
         * Common code to handle all error situations.
         *
         * @param msg the error message to log.
         */
        protected void handleError(string msg)
        {
            Release();
            setState(SUState.ERROR);
            Log.e(msg);
        }

        /**
         * Gets the state of the <code>SpeechRecord</code>, or
         * uninitialized if it is null.
         *
         * @return the uninitialized state, if the <codpe>SpeechRecord</code> is null,
         * otherwise, the current state is returned.
         */
        Android.Media.State getSpeechRecordState()
        {
            if (mRecorder == null)
            {
                return Android.Media.State.Uninitialized;
            }

            return mRecorder.State;
        }
    }
}
