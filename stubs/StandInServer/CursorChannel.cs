namespace StandInServer
{
    // SHAPE: filled by its issue.
    static class CursorChannel
    {
        public static void Start(Desktop desktop)
        {
        }
    }
}
