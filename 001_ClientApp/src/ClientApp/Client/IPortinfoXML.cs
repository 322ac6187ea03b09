namespace ClientApp.XMLParser
{
    // SHAPE: replaced by issue 4.
    public class IPortinfoXML
    {
        public static void ResetHistory() { }
    }
}
