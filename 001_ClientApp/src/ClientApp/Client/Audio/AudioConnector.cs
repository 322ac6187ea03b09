namespace Client.Audio
{
    // SHAPE: replaced by issue 7.
    public class AudioConnector
    {
        private static AudioConnector instance = new AudioConnector();
        public bool out_driver;

        public static AudioConnector getInstance() { return instance; }
        public void StartAudioClient(string ip, int port) { }
    }
}
