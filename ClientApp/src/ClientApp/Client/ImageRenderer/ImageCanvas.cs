using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ClientApp.Client.ImageRenderer
{
    /// <summary>
    /// Shows the remote picture scaled to the canvas's own size. The image thread hands pictures
    /// over through SetImage; only the UI thread paints, and each picture belongs to one thread at
    /// a time.
    /// </summary>
    public class ImageCanvas : Control
    {
        public volatile bool isFullScreenRepaintRequired = false;
        public volatile bool isFullUpdateReceived = false;
        // Handed over by SetImage and not painted yet; taken by OnPaint.
        private Bitmap next;
        // Painted by OnPaint; only the UI thread uses it.
        private Bitmap shown;

        public ImageCanvas()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Takes a copy of image, so the caller may go on drawing on it, and asks for a repaint.
        /// Called on the image thread; never waits for the UI thread.
        /// </summary>
        public void SetImage(Bitmap image)
        {
            Bitmap unpainted = Interlocked.Exchange(ref next, new Bitmap(image));
            if (unpainted != null)
            {
                unpainted.Dispose();
            }
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap image = Interlocked.Exchange(ref next, null);
            if (image != null)
            {
                if (shown != null)
                {
                    shown.Dispose();
                }
                shown = image;
            }
            if (shown != null)
            {
                e.Graphics.DrawImage(shown, ClientRectangle);
            }
            base.OnPaint(e);
        }
    }
}
