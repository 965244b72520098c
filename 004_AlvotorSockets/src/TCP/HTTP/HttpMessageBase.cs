using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;

namespace Alvotor.Sockets.TCP.HTTP
{
  /// <summary>
  /// What an HTTP request and response share: the connection, the version and the headers.
  /// The typed header properties read and write the Headers dictionary, whose names are case-insensitive.
  /// </summary>
  public class HttpMessageBase
  {
    public HttpMessageBase() { }

    public TcpClient Client { get; set; }

    public HttpVersion Version { get; set; } = HttpVersion.HTTP1_1;

    private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Headers
    {
      get { return _headers; }
    }

    protected string GetHeader(string name)
    {
      string value;
      return _headers.TryGetValue(name, out value) && value != null ? value : "";
    }

    protected void SetHeader(string name, string value)
    {
      if (value == null)
        _headers.Remove(name);
      else
        _headers[name] = value;
    }

    /// <summary>-1 when the header is absent or unreadable; setting -1 removes it.</summary>
    public long ContentLength
    {
      get
      {
        long length;
        return long.TryParse(GetHeader("Content-Length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out length) ? length : -1;
      }
      set { SetHeader("Content-Length", value < 0 ? null : value.ToString(CultureInfo.InvariantCulture)); }
    }

    public string ContentType
    {
      get { return GetHeader("Content-Type"); }
      set { SetHeader("Content-Type", value); }
    }

    public string TransferEncoding
    {
      get { return GetHeader("Transfer-Encoding"); }
      set { SetHeader("Transfer-Encoding", value); }
    }

    public string Connection
    {
      get { return GetHeader("Connection"); }
      set { SetHeader("Connection", value); }
    }

    public string Server
    {
      get { return GetHeader("Server"); }
      set { SetHeader("Server", value); }
    }

    public DateTime Date
    {
      get
      {
        DateTime date;
        return DateTime.TryParse(GetHeader("Date"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date) ? date : DateTime.MinValue;
      }
      set { SetHeader("Date", value.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture)); }
    }

    /// <summary>
    /// Adds the value under the key, appending it comma-separated to a value already there.
    /// The empty key (the blank line that ends a header block) is passed over.
    /// </summary>
    public static void DictionaryAppend(Dictionary<string, string> dictionary, string key, string value)
    {
      if (dictionary == null) throw new ArgumentNullException("dictionary");
      if (string.IsNullOrEmpty(key)) return;
      string existing;
      if (dictionary.TryGetValue(key, out existing) && !string.IsNullOrEmpty(existing))
        dictionary[key] = existing + "," + value;
      else
        dictionary[key] = value;
    }
  }
}
