/*
 * Builds an HTTP response from a status code, headers and a body taken from a file, a string or
 * any stream. WriteToStream writes the status line and headers first, then copies the body in 32
 * KiB blocks. Assigning BodyStream resets Code to 200 and sets ContentLength from the stream, so
 * set Code after the body. After writing, BodyStream is set to null, which closes it when
 * OwnsStream is true.
 */
using System.IO;
using System.Net.Sockets;
using Alvotor.Sockets.Utilities;
using Alvotor.Utilities.Extensions;
using System;
using System.Text;

namespace Alvotor.Sockets.TCP.HTTP.Server
{
  public class HttpServerResponse : HttpMessageBase
  {
    // Constructors
    public HttpServerResponse(HttpVersion version, int code, string msg = "")
      : base()
    {
      Version = version;
      Code = code;
      Msg = msg;
    }
    public HttpServerResponse(TcpClient tcpClient, HttpVersion version, int code, string msg = "")
      : this(version, code, msg)
    {
      Client = tcpClient;
    }
    //
    // Properties
    private int _code;
    public int Code
    {
      get { return _code; }
      set { _code = value; }
    }
    private string _msg = "";
    public string Msg
    {
      // An empty message falls back to the text HttpResponseCodes gives for the current Code.
      get
      {
        if (String.IsNullOrEmpty(_msg))
          return HttpResponseCodes.GetMessage(_code);
        return _msg;
      }
      set { _msg = value; }
    }
    private Stream _bodyStream;
    private bool _ownsStream;
    public Stream BodyStream
    {
      get { return _bodyStream; }
      // OwnsStream is not changed here, so the flag that decides whether the old stream is closed
      // is whatever was last set. The ReadBody methods set it to true only after assigning their
      // stream.
      set
      {
        // First, because setting to a new stream would ditch the old one: 
        if ((_bodyStream != null) && _ownsStream)
        {
          _bodyStream.Close();
          _bodyStream.Dispose();
        }
        _bodyStream = value;
        ContentLength = 0;
        // Set the Code to something, as a default
        Code = 200;
        if (_bodyStream != null)
          try
          {
            // Length throws for streams that cannot report it, such as non-seekable ones, and -1
            // then marks the length as unknown.
            ContentLength = BodyStream.Length;
          }
          catch
          {
            // The stream's not able to return a valid length, so chunk it out,
            ContentLength = -1;
          }
      }
    }
    public bool OwnsStream
    {
      get { return _ownsStream; }
      set { _ownsStream = value; }
    }
    //
    // Body sources
    public void ReadBodyFromFile(FileInfo fileInfo)
    {
      if (fileInfo == null)
        throw new ArgumentNullException("fileInfo");
      if (!fileInfo.ReallyExists())
        throw new ArgumentNullException("File not found.");
      FileStream fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
      BodyStream = fs;
      OwnsStream = true;
      // The type is taken from the file extension only when none was set, and an unknown extension
      // gives an empty string.
      if (String.IsNullOrEmpty(ContentType))
        ContentType = MIMETypes.getMIMEType(fileInfo);
    }
    public void ReadBodyFromFile(string fqFilename)
    {
      ReadBodyFromFile(new FileInfo(fqFilename));
    }
    public void ReadBodyFromString(string body)
    {
      // An empty or null string leaves any earlier body in place, and ASCII turns characters
      // outside its range into '?'.
      if (String.IsNullOrEmpty(body))
        return;
      MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(body));
      BodyStream = ms;
      OwnsStream = true;
    }
    public void ReadBodyFromStringUTF8(string body)
    {
      if (String.IsNullOrEmpty(body))
        return;
      MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(body));
      BodyStream = ms;
      OwnsStream = true;
    }
    //
    // Fabricate controls
    private static string FabricateMessageHead(HttpServerResponse response)
    {
      if (response == null)
        throw new ArgumentNullException("Response");

      // Only HTTP/1.x responses get a head: a status line such as "HTTP/1.1 404 <Msg>\r\n", one
      // "Name: value" line per header, then a blank line. For 0.9 only the body is sent.
      if (HttpVersionHelper.MajorVersion(response.Version) != HttpVersionMajor.HTTP1)
        return "";

      StringBuilder sb = new StringBuilder();
      sb.Append(HttpVersionHelper.ToString(response.Version));
      sb.Append(" ");
      sb.Append(response.Code.ToString());
      sb.Append(" ");
      sb.Append(response.Msg);
      sb.Append("\r\n");
      foreach (var kp in response.Headers)
      {
        sb.Append(kp.Key);
        sb.Append(": ");
        sb.Append(kp.Value);
        sb.Append("\r\n");
      }
      sb.Append("\r\n");
      return sb.ToString();
    }
    public static void WriteToStream(HttpServerResponse response, Stream stream, int writeTimeout)
    {
      if (response == null)
        throw new ArgumentNullException("Response");
      if (stream == null)
        throw new ArgumentNullException("Stream");
      if (!stream.CanWrite)
        throw new ArgumentException("Cannot write to Stream");
      if (writeTimeout <= 0)
        throw new ArgumentException("Write timeout cannot be infinite");

      stream.WriteTimeout = writeTimeout;

      // First, the head
      byte[] buffer = Encoding.ASCII.GetBytes(FabricateMessageHead(response));
      try
      {
      stream.Write(buffer, 0, buffer.Length);
      // Now send over the body
      if (response.BodyStream != null)
      {
        Int64 remainingContentLength = response.ContentLength;
        buffer = new byte[32 * 1024];
        Int64 streamWriteBytesTotal = 0;
        // A negative ContentLength copies until the body's Read returns 0, and a zero
        // ContentLength writes no body. With ContentLength 40000 the first block writes 32768
        // bytes and the second is cut to 7232.
        while (remainingContentLength < 0 || streamWriteBytesTotal < remainingContentLength)
        {
          int bytesRead = response.BodyStream.Read(buffer, 0, buffer.Length);
          if (bytesRead <= 0)
            break;
          if (remainingContentLength > 0)
            // Ensure we don't write out more bytes than the content indicates we
            // can - a browser might be forced to drop the connection while it waits
            // to determine if there are more bytes to process.
            if ((bytesRead + streamWriteBytesTotal) > remainingContentLength)
              bytesRead = (int)(remainingContentLength - streamWriteBytesTotal);
          stream.Write(buffer, 0, bytesRead);
          streamWriteBytesTotal += bytesRead;
        }
        stream.Flush();
      }
      }
      finally
      {
        // Runs even if writing fails. Clearing the body through the setter also resets Code to 200
        // and ContentLength to 0.
        if (response.BodyStream != null)
          response.BodyStream = null;
      }
    }
  }
}
