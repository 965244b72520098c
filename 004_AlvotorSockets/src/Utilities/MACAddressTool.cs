/*
 * Normalises MAC address text by stripping every non-word character and lower-casing it, and
 * converts such text into 6 bytes.
 */
using System;
using System.Text.RegularExpressions;

namespace Alvotor.Sockets.Utilities
{
  public static class MACAddressTool
  {
    public static string Clean(string macAddress)
    {
      if (String.IsNullOrEmpty(macAddress))
        return "";
      return System.Text.RegularExpressions.Regex.Replace(macAddress, "[^\\w]", "").ToLower();
    }

    public static byte[] BytesFromString(string macAddress)
    {
      if (string.IsNullOrEmpty(macAddress))
        throw new ArgumentNullException("macAddress");
      macAddress = System.Text.RegularExpressions.Regex.Replace(macAddress, "[^\\w]", "").ToLower().Trim();
      if(macAddress.Length != 12)
        throw new System.Exception("macAddress incorrect length");
      int len = macAddress.Length;
      byte[] bytes = new byte[len / 2];
      // Each two hex digits become one byte, so "00:1A:2B:3C:4D:5E" gives 0x00, 0x1A up to 0x5E. A
      // non-hex character makes Convert.ToByte throw.
      for (int i = 0; i < len; i += 2)
        bytes[i / 2] = Convert.ToByte(macAddress.Substring(i, 2), 16);
      return bytes;
    }
  }
}
