/*
 * Reads big-endian unsigned integers and NUL-terminated fixed-width ASCII text from a
 * BinaryReader. Each integer reader takes the reader's own little-endian value and passes it
 * through ByteOrderTool.ReverseBytes. The string reader always consumes the full field width, so
 * the stream stays aligned on the next field.
 */
#region Imports and Namespaces

using System;
using System.IO;
using System.Text;

#endregion

namespace Alvotor.Utilities.Extensions
{
    /// <summary>
    /// Library extensions
    /// </summary>
    public static class BinaryReaderExtensions
    {
        /// <summary>
        /// Read unsigned 16-bit big endian integer
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>
        /// Unsigned 16-bit big endian integer
        /// </returns>
        public static UInt16 ReadUInt16_BidEndian(this BinaryReader source)
        {
            // Extension methods can be invoked on a null reference, so a null reader is reported
            // here with a plain Exception.
            if (source == null)
                throw new Exception("source missing");

            return ByteOrderTool.ReverseBytes(source.ReadUInt16());
        }

        /// <summary>
        /// Read unsigned 32-bit big endian integer
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>
        /// Unsigned 32-bit big endian integer
        /// </returns>
        public static UInt32 ReadUInt32_BidEndian(this BinaryReader source)
        {
            if (source == null)
                throw new Exception("source missing");

            return ByteOrderTool.ReverseBytes(source.ReadUInt32());
        }

        /// <summary>
        /// Read unsigned 64-bit big endian integer
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>
        /// Unsigned 64-bit big endian integer
        /// </returns>
        public static UInt64 ReadUInt64_BidEndian(this BinaryReader source)
        {
            if (source == null)
                throw new Exception("source missing");

            return ByteOrderTool.ReverseBytes(source.ReadUInt64());
        }


        /// <summary>
        /// Read string at specified length
        /// </summary>
        /// <param name="source">Souce</param>
        /// <param name="maxLength">Maximum length of string</param>
        /// <returns>
        /// String. If a '\0' is found in string that it is truncated
        /// </returns>
        public static string ReadString(this BinaryReader source, int maxLength)
        {
            if (source == null)
                throw new Exception("source missing");

            // ReadBytes may return fewer than maxLength bytes at end of stream. Under ASCII, bytes
            // above 127 decode to '?'.
            string output = Encoding.ASCII.GetString(source.ReadBytes(maxLength));

            // Text is cut at the first NUL. For example, a 6-byte field holding AB followed by
            // four NULs yields AB, yet all six bytes were consumed.
            int n = output.IndexOf('\0');
            if (n >= 0)
                output = output.SafeSubstring(0, n, "");

            return output;
        }
    }
}
