using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ClientApp.Settings
{
    /// <summary>
    /// A small window with the current step of the command-line logon. It runs its own message
    /// loop on a thread of its own, so it stays drawn while the caller's thread sleeps.
    /// </summary>
    public class ProgressDialog
    {
        private Form form;
        private Label stepLabel;

        public void ShowProgress()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                form = new Form();
                stepLabel = new Label();
                stepLabel.Location = new Point(12, 12);
                stepLabel.Size = new Size(276, 20);
                form.ClientSize = new Size(300, 44);
                form.Controls.Add(stepLabel);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.ControlBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Text = GUIComponent.GetProductName();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne();
        }

        public void SetProgressLable(string text)
        {
            form.Invoke((MethodInvoker)delegate { stepLabel.Text = text; });
        }

        public void StopProgress()
        {
            form.Invoke((MethodInvoker)form.Close);
        }
    }
}
