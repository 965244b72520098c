using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EltaTo.SNEBS.DNS;
using Alvotor.Utilities.Extensions;
using System.Text.RegularExpressions;

namespace EltaTo.SNEBS
{
    /// <summary>
    /// Represents an SNEBS message.
    /// </summary>
    public class SNEBSMessage
    {
        /// <summary>
        /// Create an instance identifying the sending peer.
        /// </summary>
        /// <param name="from">The sending peer.</param>
        public SNEBSMessage(SNEBSPeer from)
        {
            _from = from;
        }

        /// <summary>
        /// Create an instance with a set URI.
        /// </summary>
        /// <param name="uri">The URI (event) of the message.</param>
        /// <param name="from">The peer posting the message.</param>
        public SNEBSMessage(string uri, SNEBSPeer from)
        {
            _from = from;
            URI = uri;
        }

        /// <summary>
        /// Create a fully initialized instance.
        /// </summary>
        /// <param name="uri">The URI (event) of the message.</param>
        /// <param name="from">The peer posting the message.</param>
        /// <param name="body">The payload/body of the message (a string or other object or data type).</param>
        /// <param name="destination">Default is blank (all). Wild cards are supported on service classes and names with * as wild, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.</param>
        public SNEBSMessage(string uri, SNEBSPeer from, byte[] body, string destination = "")
        {
            _from = from;
            Destination = destination;
            URI = uri;
            Body = body;
        }

        /// <summary>
        /// Create a fully initialized instance.
        /// </summary>
        /// <param name="uri">The URI (event) of the message.</param>
        /// <param name="from">The peer posting the message.</param>
        /// <param name="body">The payload/body of the message (a string or other object or data type).</param>
        /// <param name="destination">Default is blank (all). Wild cards are supported on service classes and names with * as wild, e.g.: com.eldera.* would match all peers with the SvcClass is com.eldera.</param>
        public SNEBSMessage(string uri, SNEBSPeer from, string body, string destination = "")
        {
            _from = from;
            Destination = destination;
            URI = uri;
            BodyAsString = body;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="message">The original instance.</param>
        public SNEBSMessage(SNEBSMessage message)
        {
            //
            // Validate arguments.
            //
            if (message == null)
                throw new System.ArgumentNullException("Message cannot be null.");

            //
            // Copy fields.
            //
            _from = message.From;
            Destination = message.Destination;
            URI = message.URI;
            Body = message.Body;
        }

        /// <summary>
        /// Output a string representation (sampler).
        /// </summary>
        /// <returns>Euivalent string representation.</returns>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new StringBuilder();

            sb.Append(URI);
            sb.Append(" #");
            sb.Append(From.MsgSeqNo);

            sb.Append(" ");

            if (From.SwSerialNo != From.NiceName)
            {
                sb.Append("\"");
                sb.Append(From.NiceName);
                sb.Append("\" ");
            }

            sb.Append("(");

            sb.Append(From.SwSerialNo);
            if (From.SwSerialNo != From.HwSerialNo)
            {
                sb.Append("/");
                sb.Append(From.HwSerialNo);
            }

            sb.Append(" )");

            sb.Append(" [");
            sb.Append(From.SvcClass);
            sb.Append(".");
            sb.Append(From.SvcID);
            sb.Append(":");
            sb.Append(From.SvcPort);
            sb.Append("] ");

            string body = BodyAsString;
            if (body.Length > 100)
                body = body.Substring(0, 100);

            if (body.Length > 0)
            {
                sb.Append(" - ");
                sb.Append(body);
            }

            return (sb.ToString());
        }

