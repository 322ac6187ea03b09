using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Part of the stand-in for the remote computer.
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

        /// <summary>
        /// 1 key [vk, scan, pressed, extended]; 2 move [x, y int16]; 3 button [x, y int16, button
        /// 1 left 2 right 3 middle, pressed]; 4 wheel [delta int32]; 5 full update; 6 Ctrl+Alt+Del;
        /// 7 monitor [signed byte]; 8 suspend; 9 resume; 10 disconnect.
        /// </summary>
        private static void HandleEvent(Desktop desktop, byte[] msg)
        {
            short x = (short)(msg[1] | msg[2] << 8), y = (short)(msg[3] | msg[4] << 8);
            switch (msg[0])
            {
                case 1:
                    desktop.AddEvent(string.Format("key vk 0x{0:X2} scan 0x{1:X2} {2}{3}", msg[1], msg[2],
                        msg[3] == 1 ? "pressed" : "released", msg[4] == 1 ? " extended" : ""));
                    break;
                case 2:
                    desktop.PointerX = x;
                    desktop.PointerY = y;
                    desktop.AddEvent("mouse move " + x + "," + y);
                    break;
                case 3:
                    desktop.PointerX = x;
                    desktop.PointerY = y;
                    desktop.AddEvent("mouse " + new[] { "?", "left", "right", "middle" }[msg[5] < 4 ? msg[5] : 0] + " "
                        + (msg[6] == 1 ? "pressed" : "released") + " at " + x + "," + y);
                    break;
                case 4:
                    desktop.AddEvent("wheel " + (msg[1] | msg[2] << 8 | msg[3] << 16 | msg[4] << 24));
                    break;
                case 5:
                    desktop.FullUpdateRequested = true;
                    desktop.AddEvent("full update requested");
                    break;
                case 6:
                    desktop.AddEvent("Ctrl+Alt+Del");
                    break;
                case 7:
                    sbyte monitor = (sbyte)msg[1];
                    desktop.AddEvent("monitor " + (monitor == -1 ? "not given" : monitor == 0 ? "all" : monitor.ToString()));
                    break;
                case 8:
                    desktop.Suspended = true;
                    desktop.AddEvent("suspend");
                    break;
                case 9:
                    desktop.Suspended = false;
                    desktop.AddEvent("resume");
                    break;
                case 10:
                    Interlocked.Increment(ref AudioChannel.stops);
                    desktop.AddEvent("disconnect");
                    break;
                default:
                    desktop.AddEvent("unknown event kind " + msg[0]);
                    break;
            }
        }
    }
}
