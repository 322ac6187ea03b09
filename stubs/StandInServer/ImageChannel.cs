using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using VOIPPacketLib;

namespace StandInServer
{
    /// <summary>
    /// Part of the stand-in for the remote computer.
    /// TCP 5555: the desktop as BinaryFormatter ImageContainer objects. On connect RESOLUTION and
    /// NFMONITOR (one monitor); then four times a second, unless suspended, the band with the clock
    /// and the events (the whole desktop first and after a full-update request), as UPDATEDATA and
    /// DEFLATESTREAM in turn.
    /// </summary>
    static class ImageChannel
    {
        public static void Start(Desktop desktop)
        {
            Program.Listen(5555, client => Serve(desktop, client));
        }

        private static void Serve(Desktop desktop, TcpClient client)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            ImageContainer packet = new ImageContainer();
            bool whole = true;
            desktop.AddEvent("image client connected");
            try
            {
                Stream stream = client.GetStream();
                packet.addResolution((short)desktop.Width, (short)desktop.Height);
                formatter.Serialize(stream, packet);
                packet.addNoOfMonitors(1);
                formatter.Serialize(stream, packet);
                for (int n = 0; ; n++)
                {
                    Thread.Sleep(250);
                    if (desktop.Suspended)
                        continue;
                    whole |= desktop.FullUpdateRequested;
                    desktop.FullUpdateRequested = false;
                    Rectangle band = new Rectangle(0, 0, desktop.Width, whole ? desktop.Height : Math.Min(desktop.Height, 310));
                    packet.ClearArray();
                    ArrayList update = (ArrayList)packet.container;
                    using (Bitmap picture = desktop.Render())
                        update.Add(new ImagePacket(0, 0, (short)band.Width, (short)band.Height, picture.Clone(band, picture.PixelFormat)));
                    if (n % 2 == 0)
                        packet.addimage(update, Enumpacket.UPDATEDATA);
                    else
                        packet.addimage(Deflate(formatter, update), Enumpacket.DEFLATESTREAM);
                    formatter.Serialize(stream, packet);
                    whole = false;
                }
            }
            catch (IOException)
            {
                client.Close();
                desktop.AddEvent("image client left");
            }
        }

        private static byte[] Deflate(BinaryFormatter formatter, ArrayList update)
        {
            MemoryStream bytes = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(bytes, CompressionMode.Compress))
                formatter.Serialize(deflate, update);
            return bytes.ToArray();
        }
    }
}
