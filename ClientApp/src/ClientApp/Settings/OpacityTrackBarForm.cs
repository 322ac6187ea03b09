using System.Windows.Forms;
using ClientApp.Client;

namespace ClientApp.Settings
{
    /// <summary>
    /// The narrow window that Ctrl+Shift+Plus/Minus shows: a vertical bar from 0 to 100 percent
    /// that sets the display's opacity and asks the server for a full update.
    /// </summary>
    public class OpacityTrackBarForm : Form
    {
        public EventClient eventclient;
        private ClientMainDisplay display;
        private TrackBar trackBar = new TrackBar();

        public OpacityTrackBarForm(ClientMainDisplay display)
        {
            this.display = display;
            // Kept above the display, and its keys go to the display (UpdateMessageFilter).
            Owner = display;
            trackBar.Orientation = Orientation.Vertical;
            trackBar.Maximum = 100;
            trackBar.TickFrequency = 10;
            trackBar.Dock = DockStyle.Fill;
            trackBar.Scroll += trackBar_Scroll;
            Controls.Add(trackBar);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            Text = "Opacity";
            Size = new System.Drawing.Size(81, 300);
            // Closing only hides it: the display shows the same window again.
            FormClosing += (sender, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); } };
        }

        public void SetTrackBar(int percent)
        {
            trackBar.Value = percent;
        }

        private void trackBar_Scroll(object sender, System.EventArgs e)
        {
            display.Opacity = trackBar.Value / 100.0;
            eventclient.SendmeFullUpdate();
        }
    }
}
