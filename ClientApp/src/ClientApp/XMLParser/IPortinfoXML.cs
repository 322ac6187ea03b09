using System.IO;
using System.Xml;

namespace ClientApp.XMLParser
{
    /// <summary>
    /// The IP/port information file of a Sentral build, IPPortInfo.xml in the working folder:
    /// &lt;IPPortInfo&gt;&lt;History&gt;&lt;Host IP="..." Port="..."/&gt;...&lt;/History&gt;&lt;/IPPortInfo&gt;,
    /// History holding the connections made.
    /// </summary>
    public class IPortinfoXML
    {
        private const string FileName = "IPPortInfo.xml";

        /// <summary>
        /// Empties the connection history and keeps the rest of the file; no file, nothing to do.
        /// </summary>
        public static void ResetHistory()
        {
            if (!File.Exists(FileName))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(FileName);
            foreach (XmlElement history in doc.GetElementsByTagName("History"))
            {
                history.IsEmpty = true;
            }
            doc.Save(FileName);
        }
    }
}
