namespace EltaTo.SNEBS.DNS
{
    /// <summary>
    /// Update event.
    /// </summary>
    /// <param name="record">Copy of updated record. Records are copied before update to preserve sorting order.</param>
    public delegate void UpdateDelegate(SNEBSPeer record);
}
