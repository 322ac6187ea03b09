/*
 * Receives cursor updates from a server over TCP port 5557 and applies each one to a
 * ClientMainDisplay window. StartClient connects and starts a reader thread. That thread
 * deserializes one object at a time from the stream with BinaryFormatter, with CursorBinder
 * limiting the types. Each object becomes a Cursor, which is set on the window through its UI
 * thread. A message is either a Cursor or an ArrayList of an icon and two hotspot integers, which
 * CreateCursor turns into a cursor through user32 calls. Suspend and resume pause the reader
 * thread and toggle wnd.prtEvent; stopCursorThread and DisconnectCursorThread close the
 * connection, and the former also aborts the thread.
 */
using System;
using System.Net;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;


namespace ClientApp.Client
{
    class CursorClient
    {
        public Socket cs;
        public TcpClient tcp;
        Stream stm;
        String serverIp;
        Thread cursorThread;

        ClientMainDisplay wnd;
        private VOIPLogging logging = VOIPLogging.getInstance();

        public CursorClient(String serverIp, ClientMainDisplay wnd)
        {
            this.serverIp = serverIp;
            this.wnd = wnd;
        }
        //The client first listens for cursor signal types from the server and then
        //listens for cursor objects
        public void StartClient()
        {

            try
            {
                tcp = new TcpClient();
                try
                {
                    if (serverIp != null)
                    {
                        String[] ipAddress = serverIp.Split('.');
                        if (ipAddress.Length == 4)
                            tcp.Connect(IPAddress.Parse(serverIp), 5557);
                        else
                            tcp.Connect(serverIp, 5557);
                    }

                }
                catch (System.Net.Sockets.SocketException se)
                {
                    tcp = null;
                    logging.WriteLog("Exception", se.Message + '\n' + se.StackTrace);
                }
                if (tcp.Connected)
                {
                    stm = tcp.GetStream();
                    Console.WriteLine("Connected to Server");
                    cursorThread = new Thread(readServerCursorMsgs);
                    cursorThread.Start();
                }

            }
            catch (Exception e)
            {
                logging.WriteLog("Exception", e.Message + '\n' + e.StackTrace);
            }

            
        }
        private void readServerCursorMsgs()
        {
            while (tcp.Connected)
            {
                try
                {
                    // The binder is attached before Deserialize, so every type named in the stream
                    // is checked through it.
                    BinaryFormatter binFormat = new BinaryFormatter();
                    binFormat.Binder = new CursorBinder();
                    Object obj = binFormat.Deserialize(stm);
                    Cursor cursor;
                    // Comparing the simple name is enough here, because the binder admits only one
                    // type called Cursor.
                    if ((obj.GetType().Name).Equals("Cursor"))
                    {
                        cursor = (Cursor)obj;
                    }
                    else
                    {
                        // Expected layout: [0] the Icon, [1] the x hotspot, [2] the y hotspot. The
                        // unboxing casts need boxed Int32 values, or an InvalidCastException
                        // reaches the catch below.
                        ArrayList iconAndHotspot = (ArrayList)obj;
                        cursor = CreateCursor((Icon)iconAndHotspot[0], (int)iconAndHotspot[1], (int)iconAndHotspot[2]);
                    }
                    //The window's cursor is set on its own thread
                    wnd.BeginInvoke((MethodInvoker)delegate { wnd.Cursor = cursor; });
                    // The 10 ms pause limits updates to about 100 per second, not counting
                    // deserialization time.
                    Thread.Sleep(10);
                }
                catch (Exception er)
                {
                    // Any failure, including a type the binder rejects, is logged; the loop then
                    // tries the next message unless the check below finds the connection gone.
                    logging.WriteLog("Exception", er.Message + '\n' + er.StackTrace);
                    //A stream that the server ended reads as nothing while Connected stays true
                    if (!tcp.Connected || (tcp.Client.Poll(0, SelectMode.SelectRead) && tcp.Available == 0))
                        break;
                }
            }
        }

        //Restricts deserialized cursor messages to the expected types
        private sealed class CursorBinder : SerializationBinder
        {
            /// <summary>
            /// Besides primitives, which cover the Int32 hotspots, only these exact types bind;
            /// IndexOf compares by equality, so derived types are rejected.
            /// </summary>
            private static readonly Type[] allowedTypes = { typeof(Cursor), typeof(Icon), typeof(ArrayList), typeof(Size), typeof(Object[]), typeof(byte[]) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve, and that case falls
                // through to the throw.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && (type.IsPrimitive || Array.IndexOf(allowedTypes, type) >= 0))
                    return type;
                throw new SerializationException("Unexpected type in cursor stream: " + typeName);
            }
        }

        public void resumeCursorClient()
        {
            if (cursorThread != null)
            {
                cursorThread.Resume();
                // prtEvent is set true here and false in suspendCursorClient, so it follows
                // whether the reader thread runs.
                wnd.prtEvent = true;
            }
        }

        public void suspendCursorClient()
        {
            if (cursorThread != null)
            {
                cursorThread.Suspend();
                wnd.prtEvent = false;
            }
        }

        //Stop the client thread for the cursor stream
        public void stopCursorThread()
        {
            if (tcp != null)
            {
                try
                {
                    // Closing first makes a Deserialize call that is blocked on the stream fail;
                    // the thread is then aborted if still alive, and any error is ignored.
                    tcp.Close();
                    if (cursorThread.IsAlive)
                        cursorThread.Abort();
                }
                catch(Exception)
                {
            
                }

            }
        }

        public void DisconnectCursorThread()
        {
            if (tcp != null)
            {
                try
                {

                    // Unlike stopCursorThread, this only closes the connection and does not abort
                    // the reader thread.
                    tcp.Close();
                 }
                catch (Exception)
                {                    
                }
            }
        }

        //Struct to store information about the cursor
        [Serializable()]
        public struct ICONINFO
        {
            /// <summary>
            /// Field order matches the Win32 ICONINFO structure that the user32 calls below fill
            /// and read.
            /// </summary>
            public bool fIcon;
            public Int32 xHotspot;
            public Int32 yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr CopyIcon(IntPtr hIcon);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr CreateIconIndirect(ref ICONINFO icon);
        /// <summary>
        /// to create cursor from an icon and x coordinates and y co ordinates
        /// </summary>
        public static Cursor CreateCursor(System.Drawing.Icon ic, int xhot, int yhot)
        {
            // GetIconInfo fills tmp, including the icon's bitmap handles. The hotspot is replaced,
            // fIcon false marks the result as a cursor, and CreateIconIndirect builds a new handle
            // for Cursor to wrap. For example, xhot 16 and yhot 16 put the click point at the
            // centre of a 32x32 icon.
            IntPtr ptr = ic.Handle;
            ICONINFO tmp;
            GetIconInfo(ptr, out tmp);
            tmp.xHotspot = xhot;
            tmp.yHotspot = yhot;
            tmp.fIcon = false;

            ptr = CreateIconIndirect(ref tmp);
            return new Cursor(ptr);
        }
    }
}
