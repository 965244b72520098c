using System;

namespace EltaTo.SNEBS
{
    /// <summary>
    /// Provides services (e.g. sending an event notification) to customers. // SNEBSServer shaped by "Customer" who uses service.
    /// </summary>
    public interface ITransmission
    {
        /// <summary>
        /// Post an event message to all subscribers.
        /// The destination can be specified as a single peer or a class of peers that support
        /// wild cards, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.
        /// </summary>
        /// <param name="uri">String describing the event.</param>
        /// <param name="body">The message body.</param>
        /// <param name="destination">Default is blank (all). Wild cards are supported on service classes and names with * as wild, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.</param>
        /// <returns>True if the event message was posted to at least one subscriber, false otherwise.</returns>
        bool SendEventMsg(string uri, byte[] body, string destination = "");

        /// <summary>
        /// Post an event message to all subscribers.
        /// The destination can be specified as a single peer or a class of peers that support
        /// wild cards, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.
        /// </summary>
        /// <param name="uri">String describing the event.</param>
        /// <param name="body">The message body.</param>
        /// <param name="destination">Default is blank (all). Wild cards are supported on service classes and names with * as wild, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.</param>
        /// <returns>True if the event message was posted to at least one subscriber, false otherwise.</returns>
        bool SendEventMsg(string uri, string body, string destination = "");

        /// <summary>
        /// Post an event message to all subscribers.
        /// The destination can be specified as a single peer or a class of peers that support
        /// wild cards, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.
        /// </summary>
        /// <param name="eventmessage">Event message to post.</param>
        /// <returns>True if the event message was posted to at least one subscriber, false otherwise.</returns>
        bool SendEventMsg(SNEBSMessage eventmessage);
    }
}
