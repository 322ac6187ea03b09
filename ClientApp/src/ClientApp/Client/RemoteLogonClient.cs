using System.IO;
using System.Net.Sockets;

namespace ClientApp.Client
{
    /// <summary>
    /// Requests to the server's logon service on TCP 5558, one a connection: a command byte (1
    /// IsUserValid, 2 IsAnySessionActive, 3 SimulateCAD, 4 PerformRemoteLogin, 5
    /// IsMirrorDriverLoaded), for 1 and 4 the user, password and domain as BinaryWriter strings,
    /// answered with one byte, 1 for true.
    /// </summary>
    public class RemoteLogonClient
    {
        public const int PORT = 5558;
        private string ip;

        public RemoteLogonClient(string ip)
        {
            this.ip = ip;
        }

        public bool IsUserValid(string user, string password, string domain)
        {
            return Request(1, user, password, domain);
        }

        public bool IsAnySessionActive()
        {
            return Request(2);
        }

        public void SimulateCAD()
        {
            Request(3);
        }

        public void PerformRemoteLogin(string user, string password, string domain)
        {
            Request(4, user, password, domain);
        }

        public bool IsMirrorDriverLoaded()
        {
            return Request(5);
        }

        private bool Request(byte command, params string[] values)
        {
            using (TcpClient client = new TcpClient(ip, PORT))
            {
                BinaryWriter writer = new BinaryWriter(client.GetStream());
                writer.Write(command);
                foreach (string value in values)
                    writer.Write(value);
                writer.Flush();
                return client.GetStream().ReadByte() == 1;
            }
        }
    }
}
