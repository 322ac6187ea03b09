/*
 * Holds fixed product text and chooses branding images, icons and names from the embedded resource
 * table according to VOIPConfiguration's SentralBuild flag, which is read on every call.
 * VideoSettings is a lazily created singleton that changes the display driver's acceleration level
 * in the registry, calls a native refresh, and then writes the earlier level back. Each registry
 * write first reads the current level into systemValue, and the restore step depends on saving
 * that value before it is overwritten.
 */
using System;
using System.Drawing;
using System.Resources;

using System.Windows.Forms;
using ClientApp.Client;



namespace ClientApp.Settings
{
    //Class to store general component parameters
    class GUIComponent
    {
        public const string Version = "1.0.16";
        public const string Year = "2009";
        public const string AssemblyTitle = "TelleRex VOIP Client.";
        public const string CompanyName = "TelleRex.";
        public const string ProductName = "TelleRex Video Over IP";
        public const string CopyRight = "TelleRex 2009";
        public const string AssemblyDescription = "VideoOverIP is a new experience remoting protocol designed to provide an excellent user experience over a range of network conditions. For more information please visit our website: www.tellerex.com";

        /// <summary>
        /// GetObject returns null for a name missing from the resource set, and the casts below
        /// then pass that null on.
        /// </summary>
        private static ResourceManager objMgr = new ResourceManager("ClientApp.Properties.Resources", typeof(ClientApp.Properties.Resources).Assembly);


        //Get proper icon for title bar based on type of product
        public static Icon GetIcon()
        {
            // Each getter chooses between two resource names, or two strings, using the same flag.
            if (VOIPConfiguration.getInstance().SentralBuild)
                return (Icon)objMgr.GetObject("voip");
            else
                return (Icon)objMgr.GetObject("TelleRexvoip");
        }
        public static Image GetImage()
        {
            if (VOIPConfiguration.getInstance().SentralBuild)
                return (Image)objMgr.GetObject("about");
            else
                return (Image)objMgr.GetObject("TelleRexSplash");
        }
        public static Image GetTitleImage()
        {
            if (VOIPConfiguration.getInstance().SentralBuild)
                return (Image)objMgr.GetObject("PCoE_Title");
            else
                return (Image)objMgr.GetObject("logo");
        }
        public static String GetProductName()
        {
            if (VOIPConfiguration.getInstance().SentralBuild)
                return "DraleRen PCoE Client";
            else
                return "TelleRex VOIP Client";
        }
    }

    class VideoSettings
    {
        private int systemValue;

        private static VideoSettings objVideoSettings;

        [System.Runtime.InteropServices.DllImport("VideoSupport.dll")]
        extern static int refreshHardwareAcceleration();

        /// <summary>
        /// Created on the first call; every later call returns the same object.
        /// </summary>
        public static VideoSettings getInstance()
        {
            if (objVideoSettings == null)
            {
                objVideoSettings = new VideoSettings();
                return objVideoSettings;
            }
            else return objVideoSettings;
        }
        /// <summary>
        /// Nothing in this class sets changeFlag to false, so setAccelerationLevel always refreshes
        /// and restores.
        /// </summary>
        private bool changeFlag = true;

        private VideoSettings()
        {
        }
        /// <summary>
        /// Example: with the registry at 0 and a request for 5, changeRegistry saves 0 in
        /// systemValue and writes 5; the native refresh runs, and resetRegistry writes 0 back.
        /// </summary>
        public void setAccelerationLevel(int AccelerationLevel)
        {
            changeRegistry(AccelerationLevel);
            if (changeFlag)
            {
                VideoSettings.refreshHardwareAcceleration();
                resetRegistry();
            }
        }
        public void resetRegistry()
        {
            // changeRegistry overwrites systemValue with the value it reads, which is the level
            // just set, so the saved value is copied first and put back afterwards.
            int systemVariable = systemValue;

            changeRegistry(systemVariable);
            systemValue = systemVariable;
        }
        private Boolean changeRegistry(int AccelerationLevel)
        {
            Microsoft.Win32.RegistryKey key = null;
            Boolean noExceptionOccured = true;
            try
            {
                // The \Device\Video0 value holds a registry path; the part from "System" onward is
                // opened as a key under LocalMachine, so a path such as
                // \Registry\Machine\System\... becomes System\....
                String driverRegistryPath = @"HARDWARE\DEVICEMAP\VIDEO";
                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(driverRegistryPath);

                String subKeyPath = (String)key.GetValue(@"\Device\Video0");
                key.Close();
                key = null;
                subKeyPath = subKeyPath.Substring(subKeyPath.IndexOf("System"));

                key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subKeyPath);

                // Appending "" turns a missing value into an empty string, and Parse then throws,
                // so the catch sets the saved level to 0.
                systemValue = Int32.Parse(key.GetValue("Acceleration.Level") + "");

            }
            catch (SystemException e)
            {
                // Both catch blocks do the same thing: on any failure the saved level falls back
                // to 0.
                if (key != null)
                    key.CreateSubKey("Acceleration.Level");
                systemValue = 0;
                Console.Write(e.StackTrace);

            }
            catch (Exception e)
            {
                if (key != null)
                    key.CreateSubKey("Acceleration.Level");
                systemValue = 0;
                Console.Write(e.StackTrace);

            }
            finally
            {
                // The finally block writes the requested level as a DWORD whenever a key is open,
                // even after a failed read.
                if (key != null)
                {
                    key.SetValue("Acceleration.Level", AccelerationLevel + "", Microsoft.Win32.RegistryValueKind.DWord);
                    key.Close();
                }
                noExceptionOccured = false;
            }
            return noExceptionOccured;
        }

    }

}
