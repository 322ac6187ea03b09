using System;
using System.Windows.Forms;
using ClientApp.Settings;

namespace ClientApp
{
    static class Program
    {
        /// <summary>
        /// Arguments: host user password [monitor=N]; with none the start window waits for a host.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new ConnectServer(args));
        }
    }
}
