using System;
using System.Linq;

namespace EltaTo.SNEBS.DNS
{
    /// <summary>
    /// A peer is identified as a controlled platform device.
    /// </summary>
    public class SNEBSPeer : SNEBSPeerCore
    {
        private DateTime _runningSince = DateTime.MinValue; /// Resets on application restart.
        private DateTime _lastActivity = DateTime.Now; /// Records the time of the last activity on this peer (msg sent or received)

        /// <summary>
        /// Create a default instance of a peer.
        /// </summary>
        public SNEBSPeer()
        {
        }

        /// <summary>
        /// Create a specific peer instance.
        /// </summary>
        /// <param name="swSerialNo">Software serial number.</param>
        /// <param name="hwSerialNo">Hardware serial number.</param>
        /// <param name="svcClass">Service grouping.</param>
        /// <param name="svcID">Service serial number.</param>
        /// <param name="svcPort">TCP port clients must connection to.</param>
        /// <param name="ipAddress">IP address (for peer in question).</param>
        /// <param name="aboutPath">Path to service information.</param>
        /// <param name="niceName">An end-user defined, preferably unique name.</param>
        /// <param name="distance">A software route metric, usually describing the number of gateways to reach the service (0 for the same gateway).</param>
        /// <param name="runningSince">Runtime / startup date-time stamp.</param>
        public SNEBSPeer(string swSerialNo, string hwSerialNo, string svcClass, string svcID, int svcPort, string ipAddress, string aboutPath, string niceName, int distance, DateTime runningSince)
            : base(swSerialNo, hwSerialNo, svcClass, svcID, svcPort, ipAddress, aboutPath, niceName, distance)
        {
            RunningSince = runningSince;
            LastActivity = DateTime.Now;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="record">The original record.</param>
        public SNEBSPeer(SNEBSPeer record)
            : base(record)
        {
            //
            // Validate arguments.
            //
            if (record == null)
                throw new System.ArgumentNullException("Record cannot be null.");

            //
            // Copy fields.
            //
            RunningSince = record.RunningSince;
            LastActivity = record.LastActivity;
        }

        /// <summary>
        /// Running since time stamp.
        /// </summary>
        public DateTime RunningSince
        {
            get
            {
                return (_runningSince);
            }

            set
            {
                _runningSince = value;
            }
        }

        /// <summary>
        /// The time of the last activity detected on this peer (msg sent or received).
        /// </summary>
        public DateTime LastActivity
        {
            get
            {
                return (_lastActivity);
            }

            set
            {
                _lastActivity = value;
            }
        }

        private int _msgSeqNo = -1;
        private int _countMessagesOutOfSequence = 0;
        /// <summary>
        /// An incremental sequence number that is tagged on all SNEBS messages from a specific peer stored in a local repository.
        /// LIFO and FIFO queues should use this sequence number to ensure that messages are accounted for and the nominal
        /// order of messages is maintained (if some activity is dependent on a message order).
        /// </summary>
        public int MsgSeqNo
        {
            get
            {
                return (_msgSeqNo);
            }

            set
            {
                if (value < -1)
                    _msgSeqNo = -1;
                else
                    _msgSeqNo = value;
            }
        }

        /// <summary>
        /// Messages that have skipped sequence and are obviously out of order from a specific peer.
        /// </summary>
        public int CountMessagesOutOfSequence
        {
            get
            {
                return (_countMessagesOutOfSequence);
            }
        }

        #region Equivalency

        /// <summary>
        /// Test if the running since values for two records are different.
        /// </summary>
        /// <param name="recordA">A record.</param>
        /// <param name="recordB">A record.</param>
        /// <returns>True if the running since values are different, false othersise.</returns>
        public static bool IsDifferent_RunningSince(SNEBSPeer recordA, SNEBSPeer recordB)
        {

            // Validate arguments.
            if (recordA == null)
                throw new System.ArgumentNullException("recordA");
            if (recordB == null)
                throw new System.ArgumentNullException("recordB");

            // RunningSince.
            if (!recordA.RunningSince.Equals(recordB.RunningSince))
                return true;

            // Running since values are equal.
            return false;
        }

        /// <summary>
        /// Test if two records are different.
        /// </summary>
        /// <param name="recordA">A record.</param>
        /// <param name="recordB">A record.</param>
        /// <returns>True if they are different, false if equivalent.</returns>
        public static bool IsDifferent(SNEBSPeer recordA, SNEBSPeer recordB)
        {
            // Validate arguments.
            if (recordA == null)
                throw new System.ArgumentNullException("recordA");
            if (recordB == null)
                throw new System.ArgumentNullException("recordB");

            // SwSerialNo.
            if (SNEBSPeerCore.IsDifferent_SwSerialNo(recordA, recordB))
                return true;
            // HwSerialNo.
            if (SNEBSPeerCore.IsDifferent_HwSerialNo(recordA, recordB))
                return true;
            // SvcClass.
            if (SNEBSPeerCore.IsDifferent_SvcClass(recordA, recordB))
                return true;
            // SvcID.
            if (SNEBSPeerCore.IsDifferent_SvcID(recordA, recordB))
                return true;
            // SvcPort.
            if (SNEBSPeerCore.IsDifferent_SvcPort(recordA, recordB))
                return true;
            // IPAddress.
            if (SNEBSPeerCore.IsDifferent_IPAddress(recordA, recordB))
                return true;
            // AboutPath.
            if (SNEBSPeerCore.IsDifferent_AboutPath(recordA, recordB))
                return true;
            // NiceName.
            if (SNEBSPeerCore.IsDifferent_NiceName(recordA, recordB))
                return true;
            // Distance.
            if (SNEBSPeerCore.IsDifferent_Distance(recordA, recordB))
                return true;
            // RunningSince.
            if (IsDifferent_RunningSince(recordA, recordB))
                return true;

            // No fields are different.
            return false;
        }

        /// <summary>
        /// Test if the IP address for two records are different.
        /// </summary>
        /// <param name="recordA">A record.</param>
        /// <param name="recordB">A record.</param>
        /// <returns>True if the IP addresses are different, false othersise.</returns>
        public static bool IsDifferent_OnlyIPAddress(SNEBSPeer recordA, SNEBSPeer recordB)
        {

            // Validate arguments.
            if (recordA == null)
                throw new System.ArgumentNullException("recordA");
            if (recordB == null)
                throw new System.ArgumentNullException("recordB");

            // SwSerialNo.
            if (SNEBSPeerCore.IsDifferent_SwSerialNo(recordA, recordB))
                return false;
            // HwSerialNo.
            if (SNEBSPeerCore.IsDifferent_HwSerialNo(recordA, recordB))
                return false;
            // SvcClass.
            if (SNEBSPeerCore.IsDifferent_SvcClass(recordA, recordB))
                return false;
            // SvcID.
            if (SNEBSPeerCore.IsDifferent_SvcID(recordA, recordB))
                return false;
            // SvcPort.
            if (SNEBSPeerCore.IsDifferent_SvcPort(recordA, recordB))
                return false;
            // AboutPath.
            if (SNEBSPeerCore.IsDifferent_AboutPath(recordA, recordB))
                return false;
            // NiceName.
            if (SNEBSPeerCore.IsDifferent_NiceName(recordA, recordB))
                return false;
            // Distance.
            if (SNEBSPeerCore.IsDifferent_Distance(recordA, recordB))
                return false;
            // RunningSince.
            if (IsDifferent_RunningSince(recordA, recordB))
                return false;

            // Different (only) by IP address.
            return (SNEBSPeerCore.IsDifferent_IPAddress(recordA, recordB));
        }
        #endregion
    }
}
