namespace StandInServer
{
    // SHAPE: filled by its issue.
    static class ImageChannel
    {
        public static void Start(Desktop desktop)
        {
        }
    }
}
