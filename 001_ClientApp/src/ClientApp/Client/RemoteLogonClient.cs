namespace ClientApp.Client
{
    // SHAPE: replaced by issue 8.
    public class RemoteLogonClient
    {
        public RemoteLogonClient(string ip) { }
        public bool IsUserValid(string user, string password, string domain) { return false; }
        public bool IsAnySessionActive() { return false; }
        public void SimulateCAD() { }
        public void PerformRemoteLogin(string user, string password, string domain) { }
        public bool IsMirrorDriverLoaded() { return false; }
    }
}
