/*
 * Tests the client's audio connector by standing in for the server on the control port 5559 and
 * the sound port 6879. Each test points WINMM_STUB_FILE at a fresh file and reads back from it the
 * 16-bit samples the client played. One test streams a tone and checks its length and pitch, then
 * checks that a second start sends 0 and closes the sound socket, and that playing stops once the
 * server drops the stream. The other turns sound off in .config and checks that only the 0 signal
 * is sent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Client.Audio;
using Xunit;

namespace ClientApp.Tests
{
    public class AudioTests
    {
        const int Rate = 22050;

        static TcpListener Listen(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return listener;
        }

        static TcpClient Accept(TcpListener listener)
        {
            Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
            Assert.True(accepted.Wait(5000), "no connection");
            // Reads on this socket fail after 5 s instead of blocking the test.
            accepted.Result.ReceiveTimeout = 5000;
            return accepted.Result;
        }

        static string Device(string name)
        {
            string file = Path.GetFullPath(name);
            // The file is deleted first so the existence and length checks below see only this
            // run's output.
            File.Delete(file);
            Environment.SetEnvironmentVariable("WINMM_STUB_FILE", file);
            return file;
        }

        [Fact]
        public void TheServersTonePlaysOnTheDevice()
        {
            string file = Device("tone.raw");
            TcpListener control = Listen(5559), sound = Listen(6879);
            try
            {
                AudioConnector.getInstance().StartAudioClient("127.0.0.1", 6879);
                using (TcpClient c = Accept(control))
                using (TcpClient s = Accept(sound))
                {
                    // 0.5 s of 440 Hz; the player starts with 0.4 s of silence.
                    byte[] tone = new byte[Rate];
                    for (int i = 0; i < Rate / 2; i++)
                    {
                        short v = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / Rate));
                        tone[2 * i] = (byte)v;
                        tone[2 * i + 1] = (byte)(v >> 8);
                    }
                    s.GetStream().Write(tone, 0, tone.Length);
                    // Waits up to 50 × 100 ms for 3 × Rate bytes, which is 1.5 s of samples,
                    // enough for the leading silence and the whole tone.
                    for (int i = 0; i < 50 && (!File.Exists(file) || new FileInfo(file).Length < 3 * Rate); i++)
                        Thread.Sleep(100);
                    byte[] played = File.ReadAllBytes(file);
                    int crossings = 0, sounding = 0, last = 0;
                    for (int i = 0; i + 1 < played.Length; i += 2)
                    {
                        int v = BitConverter.ToInt16(played, i);
                        // Zero samples are silence and are skipped. last keeps the previous
                        // nonzero sample, so a zero in between does not hide a sign change.
                        if (v == 0)
                            continue;
                        sounding++;
                        if (last != 0 && (v > 0) != (last > 0))
                            crossings++;
                        last = v;
                    }
                    Assert.InRange(sounding, Rate / 2 - 200, Rate / 2);
                    // A tone has two sign changes per cycle. About 440 crossings over about 11025
                    // sounding samples give 440 × 22050 / 2 / 11025 = 440 Hz.
                    Assert.InRange(crossings * Rate / 2.0 / sounding, 420, 460);

                    // A second start stops this client first: signal 0, and the sound stream closed.
                    AudioConnector.getInstance().StartAudioClient("127.0.0.1", 6879);
                    Assert.Equal(0, new BinaryReader(c.GetStream()).ReadInt32());
                    // A read of 0 bytes means the client closed the sound socket.
                    Assert.Equal(0, s.GetStream().Read(new byte[1], 0, 1));
                }
                // The second start connects again, and these connections are accepted and closed
                // at once.
                Accept(control).Close();
                // The server ends the sound stream, as on a disconnect: the player stops.
                Accept(sound).Close();
                Thread.Sleep(500);
                // An unchanged file length over 500 ms shows that no more samples reach the file.
                long length = new FileInfo(file).Length;
                Thread.Sleep(500);
                Assert.Equal(length, new FileInfo(file).Length);
            }
            finally
            {
                // The listeners are stopped in finally so the ports are free for the other test
                // even when an assertion fails.
                control.Stop();
                sound.Stop();
            }
        }

        [Fact]
        public void SoundOffTellsTheServerAndPlaysNothing()
        {
            string file = Device("off.raw");
            string shipped = File.ReadAllText(".config");
            string[] lines = File.ReadAllLines(".config");
            // The third line of .config is set to False for this test, and the shipped text is
            // restored in finally.
            lines[2] = "False";
            File.WriteAllLines(".config", lines);
            TcpListener control = Listen(5559), sound = Listen(6879);
            try
            {
                AudioConnector.getInstance().StartAudioClient("127.0.0.1", 6879);
                using (TcpClient c = Accept(control))
                {
                    Assert.Equal(0, new BinaryReader(c.GetStream()).ReadInt32());
                    Thread.Sleep(500);
                    // There is no pending sound connection and no device file, so nothing was
                    // played.
                    Assert.False(sound.Pending());
                    Assert.False(File.Exists(file));
                }
            }
            finally
            {
                File.WriteAllText(".config", shipped);
                control.Stop();
                sound.Stop();
            }
        }
    }
}
