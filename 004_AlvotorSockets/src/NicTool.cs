/*
 * Takes snapshots of the machine's network interfaces via NetworkInterface.GetAllNetworkInterfaces
 * and derives MAC address lists, filtered IPv4 address lists, the interface holding a given
 * address, and a change check between two snapshots. Each public method takes a fresh snapshot per
 * call and caches nothing, so HasNetworkChanged needs the caller to keep the dictionary it hands
 * back through currentNICs and pass it in as oldNICs next time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using Alvotor.Utilities.Machine;

namespace Alvotor.Sockets {
    /// <summary>
    /// Every member is static, so instances hold no state.
    /// </summary>
    public class NicTool {
        /// <summary>
        /// Get list of all MAC addresses.
        /// </summary>
        public static PhysicalAddress[] GetAllMacAddresses() {
            List<PhysicalAddress> list = new List<PhysicalAddress>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface nic in interfaces) {
                // One entry per interface in enumeration order, with loopback and down interfaces
                // included.
                list.Add(nic.GetPhysicalAddress());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Find the Network Interface that has the specified IP attached to it.
        /// </summary>
        public static NetworkInterface FindNetworkInterface(IPAddress ipAddress) {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface nic in interfaces) {
                IPInterfaceProperties ipInterface = nic.GetIPProperties();
                foreach(UnicastIPAddressInformation unicastAddress in ipInterface.UnicastAddresses) {
                    // The first interface holding a matching unicast address wins; if none
                    // matches, the method returns null.
                    if(unicastAddress.Address.Equals(ipAddress)) {
                        return nic;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the IPv4 addresses of all the NICs.
        /// </summary>
        /// <param name="excludeLoopback">If true, will not return loopback addresses (127.0.0.1).</param>
        /// <param name="exclude169xxx">If true, will not return link-local addresses (169.xxx.xxx.xxx).</param>
        /// <param name="excludeDown">If true, will not return IP addresses of NICs that are down.</param>
        public static IPAddress[] GetAllUnicastIPAddressesIPv4(bool excludeLoopback, bool exclude169xxx, bool excludeDown) {
            List<IPAddress> list = new List<IPAddress>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach(NetworkInterface nic in interfaces) {
                // Interface-level filters run before GetIPProperties, so skipped interfaces are
                // never queried for addresses.
                if(excludeDown == true && nic.OperationalStatus == OperationalStatus.Down) {
                    continue;
                }

                // The whole loopback interface is dropped here, and the IsLoopback check below
                // also catches loopback addresses bound to other interfaces.
                if(excludeLoopback == true && nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
                    continue;
                }

                IPInterfaceProperties ipInterface = nic.GetIPProperties();
                foreach(IPAddressInformation unicastAddress in ipInterface.UnicastAddresses) {
                    // Only IPv6 entries are skipped explicitly; IPv4 entries fall through to the
                    // remaining filters.
                    if(unicastAddress.Address.AddressFamily == AddressFamily.InterNetworkV6) {
                        continue;
                    }
                    IPAddress ipAddress = unicastAddress.Address;

                    if(excludeLoopback == true && IPAddress.IsLoopback(ipAddress)) {
                        continue;
                    }
                    if(exclude169xxx == true && ipAddress.ToString().StartsWith("169.")) {
                        continue;
                    }

                    list.Add(ipAddress);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Windows parses an IP address byte array in a non-standard order.
        /// </summary>
        private static IPAddress ReverseIPAddress(IPAddress address) {
            byte[] bytes = address.GetAddressBytes(); 
            byte[] reversedBytes = new byte[bytes.Length];
            for(int index = 0; index < bytes.Length; ++index) {
                // 4 byte region
                reversedBytes[reversedBytes.Length - 1 - index] = bytes[index];
            }
            return new IPAddress(reversedBytes);
        }

        /// <summary>
        /// Returns true with a one-line reason in description at the first difference found,
        /// otherwise false with an empty description.
        /// </summary>
        public static bool HasNetworkChanged(IDictionary<string, NetworkInterface> oldNICs, out IDictionary<string, NetworkInterface> currentNICs, out string description) {
            description = "";
            currentNICs = new Dictionary<string, NetworkInterface>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface nic in interfaces) {
                // Dictionary.Add throws if two interfaces report the same Id.
                currentNICs.Add(nic.Id, nic); 
            }
            // On the first call there is nothing to compare against, yet currentNICs is already
            // filled and can serve as the next baseline.
            if(oldNICs == null) {
                return false;
            }
            
            // Counts are checked first; once the counts match, the set comparison below catches an
            // interface replaced by one with a different Id.
            if(oldNICs.Count() != currentNICs.Count()) {
                description = @"NIC count has changed. (Old = " + oldNICs.Count() + @", New = " + currentNICs.Count() + ")";
                return true;
            }

            HashSet<string> oldSet = new HashSet<string>(oldNICs.Keys);
            HashSet<string> currentSet = new HashSet<string>(currentNICs.Keys);
            if(!oldSet.SetEquals(currentSet)) {
                description = "NICs are not the same.";
                return true;
            }

            // Both lookups succeed here because the Id sets were shown to be equal; each interface
            // is then checked for a status change, then for a change in its addresses.
            foreach(string ID in oldNICs.Keys) { 
                NetworkInterface oldNIC = null; 
                NetworkInterface currentNIC = null; 
                if(oldNICs.TryGetValue(ID, out oldNIC) && currentNICs.TryGetValue(ID, out currentNIC)) {
                    if(oldNIC.OperationalStatus != currentNIC.OperationalStatus) {
                        description = "NIC operational status different. (" + oldNIC.GetPhysicalAddress().ToString() + ")";
                        return true; 
                    }
                    
                    HashSet<string> oldIPset = new HashSet<string>(); 
                    HashSet<string> currentIPset = new HashSet<string>(); 
                    
                    IPInterfaceProperties ipProperties; 
                    ipProperties = oldNIC.GetIPProperties();
                    foreach(IPAddressInformation ip in ipProperties.UnicastAddresses) {
                        // Loopback addresses are left out, and upper-casing the text makes IPv6
                        // hex digits compare without regard to case.
                        if(IPAddress.IsLoopback(ip.Address) == false) {
                            oldIPset.Add(ip.Address.ToString().ToUpper());
                        }
                    }
                    ipProperties = currentNIC.GetIPProperties();
                    foreach(IPAddressInformation ip in ipProperties.UnicastAddresses) {
                        if(IPAddress.IsLoopback(ip.Address) == false) {
                            currentIPset.Add(ip.Address.ToString().ToUpper());
                        }
                    }
                    
                    if(!oldIPset.SetEquals(currentIPset)) {
                        description = "IPs are not the same. (" + oldNIC.GetPhysicalAddress().ToString() + ")";
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
