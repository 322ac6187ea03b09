namespace StandInServer
{
    // SHAPE: filled by its issue.
    static class LogonChannel
    {
        public static void Start(Desktop desktop)
        {
        }
    }
}
