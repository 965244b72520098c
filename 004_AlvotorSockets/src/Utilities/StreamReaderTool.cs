namespace Alvotor.Sockets.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Alvotor.Utilities.Extensions;

    /// <summary>
    /// This class provides specific tools to read streams.
    /// </summary>
    public static class StreamReaderTool
    {
        /// <summary>
        /// Reads a line in a stream.
        /// </summary>
        /// <param name="stream">Stream where to read from.</param>
        /// <param name="terminator">Line's terminator string.</param>
        /// <returns>A string.</returns>
        public static string ReadLine(Stream stream, string terminator = "\r\n")
        {
            StringBuilder sb = new StringBuilder();
            int tmp;

            while (true)
            {
                tmp = stream.ReadByte();
                if (tmp == -1)
                {
                    return sb.ToString();
                }

                sb.Append((char)tmp);

                if (sb.ToString().EndsWith(terminator))
                {
                    break;
                }
            }

            var result = sb.ToString();
            return result.SafeSubstring(0, result.Length - terminator.Length, "");
        }
        
        
        /// <summary>
        /// Reads a line in a stream and redirect its contents into another stream according to the specified 
        /// <paramref name="terminator"/> (ie : CRLF). This method could greatly improve performance when 
        /// reading large bodys by saving all those temporary strings creations.
        /// </summary>
        /// <param name="stream">Stream where to read from.</param>
        /// <param name="dest">Stream where to write to.</param>
        /// <param name="terminator">Line's terminator string.</param>
        /// <returns><c>true</c> if terminator is found in <c>stream</c>, otherwise <c>false</c>.</returns>
        public static bool ReadLine(Stream stream, Stream dest, string terminator = "\r\n")
        {
            // Window of the last characters read, compared to the terminator.
            string tmp = "";
            Queue<byte> bytes = new Queue<byte>(terminator.Length);

            // Read input stream one character at a time
            while (true)
            {
                if (tmp.Length == terminator.Length)
                {
                    if (tmp.Equals(terminator))
                    {
                        // The terminator worked fine, we can exit reading.
                        // Truncate dest at its current position.
                        dest.SetLength(dest.Position);
                        return true;
                    }

                    // Drop the oldest character from the window
                    // and write its byte to the destination.
                    tmp = tmp.Substring(1);
                    dest.WriteByte(bytes.Dequeue());
                }

                int b = stream.ReadByte();
                
                if (b == -1)
                {
                    // End of stream reached without finding the terminator.
                    // Write the bytes still held in the window.
                    while (bytes.Count > 0)
                    {
                        dest.WriteByte(bytes.Dequeue());
                    }

                    return false;
                }
                
                tmp += (char)b;
                bytes.Enqueue((byte)b);
            }
        }
    }
}
