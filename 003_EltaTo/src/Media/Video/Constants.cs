namespace EltaTo.Media.Video
{
    /// <summary>
    /// Data-contract namespaces shared by the video model.
    /// </summary>
    public static class Constants
    {
        public const string NS_2012 = "http://www.vendor.example/draderex/2012";
    }
}
