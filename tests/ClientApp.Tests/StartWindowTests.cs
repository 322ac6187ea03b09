/*
 * Checks that the start window fills its host box from HostList.txt, and that VideoSettings leaves
 * the driver's acceleration level at the driver's own value. The driver's key is found through the
 * video device map in the registry. The registry test writes under HKLM, which needs administrator
 * rights.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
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
                    // Hosts appear in file order and the first is selected.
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

        [Fact]
        public void AccelerationLevelGoesBackToTheDriversOwn()
        {
            const string driver = @"System\ClientAppTests\Video0";
            // The video device map names the driver's key, which holds its own level, 1.
            using (RegistryKey map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\VIDEO"))
                map.SetValue(@"\Device\Video0", @"\Registry\Machine\" + driver);
            // The map value above uses \Registry\Machine\, the kernel form of HKLM, to point at
            // this test driver key.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(driver))
                key.SetValue("Acceleration.Level", 1, RegistryValueKind.DWord);
            try
            {
                // After setting level 3 and again after resetRegistry, the driver's key holds its
                // own 1.
                VideoSettings.getInstance().setAccelerationLevel(3);
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(driver).GetValue("Acceleration.Level"));
                VideoSettings.getInstance().resetRegistry();
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(driver).GetValue("Acceleration.Level"));
            }
            finally
            {
                // Removes only the map value written above, then the whole test tree holding the
                // driver key.
                using (RegistryKey map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\VIDEO"))
                    map.DeleteValue(@"\Device\Video0");
                Registry.LocalMachine.DeleteSubKeyTree(@"System\ClientAppTests");
            }
        }
    }
}
