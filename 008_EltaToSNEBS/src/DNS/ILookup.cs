using System.Collections.Generic;
using System.Linq;

namespace EltaTo.SNEBS.DNS
{
    /// <summary>
    /// Provides a method to resolve SNEBSPeer entries for customers. // SNEBSClient shaped by "Customer" who uses service.
    /// </summary>
    public interface ILookup
    {
        /// <summary>
        /// A method of indentifying the peer using specific serial numbers.
        /// </summary>
        /// <param name="swSerialNo">Software serial number.</param>
        /// <returns>A reference to a record if found 'Null' otherwise.</returns>
        SNEBSPeer FindPeer(string swSerialNo);

        /// <summary>
        /// A method of indentifying the peer using specific serial numbers.
        /// </summary>
        /// <param name="swSerialNo">Software serial number.</param>
        /// /// <param name="svcID">Service specific identifier (ex. DNS entry ID).</param>
        /// <returns>A reference to a record if found 'Null' otherwise.</returns>
        SNEBSPeer FindPeer(string swSerialNo, string svcID);

        /// <summary>
        /// A method of indentifying all peers with a specified service ID: svcID.
        /// </summary>
        /// <param name="svcID">Service ID.</param>
        /// <returns>A list of references to peer records (empty if none found).</returns>
        List<SNEBSPeer> FindPeers(string svcID);

        /// <summary>
        /// A method to return a peer's given name.
        /// </summary>
        /// <param name="swSerialNo">Original software serial number.</param>
        /// <param name="svcID">Original tag supplied by customer.</param>
        /// <returns>This peer's "nice name" (otherwise null).</returns>
        string FindNiceName(string swSerialNo, string svcID);
    }
}
