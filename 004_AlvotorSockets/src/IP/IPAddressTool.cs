using System;
using System.Linq;
using System.Text;
using System.Net;

namespace Alvotor.Sockets.IP {
    /// <summary>
    /// Various tools for manipulating IP Addresses.
    /// </summary>
    public static class IPAddressTool {
        /// <summary>
        /// Returns true if the IP address could possibly become valid with additional input. 
        /// </summary>
        /// <param name="ipAddress">The IP address</param>
        /// <remarks>
        /// Note: An IP address of "" will return false at this point.
        /// An IP address of "192.168.1.100." will return false at this point.
        /// An IP address of "192.168.1.100.1" will return false at this point.
        /// An IP address of "192.168.0.300" will return false at this point.
        /// An IP address of "192.0.300.100" will return false at this point.
        /// An IP address of "192.168.1.10O" (with "O" instead of "0") will return false at this point.
        /// </remarks>
        public static bool CouldBecomeValid(string ipAddress) {
            if(ipAddress == null) {
                return false;
            }

            string[] ipParts = ipAddress.Split('.');
            if(ipParts.Count() > 4) {
                return false;
            }

            int value;
            int blankCount = 0;
            if(ipParts.Count() > 0 && !CouldBecomeValidPart(ipParts[0], out value, ref blankCount)) {
                return false;
            }
            if(ipParts.Count() > 1 && !CouldBecomeValidPart(ipParts[1], out value, ref blankCount)) {
                return false;
            }
            if(ipParts.Count() > 2 && !CouldBecomeValidPart(ipParts[2], out value, ref blankCount)) {
                return false;
            }
            if(ipParts.Count() > 3 && !CouldBecomeValidPart(ipParts[3], out value, ref blankCount)) {
                return false;
            }
            return true; 
        }

        /// <summary>
        /// Returns true if an IP address part could possibly become valid.
        /// </summary>
        /// <param name="part">Part of an IP address (i.e. one of the numbers separated by a ".")</param>
        private static bool CouldBecomeValidPart(string part, out int value, ref int blankCount) {
            value = -1;
            if(part == null) {
                return false;
            }
            if(blankCount > 0) {
                return false;
            }
            if(part == "") {
                ++blankCount;
                return true;
            }

            try {
                value = int.Parse(part);
            }
            catch {
            }
            if(value < 0 || value > 255) {
                return false;
            }

            return true; 
        }

        /// <summary>
        /// Returns true if the IP address is valid.
        /// </summary>
        /// <param name="ipAddress">The IP address</param>
        /// <param name="address">The IP address object</param>
        /// <remarks>
        /// Note: An IP address of "" will return false at this point.
        /// An IP address of "003.168.1.100" will return true at this point.
        /// An IP address of "192..1.100" will return false at this point.
        /// An IP address of "192.168.1.10O" (with "O" instead of "0") will return false at this point.
        /// </remarks>
        public static bool IsValid(string ipAddress, out IPAddress address) {
            address = null;
            if(String.IsNullOrEmpty(ipAddress)) { 
                return false;
            }
            if(String.IsNullOrEmpty(ipAddress.Trim())) {
                return false;
            }

            string[] ipParts = ipAddress.Split('.');
            if(ipParts.Count() != 4) {
                return false;
            }

            StringBuilder formed = new StringBuilder();

            int value;
            if(!IsValidPart(ipParts[0], out value)) {
                return false;
            }
            formed.Append(value);
            formed.Append(".");
            if(!IsValidPart(ipParts[1], out value)) {
                return false;
            }
            formed.Append(value);
            formed.Append(".");
            if(!IsValidPart(ipParts[2], out value)) {
                return false;
            }
            formed.Append(value);
            formed.Append(".");
            if(!IsValidPart(ipParts[3], out value)) {
                return false;
            }
            formed.Append(value);

            try {
                address = IPAddress.Parse(formed.ToString());
                return true; 
            }
            catch { 
                return false; 
            }
        }

        public static bool IsValid(string ipAddress) {
            IPAddress address;
            return IsValid(ipAddress, out address);
        }

        /// <summary>
        /// Returns true if an IP address part is valid.
        /// </summary>
        /// <param name="part">Part of an IP address (i.e. one of the numbers separated by a ".")</param>
        private static bool IsValidPart(string part, out int value) {
            value = -1; 
            if(part == null) {
                return false;
            }
            if(String.IsNullOrEmpty(part.Trim())) {
                return false; 
            }

            try {
                value = int.Parse(part);
            }
            catch {
            }
            if(value < 0 || value > 255) {
                return false;
            }

            return true; 
        }
    }
}
