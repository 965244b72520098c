namespace EltaTo.Storage
{
    /// <summary>
    /// Lists the different Location Kinds.
    /// </summary>
    public enum LocationKind
    {
        Unknown=0,
        /// <summary>
        /// Hard Drive. (i.e "F:\")
        /// </summary>
        Drive,
        /// <summary>
        /// Storage Location is over the network. (i.e. "\\HOST\Folders\")
        /// </summary>
        SMB,
        /// <summary>
        /// Storage Location is a WebDAV location
        /// </summary>
        HTTP
	}
}
