using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace StandInServer
{
    /// <summary>
    /// Part of the stand-in for the remote computer.
    /// TCP 5557: the desktop's cursor as BinaryFormatter objects, sent on connect and whenever the
    /// pointer crosses between the desktop's halves, unless suspended: on the left half a cross as a
    /// Cursor object, on the right half a square as an ArrayList [Icon, hotspot x, hotspot y].
    /// </summary>
    static class CursorChannel
    {
        public static void Start(Desktop desktop)
        {
            Program.Listen(5557, client => Serve(desktop, client));
        }

        private static void Serve(Desktop desktop, TcpClient client)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            bool? sentRight = null;
            try
            {
                Stream stream = client.GetStream();
                // The client never writes: a readable socket is a closed one.
                while (!client.Client.Poll(100000, SelectMode.SelectRead))
                {
                    bool right = desktop.PointerX >= desktop.Width / 2;
                    if (desktop.Suspended || right == sentRight)
                        continue;
                    if (right)
                        formatter.Serialize(stream, new ArrayList { new Icon(new MemoryStream(IconFile(1, (x, y) => x > 4 && x < 20 && y > 4 && y < 20))), 12, 12 });
                    else
                        formatter.Serialize(stream, new CursorData(IconFile(2, (x, y) => Math.Abs(x - 15) < 2 || Math.Abs(y - 15) < 2)));
                    desktop.AddEvent("cursor sent: " + (right ? "square (Icon)" : "cross (Cursor)"));
                    sentRight = right;
                }
            }
            catch (IOException)
            {
            }
            client.Close();
            desktop.AddEvent("cursor client left");
        }

        /// <summary>
        /// A 32x32 two-colour .ico (type 1) or .cur (type 2, hotspot at the middle) file, black where
        /// shape holds and transparent elsewhere.
        /// </summary>
        private static byte[] IconFile(short type, Func<int, int, bool> shape)
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter w = new BinaryWriter(file);
            w.Write((short)0); w.Write(type); w.Write((short)1);
            // Entry: size, colours, then planes and bits (icon) or the hotspot (cursor), data size, offset.
            w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0);
            w.Write((short)(type == 1 ? 1 : 15)); w.Write((short)(type == 1 ? 1 : 15));
            w.Write(40 + 8 + 128 + 128); w.Write(22);
            // BITMAPINFOHEADER (height counts both masks), palette black and white.
            w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1);
            w.Write(0); w.Write(256); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0xFFFFFF);
            // XOR mask all black, then the AND mask: 1 is transparent. Rows go bottom up.
            w.Write(new byte[128]);
            for (int y = 31; y >= 0; y--)
                for (int x = 0; x < 32; x += 8)
                {
                    int bits = 0;
                    for (int b = 0; b < 8; b++)
                        bits = bits << 1 | (shape(x + b, y) ? 0 : 1);
                    w.Write((byte)bits);
                }
            return file.ToArray();
        }

        /// <summary>
        /// Serializes as the Cursor made from a .cur file, without making one here (that needs a display).
        /// </summary>
        [Serializable]
        private class CursorData : ISerializable
        {
            private readonly byte[] file;

            public CursorData(byte[] file)
            {
                this.file = file;
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.SetType(typeof(Cursor));
                info.AddValue("CursorData", file);
            }
        }
    }
}