        /// <summary>
        /// Outputs a byte[] representing the message.
        /// </summary>
        /// <returns>Byte sequence explicitly for transmission by serial or socket-IO.</returns>
        public byte[] AsBytes()
        {
            //
            // Create header and convert to bytes.
            //
            System.Text.StringBuilder sb = new StringBuilder();

            // Add command.
            sb.Append("SNEBS");
            sb.Append(" ");

            // Add URI.
            sb.Append(URI);
            sb.Append(" ");

            // Add format.
            sb.Append("HTTP/1.1");
            sb.Append("\r\n");

            // Add Destination.
            sb.Append("Destination: ");
            sb.Append(Destination);
            sb.Append("\r\n");

            // Add IP address.
            sb.Append("IPAddr: ");
            sb.Append(From.IPAddress);
            sb.Append("\r\n");

            // Add Message Sequence Number.
            sb.Append("MsgSeqNo: ");
            sb.Append(From.MsgSeqNo);
            sb.Append("\r\n");

            // Add RunningSince.
            sb.Append("RunSince: ");
            sb.Append(From.RunningSince.ToString("yyyyMMdd-HHmmssfff"));
            sb.Append("\r\n");

            // Add SwSerialNo.
            sb.Append("SwSerialNo: ");
            sb.Append(From.SwSerialNo);
            sb.Append("\r\n");

            // Add HwSerialNo.
            sb.Append("HwSerialNo: ");
            sb.Append(From.HwSerialNo);
            sb.Append("\r\n");

            // Add SvcClass.
            sb.Append("SvcClass: ");
            sb.Append(From.SvcClass);
            sb.Append("\r\n");

            // Add SvcID.
            sb.Append("SvcID: ");
            sb.Append(From.SvcID);
            sb.Append("\r\n");

            // Add SvcPort.
            sb.Append("SvcPort: ");
            sb.Append(From.SvcPort);
            sb.Append("\r\n");

            // Add Distance.
            sb.Append("Distance: ");
            sb.Append(From.Distance);
            sb.Append("\r\n");

            // Add About.
            sb.Append("About: ");
            sb.Append(From.AboutPath);
            sb.Append("\r\n");

            // Add NiceName.
            sb.Append("NiceName: ");
            sb.Append(From.NiceName);
            sb.Append("\r\n");

            //
            // Standard http header formatting (we're close).
            //
            sb.Append("Connection: ");
            sb.Append("Close");
            sb.Append("\r\n");

            // Add Content-Length or not.
            if (Body == null)
            {
                // Add Content-Length.
                sb.Append("Content-Length: ");
                sb.Append("0");
                sb.Append("\r\n");

                // Terminate http header.
                sb.Append("\r\n");
            }
            else
            {
                // Add Content-Length.
                sb.Append("Content-Length: ");
                sb.Append(Body.Length);
                sb.Append("\r\n");

                // Terminate http header.
                sb.Append("\r\n");
            }

            byte[] header = System.Text.Encoding.GetEncoding(1251).GetBytes(sb.ToString());

            byte[] data = null;
            //
            // IMPORTANT: ([Environment.NewLine] is wrong (not explicitly 0x0D + 0x0A pair)).
            //
            if (Body == null)
            {
                data = new byte[header.Length];
                header.CopyTo(data, 0);
            }
            else
            {
                data = new byte[header.Length + Body.Length];
                header.CopyTo(data, 0);
                Body.CopyTo(data, header.Length);
            }

            //
            // Return prepared byte array.
            //
            return (data);
        }

        /// <summary>
        /// Outputs a string representing the message and header.
        /// </summary>
        /// <returns>String sequence explicitly for transmission by serial or socket-IO.</returns>
        public string AsString()
        {
            return (System.Text.Encoding.GetEncoding(1251).GetString(AsBytes()));
        }

