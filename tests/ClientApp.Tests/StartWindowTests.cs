using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClientApp.Settings;
using Xunit;

// The client's windows, singletons and fixed ports are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientApp.Tests
{
    public class StartWindowTests
    {
        [Fact]
        public void StartWindowLoadsTheHostListAndSelectsTheFirst()
        {
            File.WriteAllLines("HostList.txt", new[] { "127.0.0.1", "localhost" });
            try
            {
                using (ConnectServer start = new ConnectServer(new string[0]))
                {
                    ComboBox hosts = (ComboBox)start.Controls["ipCombo"];
                    Assert.Equal(new object[] { "127.0.0.1", "localhost" }, hosts.Items.Cast<object>());
                    Assert.Equal(0, hosts.SelectedIndex);
                    Assert.Equal("TelleRex VOIP Client", start.Text);
                }
            }
            finally
            {
                File.Delete("HostList.txt");
            }
        }
    }
}
