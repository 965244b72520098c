/*
 * Holds the fixed network ports and server host names that several programs share, together with
 * two helpers that each wrap one server host name in a list.
 */
using System;
using System.Collections.Generic;

namespace EltaTo
{
    /// <summary>
    /// Networking constants are required to be available from any source, hence these have been made
    /// into a library for the FullPack, and the DRADEREXMini App Record Message integration
    /// </summary>
    /// <remarks>
    /// Must be .NET 2.0 bindable because of DRADEREXMini
    /// </remarks>
    public static class NetworkConstants
    {
        /// <summary>
        /// Returns a new list on every call, so a caller may add further addresses without
        /// affecting other callers.
        /// </summary>
        public static List<String> IWS_LICENSE_SERVER_WELLKNOWNADDRESSES()
        {
            return new List<String>(){NetworkConstants.DNSADDRESS_IWS_LICENSE_SERVER};
        }

        public static List<String> IWS_VIDEOMETADATA_SERVER_WELLKNOWNADDRESSES()
        {
            return new List<String>() { NetworkConstants.DNSADDRESS_IWS_VIDEOMETADATA_SERVER };
        }

        /// <summary>
        /// Being static readonly rather than const, these values are read from this assembly at run
        /// time instead of being compiled into callers.
        /// </summary>
        public static readonly int NETPORT_IWS_REMOTEMANAGEMENT_AGENT_HTTP                =  5901;
        public static readonly int NETPORT_IWS_LICENSE_AGENT_WCF                          =  5110;
        /// <summary>
        /// Each HTTP port is its WCF port plus one, and NETPORT_AKEMI_SERVER_TCP follows the HTTP
        /// port, so 5150 gives 5151 and 5152. Static fields initialize in declaration order, so a
        /// derived port must stay below the field it adds to; placed above it, it would read 0 and
        /// become 1.
        /// </summary>
        public static readonly int NETPORT_IWS_LICENSE_AGENT_HTTP                         =  NetworkConstants.NETPORT_IWS_LICENSE_AGENT_WCF + 1;
        public static readonly int NETPORT_AYANE_PLAYER_WCF                               =  5120;
        public static readonly int NETPORT_AYANE_PLAYER_HTTP                              =  NetworkConstants.NETPORT_AYANE_PLAYER_WCF + 1;
        public static readonly int NETPORT_AKEMI_SERVER_WCF                               =  5150;
        public static readonly int NETPORT_AKEMI_SERVER_HTTP                              =  NetworkConstants.NETPORT_AKEMI_SERVER_WCF + 1;
        public static readonly int NETPORT_AKEMI_SERVER_TCP                               =  NetworkConstants.NETPORT_AKEMI_SERVER_HTTP + 1;
        public static readonly String DNSADDRESS_IWS_LICENSE_SERVER                       =  "license.iws.example";
        public static readonly int NETPORT_IWS_LICENSE_SERVER_WCF                         =  5510;
        public static readonly int NETPORT_IWS_LICENSE_SERVER_HTTP                        =  NetworkConstants.NETPORT_IWS_LICENSE_SERVER_WCF + 1;
        public static readonly String DNSADDRESS_IWS_VIDEOMETADATA_SERVER                 =  "video.id.iws.example";
        public static readonly int NETPORT_IWS_VIDEOMETADATA_SERVER_WCF                   =  5530;
        public static readonly int NETPORT_IWS_VIDEOMETADATA_SERVER_HTTP                  =  NetworkConstants.NETPORT_IWS_VIDEOMETADATA_SERVER_WCF + 1;
        /// <summary>
        /// The legacy HTTP port stands alone rather than being derived from a WCF port.
        /// </summary>
        public static readonly int NETPORT_IWS_VIDEOMETADATA_SERVER_LEGACY_HTTP           =  4925;

    }
}
