/*
 * Sends a Wake-on-LAN magic packet over UDP: six 0xFF bytes followed by the 6-byte MAC address
 * sixteen times, 102 bytes in all. By default it goes to the broadcast address on port 7, and the
 * overloads convert text or a PhysicalAddress to bytes first.
 */
using Alvotor.Sockets.Utilities;
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Alvotor.Sockets.UDP.Tools
{
  public static class WakeOnLAN
  {
    public static void WakeUp(byte[] macAddress, string address = "255.255.255.255", int port = 7)
    {
      if (macAddress == null)
        throw new ArgumentNullException("macAddress");
      if (macAddress.Length != 6)
        throw new ArgumentException("macAddress must be 6 bytes");

      byte[] frame = new byte[102];
      // Fill the first 6 bytes with 0xFF
      for (int i = 0; i < 6; i++)
        frame[i] = 0xFF;
      // Followed by the host's MAC address, repeated 16 times
      for (int t = 1; t <= 16; t++)
        System.Buffer.BlockCopy(macAddress, 0, frame, (t * 6), 6);
      UdpClient udpRequest = new UdpClient();
      udpRequest.Send(frame, frame.Length, address, port);
    }
    public static void WakeUp(string macAddress)
    {
      WakeUp(MACAddressTool.BytesFromString(macAddress));
    }
    public static void WakeUp(PhysicalAddress macAddress)
    {
      WakeUp(macAddress.GetAddressBytes());
    }
  }
}
