/*
 * Connects a TCP client to the image port of the display's host, then reads the server's objects
 * on a background thread, checking each type through ImageBinder, and dispatches them by packet
 * kind. Size changes go to DisplayImage on the reader thread and to the display's fields on the UI
 * thread, while DisplayImage.show draws updates from the reader thread. Work for the UI thread
 * passes through runOnDisplay, which queues it only once the display is shown. onDisconnect shares
 * the disconnecting flag with the reader, so closing the socket ends the thread quietly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using ClientApp.Client.ImageRenderer;
using VOIPPacketLib;

namespace ClientApp.Client
{
    /// <summary>
    /// Reads the server's image stream (TCP 5555) on startClientTh: BinaryFormatter ImageContainer
    /// objects, a RESOLUTION, an NFMONITOR, then updates (UPDATEDATA, or DEFLATESTREAM: the same
    /// ArrayList of ImagePacket serialized and deflated).
    /// </summary>
    public class ImageClient
    {
        private const int Port = 5555;
        public Thread startClientTh;
        private ClientMainDisplay wnd;
        private TcpClient tcp;
        /// <summary>
        /// Volatile because onDisconnect sets it on another thread while the reader and
        /// runOnDisplay poll it.
        /// </summary>
        private volatile bool disconnecting = false;
        private DisplayImage displayImage = DisplayImage.getInstance();
        private VOIPLogging logging = VOIPLogging.getInstance();

        public ImageClient(ClientMainDisplay wnd)
        {
            this.wnd = wnd;
        }

        /// <summary>
        /// Returns false, after logging, when the connection fails; the reader thread starts only
        /// on success.
        /// </summary>
        public bool ConnectImageClient()
        {
            try
            {
                tcp = new TcpClient();
                tcp.Connect(wnd.getIp(), Port);
            }
            catch (SocketException se)
            {
                logging.WriteLog("Exception", "Image server not reached: " + se.Message);
                return false;
            }
            startClientTh = new Thread(readServerImages);
            // A background thread does not keep the process running after the UI ends.
            startClientTh.IsBackground = true;
            startClientTh.Start();
            return true;
        }

        private void readServerImages()
        {
            BinaryFormatter binFormat = new BinaryFormatter();
            binFormat.Binder = new ImageBinder();
            try
            {
                Stream stm = tcp.GetStream();
                while (true)
                {
                    // Blocks until the next whole object arrives; any read, type or cast failure
                    // leaves the loop for the catch below.
                    ImageContainer packet = (ImageContainer)binFormat.Deserialize(stm);
                    switch ((Enumpacket)packet.packetIdentifier)
                    {
                        case Enumpacket.RESOLUTION:
                            // Width is read from bytes 0-1 and height from bytes 2-3 in the
                            // machine's byte order: on a little-endian machine 80 07 38 04 gives
                            // 1920 by 1080.
                            byte[] size = (byte[])packet.container;
                            short width = BitConverter.ToInt16(size, 0);
                            short height = BitConverter.ToInt16(size, 2);
                            // Set on this thread, so the new picture exists before the next update
                            // packet is drawn on it.
                            displayImage.setServerSize(width, height);
                            runOnDisplay(delegate
                            {
                                wnd.setServerScreenX(width);
                                wnd.setServerScreenY(height);
                                wnd.setClientScreenX(Screen.PrimaryScreen.Bounds.Width);
                                wnd.setClientScreenY(Screen.PrimaryScreen.Bounds.Height);
                            });
                            break;
                        case Enumpacket.NFMONITOR:
                            runOnDisplay(delegate { wnd.SendGetSelectedMonitorEvent(wnd.MonitorNumber); });
                            break;
                        case Enumpacket.UPDATEDATA:
                            displayImage.show((ArrayList)packet.container, wnd);
                            break;
                        case Enumpacket.DEFLATESTREAM:
                            // The container holds deflated bytes; they are inflated and
                            // deserialized with the same binder into the packet list.
                            using (Stream inflated = new DeflateStream(new MemoryStream((byte[])packet.container), CompressionMode.Decompress))
                            {
                                displayImage.show((ArrayList)binFormat.Deserialize(inflated), wnd);
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure caused by onDisconnect's close is expected and is neither logged nor
                // turned into DisconnectAll.
                if (disconnecting)
                    return;
                logging.WriteLog("Exception", "Image stream lost: " + e.Message);
                runOnDisplay(wnd.DisconnectAll);
            }
        }

        /// <summary>
        /// Queues action on the UI thread once the display is shown, so after its Shown handler has
        /// started the event client. Never waits for the UI thread itself: that thread may be
        /// waiting in suspend_Click for a full update that this thread brings.
        /// </summary>
        private void runOnDisplay(MethodInvoker action)
        {
            // Polls every 50 ms; when disconnecting starts first, the action is dropped.
            while (!wnd.isFormShown || !wnd.IsHandleCreated)
            {
                if (disconnecting)
                    return;
                Thread.Sleep(50);
            }
            wnd.BeginInvoke(action);
        }

        public void onDisconnect()
        {
            // Set before closing, so the reader already sees it when its read fails.
            disconnecting = true;
            // The reader's blocked read fails and its thread ends.
            tcp.Close();
        }

        // Restricts the deserialized image stream to the expected types
        private sealed class ImageBinder : SerializationBinder
        {
            private static readonly Type[] allowedTypes = { typeof(ImageContainer), typeof(ImagePacket), typeof(ArrayList), typeof(Object[]), typeof(byte[]), typeof(Bitmap) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that does not resolve gives null and is rejected; primitives pass besides
                // the listed types.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && (type.IsPrimitive || Array.IndexOf(allowedTypes, type) >= 0))
                    return type;
                throw new SerializationException("Unexpected type in image stream: " + typeName);
            }
        }
    }
}
