using System;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ClientApp.Client
{
    /// <summary>
    /// Sends the display's input and requests to the server's UDP port 5556 as 7-byte messages:
    /// byte 0 is the kind, the numbers that follow are little-endian, unused bytes are 0.
    /// </summary>
    public class EventClient
    {
        private string serverIp;
        private UdpClient udp;
        private VOIPLogging logging = VOIPLogging.getInstance();

        public EventClient(string ip, ClientMainDisplay display)
        {
            serverIp = ip;
        }

        public void onConnect()
        {
            try
            {
                udp = new UdpClient();
                udp.Connect(serverIp, 5556);
            }
            catch (Exception e)
            {
                udp = null;
                logging.WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }
        }

        public void onDisConnect()
        {
            send(10);
            if (udp != null)
            {
                udp.Close();
                udp = null;
            }
        }

        public void sendKeyBoardMsg(byte vk, byte scan, bool pressed, bool extended)
        {
            send(1, vk, scan, (byte)(pressed ? 1 : 0), (byte)(extended ? 1 : 0));
        }

        public void MouseMove(int x, int y)
        {
            send(2, (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8));
        }

        /// <summary>Button 1 left, 2 right, 3 middle; other buttons are not sent.</summary>
        public void PressOrReleaseMBtn(bool press, MouseButtons button, int x, int y)
        {
            int b = Array.IndexOf(new[] { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle }, button) + 1;
            if (b > 0)
                send(3, (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8), (byte)b, (byte)(press ? 1 : 0));
        }

        public void MouseWheelMove(int delta)
        {
            send(4, (byte)delta, (byte)(delta >> 8), (byte)(delta >> 16), (byte)(delta >> 24));
        }

        public void SendmeFullUpdate()
        {
            send(5);
        }

        public void sendCtrlAltDelMessage()
        {
            send(6);
        }

        /// <summary>-1 not given, 0 all monitors, 1 or 2 that monitor.</summary>
        public void SendGetSelectedMonitor(int monitor)
        {
            send(7, (byte)monitor);
        }

        public void suspend()
        {
            send(8);
        }

        public void resume()
        {
            send(9);
        }

        private void send(params byte[] head)
        {
            // The UI thread and the image thread both send; a closed channel sends nothing.
            UdpClient channel = udp;
            if (channel == null)
                return;
            byte[] msg = new byte[7];
            head.CopyTo(msg, 0);
            try
            {
                channel.Send(msg, msg.Length);
            }
            catch (Exception e)
            {
                logging.WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }
        }
    }
}
