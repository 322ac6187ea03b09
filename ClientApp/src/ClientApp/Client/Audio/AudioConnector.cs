using ClientApp.Client;
using WaveLib;

namespace Client.Audio
{
    /// <summary>
    /// The in-process audio client: AudioClient's control channel, whose listenSound has the sound
    /// stream played by AudioStreamer when the sound setting is on.
    /// </summary>
    public class AudioConnector
    {
        private static AudioConnector instance = new AudioConnector();
        public bool out_driver = WaveNative.waveOutGetNumDevs() > 0;
        private AudioClient client;

        public static AudioConnector getInstance() { return instance; }

        public void StartAudioClient(string ip, int port)
        {
            // The client of an earlier connection stops first.
            if (client != null)
            {
                client.onDisConnect();
                client.stopAudioRecieving();
            }
            client = new AudioClient(ip) { soundPort = port };
            client.onConnect();
        }
    }
}
