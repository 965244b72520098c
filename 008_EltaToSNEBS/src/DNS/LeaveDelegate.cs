namespace EltaTo.SNEBS.DNS
{
    /// <summary>
    /// Leave event.
    /// </summary>
    /// <param name="record">Copy of original record. Records are copied before update to preserve sorting order.</param>
    public delegate void LeaveDelegate(SNEBSPeer record);
}
