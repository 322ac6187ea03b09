/*
 * Drives the image and cursor clients against loopback TCP servers played by the test, which
 * writes BinaryFormatter objects into the accepted connection and then checks what the client
 * draws or sets. It also checks that ResetHistory clears the host history in IPPortInfo.xml. The
 * client reads on its own threads, so checks on the picture, cursor and windows poll through
 * WaitFor, which pumps the UI message loop. Private fields and handlers are reached by reflection
 * through Field and Click.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ClientApp.Client;
using ClientApp.Client.ImageRenderer;
using ClientApp.Settings;
using VOIPPacketLib;
using Xunit;

namespace ClientApp.Tests
{
    public class RemoteScreenTests
    {
        private readonly BinaryFormatter formatter = new BinaryFormatter();

        // Pumps the UI thread until done holds, for at most 10 s.
        private static void WaitFor(Func<bool> done)
        {
            // The Assert fails the test once the deadline passes; DoEvents lets queued UI work
            // run, and the 20 ms sleep paces the polling.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static object Field(object owner, string name)
        {
            // GetField finds only fields declared on the runtime type; a wrong name gives null and
            // GetValue then throws.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(ClientMainDisplay display, string handler)
        {
            // Calls the private handler as a menu click would, with a null sender.
            typeof(ClientMainDisplay).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(display, new object[] { null, EventArgs.Empty });
        }

        private static ImagePacket Area(int x, int y, int width, int height, Color color)
        {
            Bitmap image = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(image))
                g.Clear(color);
            // Position and size are cast to short, so any value above 32767 would wrap.
            return new ImagePacket((short)x, (short)y, (short)width, (short)height, image);
        }

        private static int Pixel(int x, int y)
        {
            // Reads the singleton DisplayImage's private bitmap, so it sees what was drawn whether
            // or not the window has repainted.
            return ((Bitmap)Field(DisplayImage.getInstance(), "picture")).GetPixel(x, y).ToArgb();
        }

        [Fact]
        public void ImageClientShowsTheServersScreenAndDisconnectsWhenTheServerGoes()
        {
            // The listener on port 5555 plays the image server.
            TcpListener server = new TcpListener(IPAddress.Loopback, 5555);
            server.Start();
            try
            {
                using (ConnectServer start = new ConnectServer(new string[0]))
                using (ClientMainDisplay display = new ClientMainDisplay())
                {
                    Assert.True(display.onConnect("127.0.0.1", start));
                    display.Show();
                    display.isFormShown = true;
                    ImageCanvas canvas = DisplayImage.getInstance().PbCanvas;
                    using (TcpClient client = server.AcceptTcpClient())
                    {
                        // Suspend asks for a full update that does not come: it goes on all the same.
                        Thread click = new Thread(() => Click(display, "suspend_Click")) { IsBackground = true };
                        click.Start();
                        Assert.True(click.Join(10000), "suspend still waits");
                        Assert.True(display.bsuspendClicked);
                        Click(display, "resume_Click");

                        Stream stream = client.GetStream();
                        // The same ImageContainer is reused; each Serialize writes its current
                        // state as one object on the stream.
                        ImageContainer packet = new ImageContainer();
                        packet.addResolution(640, 480);
                        formatter.Serialize(stream, packet);
                        packet.addNoOfMonitors(1);
                        formatter.Serialize(stream, packet);
                        // Set before the first update. The red area is 640x479, one row short of
                        // the 480 resolution, and after it isFullUpdateReceived is still false.
                        canvas.isFullScreenRepaintRequired = true;
                        packet.addimage(new ArrayList { Area(0, 0, 640, 479, Color.Red) }, Enumpacket.UPDATEDATA);
                        formatter.Serialize(stream, packet);
                        MemoryStream deflated = new MemoryStream();
                        // Disposing the DeflateStream flushes the compressed data before ToArray
                        // reads it.
                        using (DeflateStream deflate = new DeflateStream(deflated, CompressionMode.Compress))
                            formatter.Serialize(deflate, new ArrayList { Area(100, 50, 10, 10, Color.Yellow) });
                        packet.addimage(deflated.ToArray(), Enumpacket.DEFLATESTREAM);
                        formatter.Serialize(stream, packet);

                        // The yellow 10x10 area at 100,50 covers pixel 105,55, so waiting for it
                        // shows that the deflated packet, sent last, was drawn; the red below it
                        // at 5,5 remains.
                        WaitFor(() => Pixel(105, 55) == Color.Yellow.ToArgb());
                        Assert.Equal(Color.Red.ToArgb(), Pixel(5, 5));
                        Assert.False(canvas.isFullUpdateReceived);

                        // Areas are drawn in list order, so the lime square ends up on top of the
                        // full blue frame; this 640x480 area is what sets isFullUpdateReceived.
                        packet.addimage(new ArrayList { Area(0, 0, 640, 480, Color.Blue), Area(20, 30, 10, 10, Color.Lime) }, Enumpacket.UPDATEDATA);
                        formatter.Serialize(stream, packet);
                        WaitFor(() => canvas.isFullUpdateReceived);
                        Assert.Equal(Color.Lime.ToArgb(), Pixel(25, 35));
                        Assert.Equal(Color.Blue.ToArgb(), Pixel(300, 300));

                        // The display grows to the primary screen; the server size comes from the
                        // 640x480 resolution packet and the client height from the screen.
                        WaitFor(() => display.getSize() == Screen.PrimaryScreen.Bounds.Size);
                        Assert.Equal(640, Field(display, "serverScreenX"));
                        Assert.Equal(480, Field(display, "serverScreenY"));
                        Assert.Equal(Screen.PrimaryScreen.Bounds.Height, Field(display, "clientScreenY"));
                    }
                    // Closing the accepted connection ends the session: the display hides, the
                    // start window shows again, and the image reader thread ends.
                    WaitFor(() => !display.Visible && start.Visible);
                    Thread reader = ((ImageClient)Field(display, "imgClient")).startClientTh;
                    WaitFor(() => !reader.IsAlive);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ImageClientReportsAnUnreachableServer()
        {
            using (ClientMainDisplay display = new ClientMainDisplay())
            {
                // Tests run one at a time and the image test stops its listener, so nothing
                // listens on the image port and onConnect returns false.
                Assert.False(display.onConnect("127.0.0.1", null));
            }
        }

        [Fact]
        public void CursorClientSetsTheServersCursorUntilSuspendedStoppedOrEnded()
        {
            // The listener on port 5557 plays the cursor server.
            TcpListener server = new TcpListener(IPAddress.Loopback, 5557);
            server.Start();
            try
            {
                using (ClientMainDisplay display = new ClientMainDisplay())
                {
                    display.Show();
                    CursorClient cursors = new CursorClient("127.0.0.1", display);
                    cursors.StartClient();
                    using (TcpClient client = server.AcceptTcpClient())
                    {
                        Stream stream = client.GetStream();
                        // Each message is an ArrayList of an icon and two ints, which the client
                        // turns into the display's cursor.
                        formatter.Serialize(stream, new ArrayList { SystemIcons.Application, 3, 4 });
                        WaitFor(() => display.Cursor.Handle != IntPtr.Zero);
                        Cursor first = display.Cursor;

                        cursors.suspendCursorClient();
                        formatter.Serialize(stream, new ArrayList { SystemIcons.Application, 5, 6 });
                        // While suspended, the cursor stays as it was for 500 ms after a new list
                        // is sent.
                        Thread.Sleep(500);
                        Assert.Equal(first.Handle, display.Cursor.Handle);

                        cursors.resumeCursorClient();
                        // No other list is sent, so the new cursor after resume comes from the
                        // list sent while suspended.
                        WaitFor(() => display.Cursor.Handle != first.Handle && display.Cursor.Handle != IntPtr.Zero);

                        cursors.stopCursorThread();
                        Thread reader = (Thread)Field(cursors, "cursorThread");
                        WaitFor(() => !reader.IsAlive);
                    }

                    // The server ends the stream: the reader ends too.
                    CursorClient ended = new CursorClient("127.0.0.1", display);
                    ended.StartClient();
                    // Accepting and closing at once hands the client a stream that ends at once.
                    server.AcceptTcpClient().Close();
                    Thread endedReader = (Thread)Field(ended, "cursorThread");
                    WaitFor(() => !endedReader.IsAlive);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ResetHistoryEmptiesTheHistoryOnly()
        {
            const string file = "IPPortInfo.xml";
            // Written in the working directory, where ResetHistory opens the file.
            File.WriteAllText(file, "<IPPortInfo><Server IP='10.0.0.1'/><History><Host IP='10.0.0.5' Port='5555'/><Host IP='10.0.0.6' Port='5555'/></History></IPPortInfo>");
            try
            {
                XMLParser.IPortinfoXML.ResetHistory();
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // The Host entries under History are removed, while the Server element outside it
                // stays.
                Assert.Empty(doc.SelectSingleNode("/IPPortInfo/History").ChildNodes);
                Assert.NotNull(doc.SelectSingleNode("/IPPortInfo/Server[@IP='10.0.0.1']"));
            }
            finally
            {
                File.Delete(file);
            }
            // With the file gone, ResetHistory neither throws nor creates it.
            XMLParser.IPortinfoXML.ResetHistory();
            Assert.False(File.Exists(file));
        }
    }
}
