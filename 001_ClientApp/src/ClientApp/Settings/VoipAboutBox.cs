using System.Windows.Forms;

namespace ClientApp.Settings
{
    // SHAPE: replaced by issue 3.
    public class VoipAboutBox : Form
    {
    }
}
