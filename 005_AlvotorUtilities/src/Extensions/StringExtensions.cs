using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Text;


namespace Alvotor.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns if a string equals any string in a collection of strings
        /// </summary>
        /// <param name="source">The string to check</param>
        /// <param name="items">The list of strings to compare to</param>
        /// <param name="stringComparison">Determines how the comparison of strings is done</param>
        /// <returns>True of any the strings in the collection equals the checked strings</returns>
        public static bool EqualsAny(this string source, IEnumerable<string> items, StringComparison stringComparison)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            foreach (string item in items)
            {
                if (source.Equals(item, stringComparison))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Determines whether a string is null or empty
        /// </summary>
        /// <param name="source">The string to check</param>
        /// <returns>True if the string is null or empty</returns>
        public static bool IsNullOrReallyEmpty(this string source)
        {
            if (source == null)
                return true;

            if (string.IsNullOrEmpty(source.Trim()))
                return true;

            return false;
        }


        /// <summary>
        /// Pops items from a string
        /// </summary>
        /// <param name="source">The string to read from</param>
        /// <param name="match">The string to match</param>
        /// <param name="remainder">The returned unread part of the string</param>
        /// <param name="comparisonType">Type of comparison</param>
        /// <returns>Returns the string up to the match string</returns>
        public static string Pop(this string source, string match, out string remainder, StringComparison comparisonType = StringComparison.Ordinal)
        {
            remainder = "";

            if (source == null)
                return null;

            if (string.IsNullOrEmpty(match))
                return source;

            int pos = source.IndexOf(match, comparisonType);

            if (pos < 0)
            {
                remainder = "";
                return source;
            }

            remainder = source.Substring(pos + match.Length);
            return source.Substring(0, pos);
        }

        
        /// <summary>
        /// Pops items from a string
        /// </summary>
        /// <param name="source">The string to read from</param>
        /// <param name="match">The string to match</param>
        /// <param name="comparisonType">Type of comparison</param>
        /// <returns>Returns the string up to the match string</returns>
        public static string Pop(this string source, string match, StringComparison comparisonType = StringComparison.Ordinal)
        {
            if (source == null)
                return null;

            if (string.IsNullOrEmpty(match))
                return source;

            int pos = source.IndexOf(match, comparisonType);

            if (pos < 0)
                return source;

            return source.Substring(0, pos);
        }


        /// <summary>
        /// Retrieves a substring from this instance. The substring starts at a specified character position and has a specified length.
        /// This method will not throw an exception if the supplied values are out of bounds. 
        /// The specified default item will be returned
        /// </summary>
        /// <param name="source">The string to read from</param>
        /// <param name="start">The zero-based starting character position of a substring in this instance</param>
        /// <param name="defaultValue">The string to return if the supplied values are out of bounds</param>
        /// <returns>returns a string equivalent to the substring of length length that begins at startIndex in this instance,
        /// or defaultValue if startIndex or startIndex + length is outside the range of this instance.</returns>
        public static string SafeSubstring(this string source, int start, string defaultValue = "")
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (start < 0)
                start = 0;

            if (start >= source.Length)
                return defaultValue;

            return source.Substring(start);
        }


        /// <summary>
        /// Retrieves a substring from this instance. The substring starts at a specified character position and has a specified length.
        /// This method will not throw an exception if the supplied values are out of bounds. 
        /// The specified default item will be returned
        /// </summary>
        /// <param name="source">The string to read from</param>
        /// <param name="start">The zero-based starting character position of a substring in this instance</param>
        /// <param name="length">The length of the substring</param>
        /// <param name="defaultValue">The string to return if the supplied values are out of bounds</param>
        /// <returns>returns a string equivalent to the substring of length length that begins at startIndex in this instance,
        /// or defaultValue if startIndex or startIndex + length is outside the range of this instance.</returns>
        public static string SafeSubstring(this string source, int start, int length, string defaultValue = "")
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (start < 0)
                start = 0;

            if (start >= source.Length)
                return defaultValue;

            if (length < 0)
                length = 0;

            //Adjust the length in case want to start substring too long
            int newLen = length;

            if ((start + length) > source.Length)
                newLen = source.Length - start;

            return source.Substring(start, newLen);
        }


        /// <summary>
        /// If string longer than requested length, truncates the string and returns new string
        /// </summary>
        /// <param name="source">The string checked</param>
        /// <param name="maxLength">The maximum length to use</param>
        /// <returns>If the string is longer than the maxLength the truncated string is returned</returns>
        public static string Truncate(this string source, int maxLength)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (source.Length <= maxLength)
                return source;

            return source.SafeSubstring(0, maxLength);
        }


        /// <summary>
        /// Determines whether the specified item is within the current source string
        /// </summary>
        /// <param name="source">The string to check</param>
        /// <param name="item">The string to find</param>
        /// <param name="stringComparison">How the string is to be compared</param>
        /// <returns>true if item is found within source string, otherwise false</returns>
        public static bool Contains(this string source, string item, StringComparison stringComparison)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (item == null)
                return true;
            if (item == null)
                throw new ArgumentException("Item must be a String");

            return (source.IndexOf(item, stringComparison) >= 0);
        }


        /// <summary>
        /// Determines whether any of the specified strings are within the current source string
        /// </summary>
        /// <param name="source">The string to check</param>
        /// <param name="strings">List of strings to find</param>
        /// <param name="stringComparison">How the string is to be compared</param>
        /// <returns>true if any of the strings are found within source string, otherwise false</returns>
        public static bool ContainsAny(this string source, List<string> strings, StringComparison stringComparison)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (strings == null)
                return true;
            if (strings.Count() <= 0)
                return true;

            for (int i = 0; i < strings.Count(); i++)
            {
                if (source.IndexOf(strings[i], stringComparison) > -1)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Determines whether all of the specified strings are within the current source string
        /// </summary>
        /// <param name="source">The string to check</param>
        /// <param name="strings">List of strings to find</param>
        /// <param name="stringComparison">How the string is to be compared</param>
        /// <returns>true if all of the strings are found within source string, otherwise false</returns>
        public static bool ContainsAll(this string source, List<string> strings, StringComparison stringComparison)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (source == null)
                throw new ArgumentException("Source must be a String");

            if (strings == null)
                return true;
            if (strings.Count() <= 0)
                return true;

            for (int i = 0; i < strings.Count(); i++)
            {
                if (source.IndexOf(strings[i], stringComparison) < 0)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the count of words in the supplied string
        /// </summary>
        /// <param name="str">The string to check</param>
        /// <returns>Number of words</returns>
        public static int WordCount(this String str)
        {
            return str.Split(new char[] { ' ', '.', '?' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }


        private static byte HexToDecimal(char hex)
        {
            switch (hex)
            {
                case '0':
                    return (byte)0;
                case '1':
                    return (byte)1;
                case '2':
                    return (byte)2;
                case '3':
                    return (byte)3;
                case '4':
                    return (byte)4;
                case '5':
                    return (byte)5;
                case '6':
                    return (byte)6;
                case '7':
                    return (byte)7;
                case '8':
                    return (byte)8;
                case '9':
                    return (byte)9;
                case 'A':
                    return (byte)10;
                case 'B':
                    return (byte)11;
                case 'C':
                    return (byte)12;
                case 'D':
                    return (byte)13;
                case 'E':
                    return (byte)14;
                case 'F':
                    return (byte)15;
                default:
                    return (byte)0;
            }
        }



        private static byte HexToByte(string hex)
        {
            //Make sure the string is at least 2 characters long ... pad with 0's on left
            hex = "00" + hex;
            //Use just the last 2 characters ... we don't want any little bastard making us overflow our buffer
            hex = hex.SafeSubstring(hex.Length - 2, 2);

            //The first hex char needs to be multiplied by 16 (offset 4 bits)
            byte byte1 = (byte)(HexToDecimal(hex[0]) * 16);
            //The second hex char doesn't need a bit offset
            byte byte2 = HexToDecimal(hex[1]);
            //Combine them to get the full value
            byte byteHex = (byte)(byte1 + byte2);
            
            return byteHex;
        }


        public static byte[] GetBytesFromHex(this string source)
        {
            if (source == null)
                return new byte[]{};

            if (string.IsNullOrEmpty(source.Trim()))
                return new byte[]{};

            string sourceHex = source.Trim().ToUpper();
            
            //Must have an even number of pairs - if not, pad with zero
            if ((sourceHex.Length % 2) == 1)
                sourceHex = "0" + sourceHex;

            byte[] hexBytes;
            hexBytes = new byte[sourceHex.Length / 2];

            for (int i = 0; i < hexBytes.Length; i++)
            {
                //The first hex char needs to be multiplied by 16 (offset 4 bits)
                byte byte1 = (byte)(HexToDecimal(sourceHex[(i * 2) + 0]) * 16);
                //The second hex char doesn't need a bit offset
                byte byte2 = HexToDecimal(sourceHex[(i * 2) + 1]);
                //Combine them to get the full value
                hexBytes[i] = (byte)(byte1 + byte2);
            }

            return hexBytes;
        }


        public static byte[] GetBytes(this string source, Encoding encoding)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (string.IsNullOrEmpty(source.Trim()))
                return new byte[] { };

            if (encoding == null)
                encoding = Encoding.ASCII;

            return encoding.GetBytes(source);
        }


        public static int ToIntDef(this string source, int @default)
        {
            int retVal;

            if (int.TryParse((source ?? "").Trim(), out retVal))
                return retVal;
            else
                return @default;
        }


        public static string TruncateAtWord(this string source, int length, bool appendElipsis = false)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            string retVal = source;

            if (source.Length > length)
            {
                int wordBoundary = source.LastIndexOf(" ", length);
                retVal = source.Substring(0, (wordBoundary > 0) ? wordBoundary : length).Trim();

                if (appendElipsis)
                    retVal = retVal + "...";
            }

            return retVal;
        }
    }
}
