using System.IO;
using System.Net.Sockets;

namespace StandInServer
{
    /// <summary>
    /// TCP 5558: stands in for the remote machine's logon service (RemoteLogonClient). One request
    /// a connection: a command byte (1 IsUserValid, 2 IsAnySessionActive, 3 SimulateCAD, 4
    /// PerformRemoteLogin, 5 IsMirrorDriverLoaded), for 1 and 4 user, password and domain as
    /// BinaryWriter strings; the reply is one byte, 1 for true. The only account is the one given
    /// with --user and --password.
    /// </summary>
    static class LogonChannel
    {
        public static void Start(Desktop desktop)
        {
            Program.Listen(5558, client =>
            {
                using (client)
                {
                    try
                    {
                        client.ReceiveTimeout = 10000;
                        BinaryReader reader = new BinaryReader(client.GetStream());
                        bool answer = Answer(desktop, reader.ReadByte(), reader);
                        client.GetStream().WriteByte((byte)(answer ? 1 : 0));
                    }
                    catch (IOException e)
                    {
                        desktop.AddEvent("logon: " + e.Message);
                    }
                }
            });
        }

        private static bool Answer(Desktop desktop, byte command, BinaryReader reader)
        {
            switch (command)
            {
                case 1:
                case 4:
                    string user = reader.ReadString(), password = reader.ReadString(), domain = reader.ReadString();
                    bool valid = desktop.User != null && user == desktop.User && password == desktop.Password;
                    if (command == 4 && valid)
                        desktop.LoggedIn = true;
                    desktop.AddEvent((command == 1 ? "logon: IsUserValid " : "logon: PerformRemoteLogin ") + domain + "\\" + user + ": " + valid);
                    return valid;
                case 2:
                    desktop.AddEvent("logon: IsAnySessionActive: " + desktop.LoggedIn);
                    return desktop.LoggedIn;
                case 3:
                    desktop.AddEvent("logon: SimulateCAD");
                    return true;
                case 5:
                    desktop.AddEvent("logon: IsMirrorDriverLoaded: " + desktop.LoggedIn);
                    return desktop.LoggedIn;
            }
            desktop.AddEvent("logon: unknown command " + command);
            return false;
        }
    }
}
