using System.Windows.Forms;
using ClientApp.Client;

namespace ClientApp.Settings
{
    // SHAPE: replaced by issue 5.
    public class OpacityTrackBarForm : Form
    {
        public EventClient eventclient;

        public OpacityTrackBarForm(ClientMainDisplay display) { }

        public void SetTrackBar(int percent) { }
    }
}
