/*
 * Converts between HTTP version text such as "HTTP/1.1" and the HttpVersion enum, and maps a
 * version to its major number. Anything unrecognised falls back to 0.9, both when parsing and when
 * formatting.
 */
using System;

namespace Alvotor.Sockets.TCP.HTTP
{
  public static class HttpVersionHelper
  {
    public static HttpVersion Parse(string method)
    {
      if (String.IsNullOrEmpty(method))
        return HttpVersion.HTTP0_9;

      // Trimming and upper-casing lets " http/1.0 " match; null, empty or any other text, such as
      // "HTTP/2.0", gives HTTP0_9.
      switch (method.Trim().ToUpper())
      {
        case "HTTP/0.9":
          return HttpVersion.HTTP0_9;
        case "HTTP/1.0":
          return HttpVersion.HTTP1_0;
        case "HTTP/1.1":
          return HttpVersion.HTTP1_1;
      }
      return HttpVersion.HTTP0_9;
    }
    public static string ToString(HttpVersion method)
    {
      switch (method)
      {
        case HttpVersion.HTTP0_9:
          return "HTTP/0.9";
        case HttpVersion.HTTP1_0:
          return "HTTP/1.0";
        case HttpVersion.HTTP1_1:
          return "HTTP/1.1";
      }
      return "HTTP/0.9";
    }
    public static HttpVersionMajor MajorVersion(HttpVersion version)
    {
      switch (version)
      {
        case HttpVersion.HTTP0_9:
          return HttpVersionMajor.HTTP0;
        case HttpVersion.HTTP1_0:
          return HttpVersionMajor.HTTP1;
        case HttpVersion.HTTP1_1:
          return HttpVersionMajor.HTTP1;
      }
      return HttpVersionMajor.HTTP0;
    }
  }
}
