namespace EltaTo.SNEBS
{
    /// <summary>
    /// Generic message area.
    /// </summary>
    /// <param name="message">See SNEBSMessage class for SNEBS message contents; see [ElderaSN.SockServer.Core] for socket server message details.</param>
    public delegate void SNEBSMessageDelegate(SNEBSMessage message);
}
