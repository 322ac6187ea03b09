using System.Drawing;
using System.Windows.Forms;

namespace ClientApp.Client.ImageRenderer
{
    // SHAPE: replaced by issue 4.
    public class ImageCanvas : Control
    {
        public bool isFullScreenRepaintRequired;
        public bool isFullUpdateReceived;

        public void SetImage(Bitmap image) { }
    }
}
