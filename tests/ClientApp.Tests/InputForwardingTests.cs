/*
 * Exercises the client's input path: EventClient's 7-byte UDP datagrams to a loopback listener on
 * port 5556, the message filter that decides which key messages leave the client, and the
 * Ctrl+Shift+F1/F2 keys that switch the display's click-through style. Each test binds the
 * listener before anything is sent, so datagrams queue in its socket and are read back afterwards,
 * in the order they were sent.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ClientApp.Client;
using DesktopDemo.Server.hook;
using Xunit;

namespace ClientApp.Tests
{
    public class InputForwardingTests
    {
        /// <summary>
        /// With index -20 (GWL_EXSTYLE) this returns the window's extended style, whose bit 0x20 is
        /// WS_EX_TRANSPARENT, the click-through style checked below.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        private static UdpClient Server()
        {
            UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5556));
            // The 5 s timeout makes a missing datagram fail the test with a SocketException
            // instead of hanging it.
            server.Client.ReceiveTimeout = 5000;
            return server;
        }

        private static byte[] Next(UdpClient server)
        {
            // Reads one datagram; the sender's endpoint is not used.
            IPEndPoint from = null;
            return server.Receive(ref from);
        }

        [Fact]
        public void EventClientSendsEachKindAsSevenBytes()
        {
            using (UdpClient server = Server())
            {
                EventClient client = new EventClient("127.0.0.1", null);
                client.onConnect();
                // The kind byte comes first, then virtual key 0x2E and scan code 0x53, then the
                // two flags as 0 and 1; the rest is zero up to seven bytes.
                client.sendKeyBoardMsg(0x2E, 0x53, false, true);
                client.MouseMove(1500, 900);
                client.PressOrReleaseMBtn(true, MouseButtons.Right, 300, 258);
                client.PressOrReleaseMBtn(false, MouseButtons.Middle, 1, 2);
                client.MouseWheelMove(-120);
                client.SendmeFullUpdate();
                client.sendCtrlAltDelMessage();
                client.SendGetSelectedMonitor(-1);
                client.suspend();
                client.resume();
                client.onDisConnect();
                // A closed channel sends nothing and does not throw (the image thread may still send).
                client.SendGetSelectedMonitor(2);
                client.onDisConnect();

                Assert.Equal(new byte[] { 1, 0x2E, 0x53, 0, 1, 0, 0 }, Next(server));
                // 1500 = 0x05DC and 900 = 0x0384, each written as two little-endian bytes: DC 05
                // 84 03.
                Assert.Equal(new byte[] { 2, 0xDC, 0x05, 0x84, 0x03, 0, 0 }, Next(server));
                // 300 = 0x012C and 258 = 0x0102 give 2C 01 02 01, then 2 for the right button and
                // 1 for pressed; the next datagram has 3 for middle and 0 for released.
                Assert.Equal(new byte[] { 3, 0x2C, 0x01, 0x02, 0x01, 2, 1 }, Next(server));
                Assert.Equal(new byte[] { 3, 1, 0, 2, 0, 3, 0 }, Next(server));
                // The wheel delta -120 is sent as a little-endian 32-bit int: 0xFFFFFF88 becomes
                // 88 FF FF FF.
                Assert.Equal(new byte[] { 4, 0x88, 0xFF, 0xFF, 0xFF, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 5, 0, 0, 0, 0, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 6, 0, 0, 0, 0, 0, 0 }, Next(server));
                // Monitor -1 is cut to a single byte, 0xFF.
                Assert.Equal(new byte[] { 7, 0xFF, 0, 0, 0, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 8, 0, 0, 0, 0, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 9, 0, 0, 0, 0, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 10, 0, 0, 0, 0, 0, 0 }, Next(server));
                // Nothing may arrive after the first disconnect; the shorter timeout keeps the
                // expected SocketException quick.
                server.Client.ReceiveTimeout = 300;
                Assert.Throws<SocketException>(() => Next(server));
            }
        }

        [Fact]
        public void KeysOfTheDisplayReachTheServerAndOtherWindowsKeepTheirKeys()
        {
            using (UdpClient server = Server())
            using (ClientMainDisplay display = new ClientMainDisplay())
            using (Form other = new Form())
            {
                // As the start window and onConnect do, without the image server: a new session,
                // .config read, the event channel open.
                ClientMainDisplay.disconnected_flag = false;
                // The private readFromConfigFile and eventSender are reached by reflection so the
                // display is set up as a running session would be.
                BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                typeof(ClientMainDisplay).GetMethod("readFromConfigFile", flags).Invoke(display, null);
                EventClient events = new EventClient("127.0.0.1", display);
                typeof(ClientMainDisplay).GetField("eventSender", flags).SetValue(display, events);
                events.onConnect();
                display.Show();
                other.Show();
                UpdateMessageFilter filter = new UpdateMessageFilter();
                // The filter compares each message's target window with this form and the forms it
                // owns.
                filter.SetParentForm(display);

                // 'A' pressed: scan code 0x1E in bits 16-23, transition bit 31 clear.
                Message toOther = Message.Create(other.Handle, 0x100, (IntPtr)0x41, (IntPtr)0x001E0001);
                // PreFilterMessage returning false lets the message go on to the other window;
                // true means the filter takes it, and the datagrams below show it was sent to the
                // server.
                Assert.False(filter.PreFilterMessage(ref toOther));
                Message toDisplay = Message.Create(display.Handle, 0x100, (IntPtr)0x41, (IntPtr)0x001E0001);
                Assert.True(filter.PreFilterMessage(ref toDisplay));
                // The opacity bar is the display's own window: its keys (here 'A' released) go too.
                Form bar = display.OwnedForms[0];
                bar.Show();
                // 0x101 is WM_KEYUP; 0xC01E0001 sets bit 30 (key was down) and bit 31 (released),
                // and needs unchecked because it overflows int.
                Message toBar = Message.Create(bar.Handle, 0x101, (IntPtr)0x41, (IntPtr)unchecked((int)0xC01E0001));
                Assert.True(filter.PreFilterMessage(ref toBar));
                display.Hide();
                // Once the display is hidden, even its own key messages are no longer taken.
                Assert.False(filter.PreFilterMessage(ref toDisplay));
                events.onDisConnect();

                // The press arrives with byte 3 set to 1 and the release with 0; the messages to
                // the other window and to the hidden display sent nothing, since the next datagram
                // is the disconnect, kind 10.
                Assert.Equal(new byte[] { 1, 0x41, 0x1E, 1, 0, 0, 0 }, Next(server));
                Assert.Equal(new byte[] { 1, 0x41, 0x1E, 0, 0, 0, 0 }, Next(server));
                Assert.Equal(10, Next(server)[0]);
            }
        }

        [Fact]
        public void CtrlShiftF2TakesBackTheClickThroughThatAHeldF1Set()
        {
            using (ClientMainDisplay display = new ClientMainDisplay())
            {
                display.Show();
                // Ctrl, Shift, then F1 pressed and repeated while held, released; then F2 pressed.
                display.KeyHandler(0x1D, 0x11, 0, 0, 0);
                display.KeyHandler(0x2A, 0x10, 0, 0, 0);
                display.KeyHandler(0x3B, 0x70, 0, 0, 0);
                display.KeyHandler(0x3B, 0x70, 0, 0, 0);
                // The bit is still set after the second, repeated F1 press, so a repeat does not
                // switch it back off.
                Assert.Equal(0x20, GetWindowLong(display.Handle, -20) & 0x20);
                display.KeyHandler(0x3B, 0x70, 1, 0, 0);
                // Ctrl and Shift were never released, so they are still held when F2 is pressed.
                display.KeyHandler(0x3C, 0x71, 0, 0, 0);
                Assert.Equal(0, GetWindowLong(display.Handle, -20) & 0x20);
            }
        }
    }
}
