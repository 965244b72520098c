namespace EltaTo.SNEBS.DNS
{
    /// <summary>
    /// Join event.
    /// </summary>
    /// <param name="record">Copy of new record. Records are copied before update to preserve sorting order.</param>
    public delegate void JoinDelegate(SNEBSPeer record);
}
