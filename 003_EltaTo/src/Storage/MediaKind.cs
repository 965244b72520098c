namespace EltaTo.Storage
{
	/// <summary>
    /// Lists the different Media Kinds
	/// </summary>
    public enum MediaKind
    {
        Unknown = 0,
        /// <summary>
        /// Audio
        /// </summary>
        Audio,
        /// <summary>
        /// Image or Picture
        /// </summary>
        Image,
        /// <summary>
        /// Video, Movie, etc.
        /// </summary>
        Video
    }
}
