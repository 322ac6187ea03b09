/*
 * Pairs an image object of any type with the short-valued position and size of its rectangle,
 * marked serializable.
 */
using System;

namespace VOIPPacketLib
{
    [Serializable]
    public class ImagePacket
    {
        public short X, Y, Width, Height;
        public object Image;

        /// <summary>
        /// Leaves the coordinates at zero and Image null until the fields are set directly.
        /// </summary>
        public ImagePacket()
        { 
        }
        public ImagePacket(short x, short y, short width, short height, object image)
        {
            X = x; Y = y;
            Width = width;
            Height = height;
            Image = image;
        }
    }
}
