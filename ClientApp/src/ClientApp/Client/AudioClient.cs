/*
 * Connects to an audio server over TCP port 5559, starts a background thread that reads 4-byte
 * integer signals from that control connection, and then uses a local config file to decide
 * whether to open a second TCP connection on soundPort whose stream goes to AudioStreamer for
 * playback. onConnect must run first, because it sets tcp and stm, which the reader thread,
 * sendMsg and onDisConnect all use. soundPort must be set before playSound runs. Disconnecting and
 * stopping playback are separate calls that tear down the control link and the sound link
 * respectively.
 */
using System;
using ClientApp.Settings;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using ClientApp.Client;
using Client.Audio;



namespace ClientApp.Client
{
    public class AudioClient
    {
        public Socket cs;
        public TcpClient tcp;
        Stream stm;
        String serverIp;
        Thread clientThread;
        public Thread audioListenerThread;

        /// <summary>
        /// Second connection, carrying the audio data; it is separate from tcp, the control
        /// connection.
        /// </summary>
        TcpClient sound;
        public int soundPort;

        public AudioClient(String serverIp)
        {
            this.serverIp = serverIp;
        }

        public void onConnect()
        {
            try
            {
                tcp = new TcpClient();
                try
                {
                    if (serverIp != null)
                    {
                        // IPAddress.Parse accepts only an address literal, so no host name lookup
                        // happens here; with a null serverIp no connect is attempted.
                        tcp.Connect(IPAddress.Parse(serverIp), 5559);
                    }
                }
                catch (System.Net.Sockets.SocketException se)
                {
                    VOIPLogging.getInstance().WriteLog("Exception", se.Message + '\n' + se.StackTrace);

                    tcp = null;
                }
                if (tcp.Connected)
                {
                    stm = tcp.GetStream();
                    Console.WriteLine("Connected to Audio Server");
                    clientThread = new Thread(listenServerMsgs);
                    clientThread.Start();
                    // listenSound runs on the calling thread, after the reader thread is already
                    // started.
                    listenSound();
                }
            }
            catch (Exception e)
            {
                VOIPLogging.getInstance().WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }
        }

        private void listenServerMsgs()
        {
            byte[] serverMsg = new byte[4];
            while (tcp.Connected)
            {
                try
                {
                    // A zero return means the server closed the stream, which ends the loop.
                    if (stm.Read(serverMsg, 0, 4) <= 0)
                        break;
                    // BitConverter uses the machine's byte order; on a little-endian machine the
                    // bytes 01 00 00 00 give 1.
                    int signal = BitConverter.ToInt32(serverMsg, 0);
                    switch (signal)
                    {
                        // Signal 1 is matched but does nothing; any other value is ignored as
                        // well.
                        case 1:
                            break;
               
                    }
                }
                catch (Exception e)
                {
                    VOIPLogging.getInstance().WriteLog("Exception", e.Message + '\n' + e.StackTrace);
                    break;
                }
            }
        }
        public void onDisConnect()
        {
            if(tcp != null)
            {
                try
                {
                    // The zero signal is written before the socket closes, and the 20 ms pause
                    // separates that write from the close.
                    sendMsg(0);
                    Thread.Sleep(20);
                    tcp.Client.Close();
                    tcp.Close();
                    tcp = null;
                    // The reader thread may be blocked in Read, so it is aborted rather than left
                    // to notice the close.
                    clientThread.Abort();
                    clientThread = null;
                }
                catch (Exception e)
                {
                    VOIPLogging.getInstance().WriteLog("Exception", e.Message + '\n' + e.StackTrace);
                }
            }
        }

        private void sendMsg(int signal)
        {
            try
            {

                // Only signal 0 produces output: four zero bytes, which read back as 0 through
                // BitConverter on the other side.
                if (signal == 0)
                {
                    byte[] msg = new byte[4];
                    msg[0] = 0;
                    stm.Write(msg, 0, 4);
                }
   
            }
            catch (Exception e)
            {
                VOIPLogging.getInstance().WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }
        }
        private void listenSound()
        {
            // Reads .config from the working directory; only the third line matters, and it must
            // equal "True" exactly. If the file has fewer than three lines, ReadLine returns null
            // and the comparison throws, which onConnect's catch logs.
            TextReader tr = new StreamReader(".config");
            tr.ReadLine();
            tr.ReadLine();
            if (tr.ReadLine().Equals("True"))
            {
                audioListenerThread = new Thread(playSound);
                audioListenerThread.Start();
            }
            else
                sendMsg(0);
            tr.Close();
        }
        public void playSound()
        {
            try
            {
                // This constructor resolves the name and connects synchronously on the playback
                // thread, using whatever soundPort holds at that moment.
                sound = new TcpClient(serverIp, soundPort);
                AudioStreamer.getInstance().play(sound.GetStream());
            }
            catch (Exception e)
            {
                VOIPLogging.getInstance().WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }
        }

        /// <summary>
        /// The null checks let this run before playback ever started or more than once.
        /// </summary>
        public void stopAudioRecieving()
        {
            if (sound != null)
                sound.Close();
            if (audioListenerThread != null)
                audioListenerThread.Abort();
            audioListenerThread = null;
        }
    }
}
