namespace StandInServer
{
    // SHAPE: filled by its issue.
    static class AudioChannel
    {
        public static void Start(Desktop desktop)
        {
        }
    }
}
