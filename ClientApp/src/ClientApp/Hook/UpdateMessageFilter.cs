using System.Windows.Forms;
using ClientApp;

namespace DesktopDemo.Server.hook
{
    /// <summary>
    /// Hands the keys typed in the display window, or a window it owns, to
    /// ClientMainDisplay.KeyHandler. wParam is the virtual-key code; lParam bits 16-23 the scan
    /// code, 24 extended, 29 Alt, 31 transition (0 pressed). Keys for other windows, or while the
    /// display is not showing, go on as usual.
    /// </summary>
    public class UpdateMessageFilter : IMessageFilter
    {
        /// <summary>
        /// The message the keyboard hook posts to the UI thread: WM_APP + 1, since Mono uses
        /// WM_USER + 1 itself (for mouse enter).
        /// </summary>
        public const uint KEYBOARD_MSG = 0x8000 + 1;
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

        private ClientMainDisplay form;

        public void SetParentForm(ClientMainDisplay form)
        {
            this.form = form;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (form == null || !form.Visible)
                return false;
            Form target;
            switch (m.Msg)
            {
                case (int)KEYBOARD_MSG:
                    // Posted to the thread, not to a window: it belongs to the active window.
                    target = Form.ActiveForm;
                    break;
                case WM_KEYDOWN:
                case WM_KEYUP:
                case WM_SYSKEYDOWN:
                case WM_SYSKEYUP:
                    Control control = Control.FromChildHandle(m.HWnd);
                    target = control == null ? null : control.FindForm();
                    break;
                default:
                    return false;
            }
            // The display's own windows (the opacity bar) count as the display: the keys held
            // when the bar takes the focus are released there.
            if (target == null || (target != form && target.Owner != form))
                return false;
            uint lParam = (uint)m.LParam.ToInt64();
            form.KeyHandler((lParam >> 16) & 0xFF, (uint)m.WParam.ToInt64(), lParam >> 31, (lParam >> 24) & 1, (lParam >> 29) & 1);
            // Consumed: the key is the remote computer's, so the display's buttons and scrolling
            // do not act on it too.
            return true;
        }
    }
}
