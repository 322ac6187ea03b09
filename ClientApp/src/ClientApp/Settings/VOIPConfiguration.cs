/*
 * Reads four appSettings flags through ConfigurationManager when the single instance is first
 * requested; each is true only when its value is "true" in any letter case.
 */
using System;
using System.Configuration;

namespace ClientApp.Settings
{
    /// <summary>
    /// Settings of the build, read once from the program's settings file (App.config).
    /// </summary>
    public class VOIPConfiguration
    {
        private static VOIPConfiguration instance;

        public bool SentralBuild = Read("SentralBuild");
        public bool GABuild = Read("GABuild");
        public bool isTopMost = Read("isTopMost");
        public bool soundRedirect = Read("soundRedirect");

        public static VOIPConfiguration getInstance()
        {
            if (instance == null)
                instance = new VOIPConfiguration();
            return instance;
        }

        private static bool Read(string key)
        {
            // A missing key gives null, which Equals counts as unequal, so the flag is false.
            return "true".Equals(ConfigurationManager.AppSettings[key], StringComparison.OrdinalIgnoreCase);
        }
    }
}
