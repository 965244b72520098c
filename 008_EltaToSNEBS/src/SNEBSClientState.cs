namespace EltaTo.SNEBS
{
    /// <summary>
    /// Lifetime state of SNEBSClient instance.
    /// </summary>
    public enum SNEBSClientState
    {
        /// <summary>
        /// Stopped.
        /// </summary>
        Stopped,
        /// <summary>
        /// In the process of starting.
        /// </summary>
        Starting,
        /// <summary>
        /// Running.
        /// </summary>
        Running,
        /// <summary>
        /// In the process of stopping.
        /// </summary>
        Stopping
    }
}
