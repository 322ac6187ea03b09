using System.Threading;

namespace ClientApp.Client
{
    // SHAPE: replaced by issue 4.
    public class ImageClient
    {
        public Thread startClientTh;

        public ImageClient(ClientMainDisplay display) { }
        public bool ConnectImageClient() { return false; }
        public void onDisconnect() { }
    }
}
