namespace ClientApp.Client.ImageRenderer
{
    // SHAPE: replaced by issue 4.
    public class DisplayImage
    {
        private static DisplayImage instance = new DisplayImage();
        public ImageCanvas PbCanvas;

        public static DisplayImage getInstance() { return instance; }
    }
}
