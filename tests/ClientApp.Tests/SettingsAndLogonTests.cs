/*
 * Checks that the options window writes .config on OK but not on Cancel, and that the display
 * reads the same values back. It also checks the forms ParseMonitor accepts, and the request
 * RemoteLogonClient sends to a fake logon service that answers two connections. The existing
 * .config in the working directory is saved first and written back at the end.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClientApp.Client;
using ClientApp.Settings;
using Xunit;

namespace ClientApp.Tests
{
    public class SettingsAndLogonTests
    {
        /// <summary>
        /// Reads a private instance field of the form by name and casts it to T; a wrong T throws
        /// InvalidCastException.
        /// </summary>
        private static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void OptionsSavedOnOkAreWhatTheDisplayReads()
        {
            string[] before = File.Exists(".config") ? File.ReadAllLines(".config") : null;
            File.WriteAllLines(".config", new[] { "True", "True", "False", "kept", "F12" });
            try
            {
                using (SettingsForm options = new SettingsForm())
                {
                    options.Show();
                    Assert.True(Get<CheckBox>(options, "keyboardChk").Checked);
                    Get<CheckBox>(options, "keyboardChk").Checked = false;
                    // Keys.F11 | Keys.Control formats as "F11, Control", the text saved to the
                    // file and read back by the display.
                    typeof(SettingsForm).GetMethod("menuKeyBox_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(options, new object[] { null, new KeyEventArgs(Keys.F11 | Keys.Control) });
                    Get<Button>(options, "okBtn").PerformClick();
                }
                using (ClientMainDisplay display = new ClientMainDisplay())
                {
                    typeof(ClientMainDisplay).GetMethod("readFromConfigFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(display, null);
                    Assert.True(display.prtEvent);
                    Assert.False(Get<bool>(display, "kbEvent"));
                    Assert.False(Get<bool>(display, "soundChk"));
                    Assert.Equal("F11, Control", Get<string>(display, "menukey"));
                }
                Assert.Equal("kept", File.ReadAllLines(".config")[3]);

                // Cancel writes nothing.
                using (SettingsForm options = new SettingsForm())
                {
                    options.Show();
                    Get<CheckBox>(options, "mouseChk").Checked = false;
                    Get<Button>(options, "cancelBtn").PerformClick();
                }
                // mouseChk was cleared, but Cancel left the file as OK had written it.
                Assert.Equal(new[] { "True", "False", "False", "kept", "F11, Control" }, File.ReadAllLines(".config"));
            }
            finally
            {
                // If no .config existed before, the one written here stays.
                if (before != null)
                    File.WriteAllLines(".config", before);
            }
        }

        [Fact]
        public void ParseMonitorAcceptsAllOrOneOfTwoMonitors()
        {
            using (ConnectServer start = new ConnectServer(new string[0]))
            {
                // 0 stands for all monitors; the out-of-range 5 and every malformed string give
                // -1.
                Assert.Equal(0, start.ParseMonitor("monitor=all"));
                Assert.Equal(2, start.ParseMonitor("monitor=2"));
                Assert.Equal(-1, start.ParseMonitor("monitor=5"));
                foreach (string malformed in new[] { "screen=1", "monitor", "monitor=x" })
                    Assert.Equal(-1, start.ParseMonitor(malformed));
            }
        }

        [Fact]
        public async Task IsUserValidSendsTheCredentialsToTheLogonService()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, RemoteLogonClient.PORT);
            listener.Start();
            try
            {
                // Answers two requests: 1 for command 1 with user, pw, LOCAL, 0 otherwise.
                Task service = Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++)
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            client.ReceiveTimeout = 5000;
                            BinaryReader reader = new BinaryReader(client.GetStream());
                            // The non-short-circuit & reads all three strings even after a
                            // mismatch, so the whole request is consumed before the answer byte;
                            // ReadString expects the length-prefixed form BinaryWriter writes.
                            bool valid = reader.ReadByte() == 1 & reader.ReadString() == "user"
                                & reader.ReadString() == "pw" & reader.ReadString() == "LOCAL";
                            client.GetStream().WriteByte((byte)(valid ? 1 : 0));
                        }
                });
                RemoteLogonClient logon = new RemoteLogonClient("127.0.0.1");
                Assert.True(logon.IsUserValid("user", "pw", "LOCAL"));
                Assert.False(logon.IsUserValid("user", "wrong", "LOCAL"));
                // Both requests must be served within 5 s; awaiting the service afterwards
                // rethrows any error raised inside it.
                Assert.Same(service, await Task.WhenAny(service, Task.Delay(5000)));
                await service;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
