using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using WaveLib;

namespace Client.Audio
{
    /// <summary>
    /// Plays the sound stream (raw PCM, 16-bit signed mono 22050 Hz) through WaveLib's player: what
    /// arrives is queued, and the player's fill handler takes it, or silence when there is nothing
    /// or while paused.
    /// </summary>
    public class AudioStreamer
    {
        private static AudioStreamer instance = new AudioStreamer();
        private readonly Queue<byte> received = new Queue<byte>();
        private bool paused;

        public static AudioStreamer getInstance() { return instance; }

        /// <summary>Plays what the stream brings until it ends.</summary>
        public void play(Stream stream)
        {
            waveInReset();
            // Four buffers of 0.1 s each.
            using (new WaveOutPlayer(WaveNative.WAVE_MAPPER, new WaveFormat(22050, 16, 1), 4410, 4, fill))
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (received)
                    {
                        for (int i = 0; i < count; i++)
                            received.Enqueue(buffer[i]);
                    }
                }
            }
        }

        private void fill(IntPtr data, int size)
        {
            byte[] samples = new byte[size];
            lock (received)
            {
                // Whole samples only, so that a sample split across two reads stays whole.
                int count = paused ? 0 : Math.Min(size, received.Count & ~1);
                for (int i = 0; i < count; i++)
                    samples[i] = received.Dequeue();
            }
            Marshal.Copy(samples, 0, data, size);
        }

        /// <summary>Holds the sound: silence plays and what arrives waits.</summary>
        public void waveInPause()
        {
            lock (received)
                paused = true;
        }

        /// <summary>Drops what was held and plays on.</summary>
        public void waveInReset()
        {
            lock (received)
            {
                received.Clear();
                paused = false;
            }
        }
    }
}
