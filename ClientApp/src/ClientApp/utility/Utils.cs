using System;

namespace ClientApp.utility
{
    public class Utils
    {
        /// <summary>
        /// Ends the process at once; the callers would otherwise go on running.
        /// </summary>
        public static void ExitConsole()
        {
            Environment.Exit(0);
        }
    }
}
