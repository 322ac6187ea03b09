// Stand-in for the remote computer that the client connects to. It is not the real server: its
// desktop is a picture it draws itself, and it serves the client's channels on this machine only.
// Usage: mono StandInServer.exe [--size WIDTHxHEIGHT] [--user NAME --password PASSWORD]
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            Desktop desktop = new Desktop(800, 600);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--size":
                        string[] size = args[i + 1].Split('x');
                        desktop = new Desktop(int.Parse(size[0]), int.Parse(size[1])) { User = desktop.User, Password = desktop.Password };
                        break;
                    case "--user": desktop.User = args[i + 1]; break;
                    case "--password": desktop.Password = args[i + 1]; break;
                }
            }
            ImageChannel.Start(desktop);
            EventChannel.Start(desktop);
            CursorChannel.Start(desktop);
            LogonChannel.Start(desktop);
            AudioChannel.Start(desktop);
            Console.WriteLine("Stand-in server: desktop {0}x{1} on 127.0.0.1", desktop.Width, desktop.Height);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Accepts clients on a TCP port of 127.0.0.1, each served on a thread of its own.</summary>
        public static void Listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
