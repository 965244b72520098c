/*
 * Converts byte arrays to hex or decoded text and treats them as bit fields. Bits are addressed
 * either by byte and bit, where bit 0 is the lowest-order bit of that byte, or by one overall
 * index equal to byte * 8 + bit. Overall index 0 is therefore the low bit of the first byte. The
 * overall-index overloads and the range methods all route through SetBit and GetBit, which do the
 * bounds checks. Every setter edits the array in place and returns the same array for chaining.
 */
#region Imports and Namespaces

using System;
using System.Text;

#endregion

namespace Alvotor.Utilities.Extensions
{
    /// <summary>
    /// Library extensions
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Convert byte array to hexadecimal string
        /// </summary>
        /// <param name="source">Source byte array to convert</param>
        /// <returns>Hex string</returns>
        public static string ToHexString(this byte[] source)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            var hexString = new StringBuilder();
            // Each byte becomes two lowercase hex digits with a leading zero, so {0x0A, 0xFF}
            // gives 0aff and an empty array gives an empty string.
            foreach (var byt in source)
                hexString.Append(byt.ToString("x2"));

            return hexString.ToString();
        }

        /// <summary>
        /// Convert byte array to a string
        /// </summary>
        /// <param name="source">Source byte array to convert</param>
        /// <param name="encoding">Optional encoding type</param>
        /// <returns>Converted string</returns>
        public static string ToString(this byte[] source, Encoding encoding)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            // A null encoding falls back to ASCII, where bytes above 127 decode as '?'.
            if (encoding == null)
                encoding = Encoding.ASCII;

            return (encoding.GetString(source));
        }

        #region Bit manipulations

        /// <summary>
        /// Set bit to true of false for byte array at specified indexes
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="byteIndex">Start at specified (byte) index</param>
        /// <param name="bitIndex">Start specified (bit) index with '0' beginning at right side</param>
        /// <param name="value">Value true or false</param>
        /// <returns>
        /// Manipulated byte array
        /// </returns>
        public static byte[] SetBit(this byte[] self, int byteIndex, int bitIndex, bool value)
        {
            // Range checks throw a plain Exception. A null array instead fails at self.Length with
            // a NullReferenceException.
            if (bitIndex < 0 || bitIndex > 7)
                throw new Exception("Bit index from 0 to 7!");

            if (byteIndex < 0 || byteIndex >= self.Length)
                throw new Exception("Byte index from 0 to Len-1!");

            // Example: bitIndex 3 gives mask 0x08. Setting turns 0x01 into 0x09 by OR. Clearing
            // turns 0x09 back into 0x01 by AND with the inverted mask, whose int result is
            // narrowed back to a byte.
            var bitmask = (byte)(1 << bitIndex);
            self[byteIndex] = (byte)(value ? self[byteIndex] | bitmask : self[byteIndex] & ~bitmask);

            return self;
        }

        /// <summary>
        /// Set bit for byte array at specified overall index
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="index">Start at specified (overall) index</param>
        /// <param name="value">Value true or false</param>
        /// <returns>
        /// Manipulated byte array
        /// </returns>
        public static byte[] SetBit(this byte[] self, int index, bool value)
            => SetBit(self, index / 8, index % 8, value);


        /// <summary>
        /// Toggle bit in byte array at specified indexes
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="byteIndex">Start at specified (byte) index</param>
        /// <param name="bitIndex">Start specified (bit) index with '0' beginning at right side</param>
        /// <returns>
        /// Manipulated byte array
        /// </returns>
        public static byte[] ToggleBit(this byte[] self, int byteIndex, int bitIndex)
        {
            if (bitIndex < 0 || bitIndex > 7)
                throw new Exception("Bit index from 0 to 7!");

            if (byteIndex < 0 || byteIndex >= self.Length)
                throw new Exception("Byte index from 0 to Len-1!");

            var bitmask = (byte)(1 << bitIndex);
            // XOR with the mask flips only that bit, so toggling the same bit twice restores the
            // byte.
            self[byteIndex] ^= bitmask;

            return self;
        }

        /// <summary>
        /// Toggle bit in byte array at specified overall index
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="index">Start at specified (overall) index</param>
        /// <returns>
        /// Manipulated byte array
        /// </returns>
        public static byte[] ToggleBit(this byte[] self, int index)
            => ToggleBit(self, index / 8, index % 8);


        /// <summary>
        /// Get bit for byte array at specified indexes
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="byteIndex">Start at specified (byte) index</param>
        /// <param name="bitIndex">Start specified (bit) index with '0' beginning at right side</param>
        /// <returns>
        /// Boolean
        /// </returns>
        public static bool GetBit(this byte[] self, int byteIndex, int bitIndex)
        {
            // Overall indexes reach here as index / 8 and index % 8, so 10 becomes byte 1, bit 2.
            // A negative index such as -1 becomes byte 0, bit -1 and is rejected by this check.
            if (bitIndex < 0 || bitIndex > 7)
                throw new Exception("Bit index from 0 to 7!");

            if (byteIndex < 0 || byteIndex >= self.Length)
                throw new Exception("Byte index from 0 to Len-1!");

            var bitmask = (byte)(1 << bitIndex);
            return (self[byteIndex] & bitmask) != 0;
        }

        /// <summary>
        /// Get bit for byte array at specified overall index
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="index">Start at specified (overall) index</param>
        /// <returns>
        /// Boolean
        /// </returns>
        public static bool GetBit(this byte[] self, int index)
            => GetBit(self, index / 8, index % 8);


        /// <summary>
        /// Get bit values of byte array from specified start bit to and
        /// including specified stop bit
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="startIndex">Start at specified (overall) index</param>
        /// <param name="stopIndex">Stop at specified (overall) index</param>
        /// <returns>
        /// Decimal value of bits between range full range (ignoring actual bytes)
        /// </returns>
        public static int GetBits(this byte[] self, int startIndex, int stopIndex)
        {
            // Bits are read from stopIndex down to startIndex, and each set bit adds 2 to the
            // power of its distance from startIndex, so startIndex is the value's least
            // significant bit. Example: start 2, stop 4 over byte 0x14 (bits 2 and 4 set) gives 4
            // + 1 = 5. Ranges cross bytes seamlessly, with overall bit 7 followed by bit 0 of the
            // next byte.
            var retVal = 0;
            // If startIndex exceeds stopIndex the loop does not run and 0 is returned. A power of
            // 31 or more makes Convert.ToInt32 throw OverflowException, so at most 31 bits fit.
            for (int nIndex = stopIndex; nIndex >= startIndex; nIndex--)
            {
                // The byte-and-bit overloads forward byte * 8 + bit without checking the bit, so
                // bit 9 of byte 0 addresses bit 1 of byte 1.
                int power = nIndex - startIndex;

                if (self.GetBit(nIndex))
                    retVal += Convert.ToInt32(Math.Pow(2, power));
            }

            return retVal;
        }

        /// <summary>
        /// Get bit values of byte array from specified byte start bit and stop bit
        /// indexes to and including specified stop bit
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="startByteIndex">Start at specified byte index</param>
        /// <param name="startBitIndex">Start at specified bit index</param>
        /// <param name="stopByteIndex">Stop at specified byte index</param>
        /// <param name="stopBitIndex">Stop at specified bit index</param>
        /// <returns>
        /// Decimal value of bits between range full range (ignoring actual bytes)
        /// </returns>
        public static int GetBits(this byte[] self, int startByteIndex, int startBitIndex,
                                                    int stopByteIndex, int stopBitIndex)
            => self.GetBits(startByteIndex * 8 + startBitIndex, stopByteIndex * 8 + stopBitIndex);


        /// <summary>
        /// Set bit values of byte array from specified start bit to and including
        /// specified stop bit to specified decimal value
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="startIndex">Start at specified (overall) index</param>
        /// <param name="stopIndex">Stop at specified (overall) index</param>
        /// <param name="value">Decimal value to place between range of bits in byte array</param>
        /// <returns>
        /// Set byte array
        /// </returns>
        public static byte[] SetBits(this byte[] self, int startIndex, int stopIndex, int value)
        {
            // The range is cleared first, so bits already set there never mix into the new value.
            int newValue = value;
            for (int nIndex = stopIndex; nIndex >= startIndex; nIndex--)
                self.SetBit(nIndex, false);

            // Bits are filled greedily from the highest power down, setting a bit whenever its
            // power still fits into what remains. Example: start 2, stop 4, value 5 sets bit 4 (5
            // - 4 = 1), skips bit 3 (1 - 2 < 0) and sets bit 2 (1 - 1 = 0).
            for (int nIndex = stopIndex; nIndex >= startIndex; nIndex--)
            {
                int power = nIndex - startIndex;

                // A value too large for the range sets every bit whose power fits and drops the
                // rest, so 9 in three bits yields 7. Zero or negative values leave the range
                // cleared.
                if (newValue > 0)
                    if (newValue - (Convert.ToInt32(Math.Pow(2, power))) >= 0)
                    {
                        newValue -= Convert.ToInt32(Math.Pow(2, power));
                        self.SetBit(nIndex, true);
                    }
            }

            return self;
        }


        /// <summary>
        /// Set bit values of byte array from specified byte start bit and stop bit indexes
        /// to and including specified stop bit to specified decimal value
        /// </summary>
        /// <param name="self">Source byte array</param>
        /// <param name="startByteIndex">Start at specified byte index</param>
        /// <param name="startBitIndex">Start at specified bit index</param>
        /// <param name="stopByteIndex">Stop at specified byte index</param>
        /// <param name="stopBitIndex">Stop at specified bit index</param>
        /// <param name="value">Decimal value to place between range of bits in byte array</param>
        /// <returns>
        /// Set byte array
        /// </returns>
        public static byte[] SetBits(this byte[] self, int startByteIndex, int startBitIndex,
                                                       int stopByteIndex, int stopBitIndex, int value)
            => self.SetBits(startByteIndex * 8 + startBitIndex, stopByteIndex * 8 + stopBitIndex, value);
        #endregion
    }
}