        /// <summary>
        /// Constructs an SNEBSMessage given a byte array. Only data belonging to the SNEBS message is handled.
        /// </summary>
        /// <param name="data">Byte array presumably retrieved from serial or socket-IO.</param>
        /// <returns>A fully constructed SNEBSMessage (from the sender's point of view).</returns>
        public static SNEBSMessage FromBytes(byte[] data)
        {
            //
            // Validate arguments.
            //
            if (data == null)
                throw new System.ArgumentNullException("bytes");
            if (data.Length < 4)
                throw new System.ArgumentException("Not enough data");

            //
            // http://stackoverflow.com/questions/9418204/parsing-http-header-in-c-sharp-sockets
            //

            //
            // Search for header termination pattern "\r\n\r\n" (4 chars).
            //

            int indexHeaderEnd = -1;
            for (int i = 3; i < data.Length && indexHeaderEnd < 0; i++)
            {
                if (data[i - 3] == 0x0D && data[i - 2] == 0x0A && data[i - 1] == 0x0D && data[i] == 0x0A)
                    indexHeaderEnd = i;
            }

            if (indexHeaderEnd < 0)
                throw new System.Exception("Header not found");

            //
            // Split off and retrieve the body/payload before processing the header.
            // (You'll need the body's size to validate the message.)
            //
            byte[] body = new byte[(data.Length - indexHeaderEnd) - 1];
            System.Array.Copy(data, indexHeaderEnd + 1, body, 0, body.Length);

            //
            // Convert header to string.
            //
            string text = System.Text.Encoding.GetEncoding(1251).GetString(data, 0, indexHeaderEnd);

            //
            // Split into individual lines.
            //
            string[] textLines = Regex.Split(text, "\r");
            if (textLines.Length < 1)
                throw new System.Exception("Header invalid (missing)");

            //
            // Process first line.
            // Example: SNEBS url HTTP/1.1
            //

            // Isolate first line.
            string lineText;
            lineText = textLines[0].Trim();

            //
            // Find space after command.
            //
            int pos = lineText.IndexOf(" ");
            if (pos < 0)
                throw new System.Exception("Header invalid (missing command)");

            string command = lineText.SafeSubstring(0, pos, "").Trim().ToUpper();
            if (command != "SNEBS")
                throw new System.Exception("Header invalid (invalid command)");

            //
            // Find space before format.
            //
            int pos2 = lineText.LastIndexOf(" ");
            if (pos2 < 0)
                throw new System.Exception("Header invalid (missing format)");

            string format = lineText.SafeSubstring(pos2 + 1, "").Trim().ToUpper();
            if (format != "HTTP/1.1")
                throw new System.Exception("Header invalid (invalid format)");

            //
            // Extract URI.
            //
            string uri;

            uri = lineText.SafeSubstring(pos + 1, pos2 - (pos + 1), "").Trim();

            SNEBSPeer peer = new SNEBSPeer();
            string destination = "";

            //
            // Process remaining lines
            //
            for (int i = 1; i < textLines.Length; i++)
            {
                //
                // tag_modifier
                //
                string tag_mod;

                string[] parts = textLines[i].Trim().Split(new[] { ':' }, 2);
                if (parts.Length == 2)
                {
                    tag_mod = parts[0].Trim().ToUpper();
                    string modifier = parts[1].Trim();

                    switch (tag_mod)
                    {
                        case "DESTINATION":
                            destination = modifier;
                            break;
                        case "MSGSEQNO":
                            try
                            {
                                peer.MsgSeqNo = int.Parse(modifier);
                            }
                            catch
                            {
                            }
                            break;
                        case "SWSERIALNO":
                            peer.SwSerialNo = modifier;
                            break;
                        case "HWSERIALNO":
                            peer.HwSerialNo = modifier;
                            break;
                        case "SVCCLASS":
                            peer.SvcClass = modifier;
                            break;
                        case "SVCID":
                            peer.SvcID = modifier;
                            break;
                        case "SVCPORT":
                            try
                            {
                                peer.SvcPort = int.Parse(modifier);
                            }
                            catch
                            {
                            }
                            break;
                        case "DISTANCE":
                            try
                            {
                                peer.Distance = int.Parse(modifier);
                            }
                            catch
                            {
                            }
                            break;
                        case "ABOUT":
                            peer.AboutPath = modifier;
                            break;
                        case "NICENAME":
                            peer.NiceName = modifier;
                            break;
                        case "RUNSINCE":
                            try
                            {
                                peer.RunningSince = DateTime.ParseExact(modifier, "yyyyMMdd-HHmmssfff", null);
                            }
                            catch
                            {
                            }
                            break;

                        case "CONTENT-LENGTH":
                            try
                            {
                                int size = int.Parse(modifier);
                                if (size != body.Length)
                                    throw new Exception("Header invalid (bad content length)");
                            }
                            catch (FormatException)
                            {
                            }
                            break;

                    }
                }
            }

            return (new SNEBSMessage(uri, peer, body, destination));
        }

        /// <summary>
        /// Constructs an SNEBSMessage given a string. Only data belonging to the SNEBS message is handled.
        /// </summary>
        /// <param name="data">String presumably retrieved from serial or socket-IO.</param>
        /// <returns></returns>
        public static SNEBSMessage FromString(string data)
        {
            return (FromBytes(System.Text.Encoding.GetEncoding(1251).GetBytes(data)));
        }

        /// <summary>
        /// Date-time stamp of creation.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return (_created);
            }
        }

        /// <summary>
        /// Date-time stamp of creation (String representation).
        /// </summary>
        /// <returns></returns>
        public string CreatedAsString()
        {
            return (_created.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        private string _uri;

        /// <summary>
        /// Specifies the event URI.
        /// </summary>
        public string URI
        {
            get
            {
                return (_uri);
            }

            set
            {
                _uri = value;
            }
        }

        private SNEBSPeer _from;

        /// <summary>
        /// Details of the sender.
        /// </summary>
        public SNEBSPeer From
        {
            get
            {
                return (_from);
            }
        }

        private string _destination = "";

        /// <summary>
        /// Specifies the service ID or service class of a peer.
        /// Empty indicates all.
        /// Wild cards can be specifies using an asterisk (*).
        /// </summary>
        public string Destination
        {
            get
            {
                return (_destination);
            }

            set
            {
                if (value == null)
                    _destination = "";
                else
                    _destination = value.Trim();
            }
        }

        private byte[] _body;

        /// <summary>
        /// The message payload. This is a binary serialized object.
        /// </summary>
        public byte[] Body
        {
            get
            {
                return (_body);
            }

            set
            {
                _body = value;
            }
        }

        /// <summary>
        /// Convenience property to read/write the byte[] payload/body as a string.
        /// </summary>
        public string BodyAsString
        {
            get
            {
                if (_body == null)
                    return ("");
                else
                    return (System.Text.Encoding.GetEncoding(1251).GetString(_body));
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                    _body = null;
                else
                    _body = System.Text.Encoding.GetEncoding(1251).GetBytes(value);
            }
        }

        /// <summary>
        /// Date and time asset of creation.
        /// </summary>
        private DateTime _created = DateTime.Now;
    }
}
