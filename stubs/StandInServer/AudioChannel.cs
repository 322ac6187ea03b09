using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Part of the stand-in for the remote computer.
    /// Sound: the control channel on TCP 5559 (4-byte ints, 0 = stop) and, on TCP 6879, a 440 Hz
    /// tone as raw PCM, 16-bit signed mono 22050 Hz, streamed in real time until the client says
    /// stop or disconnects, or goes.
    /// </summary>
    static class AudioChannel
    {
        const int Rate = 22050, Chunk = Rate / 20;
        // Counts the stops (and disconnects): a stream plays until the next one.
        internal static int stops;

        public static void Start(Desktop desktop)
        {
            Program.Listen(5559, client => Control(desktop, client));
            Program.Listen(6879, client => Stream(desktop, client));
        }

        static void Control(Desktop desktop, TcpClient client)
        {
            using (client)
            {
                try
                {
                    BinaryReader reader = new BinaryReader(client.GetStream());
                    for (;;)
                    {
                        if (reader.ReadInt32() == 0)
                        {
                            Interlocked.Increment(ref stops);
                            desktop.AddEvent("sound stopped by the client");
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        static void Stream(Desktop desktop, TcpClient client)
        {
            desktop.AddEvent("sound: 440 Hz tone streaming");
            byte[] chunk = new byte[Chunk * 2];
            long sample = 0;
            int stopsAtStart = Volatile.Read(ref stops);
            Stopwatch clock = Stopwatch.StartNew();
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (Volatile.Read(ref stops) == stopsAtStart)
                    {
                        for (int i = 0; i < Chunk; i++, sample++)
                        {
                            short value = (short)(8000 * Math.Sin(2 * Math.PI * 440 * sample / Rate));
                            chunk[2 * i] = (byte)value;
                            chunk[2 * i + 1] = (byte)(value >> 8);
                        }
                        stream.Write(chunk, 0, chunk.Length);
                        long ahead = sample * 1000 / Rate - clock.ElapsedMilliseconds;
                        if (ahead > 0)
                            Thread.Sleep((int)ahead);
                    }
                }
                catch (IOException) { }
            }
            desktop.AddEvent("sound stream ended");
        }
    }
}
