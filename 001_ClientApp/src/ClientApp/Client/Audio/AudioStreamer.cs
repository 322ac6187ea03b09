namespace Client.Audio
{
    // SHAPE: replaced by issue 7.
    public class AudioStreamer
    {
        private static AudioStreamer instance = new AudioStreamer();

        public static AudioStreamer getInstance() { return instance; }
        public void waveInPause() { }
        public void waveInReset() { }
    }
}
