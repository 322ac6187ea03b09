using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// UDP 5556: the client's 7-byte messages. Byte 0 is the kind; 16 is the start window's probe,
    /// answered with one byte: 0 while no session is logged in, 1 after.
    /// </summary>
    static class EventChannel
    {
        public static void Start(Desktop desktop)
        {
            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5556));
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] msg = udp.Receive(ref from);
                    if (msg.Length < 7)
                        continue;
                    if (msg[0] == 16)
                    {
                        desktop.AddEvent("probe: answered " + (desktop.LoggedIn ? 1 : 0));
                        udp.Send(new byte[] { (byte)(desktop.LoggedIn ? 1 : 0) }, 1, from);
                    }
                    else
                        HandleEvent(desktop, msg);
                }
            }) { IsBackground = true }.Start();
        }

        // SHAPE: filled by the input issue.
        private static void HandleEvent(Desktop desktop, byte[] msg)
        {
        }
    }
}
