namespace EltaTo.Storage
{
    /// <summary>
    /// Indicates how the Minimum Free Space value should be interpretted.
    /// </summary>
    public enum FreeSpaceMode
    {
        /// <summary>
        /// The Minimum Free Space value is an integer between 0 and 100.
        /// </summary>
        Percent = 0,

        /// <summary>
        /// Minimum Free Space value is in KB.
        /// </summary>
        Absolute
    }
}
