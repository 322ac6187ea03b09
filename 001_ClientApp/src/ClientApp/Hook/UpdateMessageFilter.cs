using System.Windows.Forms;
using ClientApp;

namespace DesktopDemo.Server.hook
{
    // SHAPE: replaced by issue 5.
    public class UpdateMessageFilter : IMessageFilter
    {
        public const uint KEYBOARD_MSG = 0x0400 + 1;

        public void SetParentForm(ClientMainDisplay form) { }

        public bool PreFilterMessage(ref Message m) { return false; }
    }
}
