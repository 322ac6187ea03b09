using System.Collections;
using System.Drawing;
using VOIPPacketLib;

namespace ClientApp.Client.ImageRenderer
{
    /// <summary>
    /// Composes the server's update packets into the whole remote picture, at the server's size,
    /// and hands it to the display, which shows it on PbCanvas.
    /// </summary>
    public class DisplayImage
    {
        private static DisplayImage instance = new DisplayImage();
        public ImageCanvas PbCanvas;
        private Bitmap picture;

        public static DisplayImage getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Starts a new picture at the server's size; the updates that follow draw on it.
        /// </summary>
        public void setServerSize(int width, int height)
        {
            picture = new Bitmap(width, height);
        }

        /// <summary>
        /// Draws each packet's image at its X, Y and shows the picture. When a packet covers the
        /// whole picture while the canvas waits for a full update, the canvas gets it marked as
        /// received once it has been handed over.
        /// </summary>
        public void show(ArrayList packets, ClientMainDisplay wnd)
        {
            Rectangle changed = Rectangle.Empty;
            bool whole = false;
            using (Graphics g = Graphics.FromImage(picture))
            {
                foreach (ImagePacket packet in packets)
                {
                    Rectangle area = new Rectangle(packet.X, packet.Y, packet.Width, packet.Height);
                    using (Image image = (Image)packet.Image)
                    {
                        g.DrawImage(image, area);
                    }
                    changed = changed.IsEmpty ? area : Rectangle.Union(changed, area);
                    whole |= area == new Rectangle(Point.Empty, picture.Size);
                }
            }
            wnd.showImage(picture, changed);
            if (whole && PbCanvas.isFullScreenRepaintRequired)
            {
                PbCanvas.isFullUpdateReceived = true;
            }
        }
    }
}
