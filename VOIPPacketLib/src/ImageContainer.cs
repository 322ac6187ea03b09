using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VOIPPacketLib
{
    public enum Enumpacket { RESOLUTION = 0, NFMONITOR, UPDATEDATA, DEFLATESTREAM }

    [Serializable]
    public class ImageContainer
    {
        public byte packetIdentifier;

        // the 'container' container may vary from a byteArray of the image data to
        // an ArrayList of Images (Bitmap)
        public object container;

        
        public ImageContainer()
        {
            container = new ArrayList();
        }
        public void addimage(object image, Enumpacket enumpacket)
        {
            container = image;
            packetIdentifier = (byte)enumpacket;
        }

        public void addResolution(short x, short y)
        {
            byte[] byteArray = new byte[4];
            // Each short takes 2 bytes in machine byte order: x fills bytes 0-1, y fills bytes
            // 2-3.
            BitConverter.GetBytes(x).CopyTo(byteArray, 0);
            BitConverter.GetBytes(y).CopyTo(byteArray, 2);
            container = byteArray;
            packetIdentifier = (byte)Enumpacket.RESOLUTION;
        }

        public void addNoOfMonitors(byte monitors)
        {
            container = monitors;
            // container holds the count boxed as a byte.
            packetIdentifier = (byte)Enumpacket.NFMONITOR;
        }

        public void ClearArray()
        {
            container = new ArrayList();
            packetIdentifier = 0;
        }

    }
}
