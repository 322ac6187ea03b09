using System.Windows.Forms;

namespace ClientApp.Client
{
    // SHAPE: replaced by issue 5.
    public class EventClient
    {
        public EventClient(string ip, ClientMainDisplay display) { }
        public void onConnect() { }
        public void onDisConnect() { }
        public void sendKeyBoardMsg(byte vk, byte scan, bool pressed, bool extended) { }
        public void MouseMove(int x, int y) { }
        public void PressOrReleaseMBtn(bool press, MouseButtons button, int x, int y) { }
        public void MouseWheelMove(int delta) { }
        public void SendmeFullUpdate() { }
        public void sendCtrlAltDelMessage() { }
        public void SendGetSelectedMonitor(int monitor) { }
        public void suspend() { }
        public void resume() { }
    }
}
