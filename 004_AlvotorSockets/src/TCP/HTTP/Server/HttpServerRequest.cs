/*
 * Parses one HTTP request from a stream into its method, URI, arguments, version, headers and an
 * optional body. ReadFromStream drives it: first the request line, then, for an HTTP/1.x server,
 * the header lines, then any body wrapped in an HttpServerRequestBodyStream. Query-string pairs
 * and URL-encoded form bodies both feed the one Arguments dictionary. The body can be consumed
 * only once, because each Save method sets BodyStream to null afterwards, and all body access
 * shares one lock.
 */
using System.IO;
using System.Net.Sockets;
using Alvotor.Sockets.TCP.HTTP;
using Alvotor.Sockets.Utilities;
using Alvotor.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Web;

namespace Alvotor.Sockets.TCP.HTTP.Server
{
  public class HttpServerRequest : HttpMessageBase
  {
    //
    // Constructors
    public HttpServerRequest() : base() { }
    public HttpServerRequest(TcpClient tcpClient)
    {
      Client = tcpClient;
    }
    //
    // Properties
    private HttpMethod _method;
    public HttpMethod Method
    {
      get { return _method; }
      private set { _method = value; }
    }
    private string _methodExtension = "";
    public string MethodExtension
    {
      get { return _methodExtension; }
      // Keeps the raw method token and, as a side effect, sets Method from it, so Method changes
      // only through this property.
      private set
      {
        _methodExtension = value;
        this.Method = HttpMethodHelper.Parse(_methodExtension);
      }
    }
    private string _uri = "";
    public string Uri
    {
      get { return _uri; }
      private set { _uri = value; }
    }
    /// <summary>
    /// Keys compare case-insensitively, so "ID" and "id" name the same argument.
    /// </summary>
    private Dictionary<string, string> _arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Arguments
    {
      get { return _arguments; }
      private set { _arguments = value; }
    }
    public string GetArgumentAsString(string key, string defaultValue = "")
    {
      string v;
      if (Arguments.TryGetValue(key, out v))
        return v;
      return defaultValue;
    }
    /// <summary>
    /// A missing key and a present but non-numeric value such as "abc" both give defaultValue.
    /// </summary>
    public int GetArgumentAsInt(string key, int defaultValue = 0)
    {
      string v;
      if (Arguments.TryGetValue(key, out v))
      {
        int i;
        if (int.TryParse(v, out i))
          return i;
        return defaultValue;
      }
      return defaultValue;
    }
    /// <summary>
    /// Returns matching keys, not values; StartsWith here is case-sensitive, unlike the dictionary
    /// lookups.
    /// </summary>
    public List<string> GetArgumentsStartingWith(string key)
    {
      List<string> results = new List<string>();
      foreach (string k in Arguments.Keys)
        if (k.StartsWith(key))
          results.Add(k);
      return results;
    }
    private string _rawRequestParameters = "";
    public string RawRequestParameters
    {
      get { return _rawRequestParameters; }
      // Each pass pops the leading '&'-separated pair off value and URL-decodes its name and
      // value, so "a=1&b=x%20y" adds a="1" and b="x y". Arguments is never cleared, so a second
      // assignment adds to the existing entries.
      set
      {
        _rawRequestParameters = value;
        while (value != "")
        {
          string subKey = value.Pop("&", out value).Trim();
          DictionaryAppend(Arguments,
            HttpUtility.UrlDecode(subKey.Pop("=", out subKey).Trim()),
            HttpUtility.UrlDecode(subKey.Trim()));
        }
      }
    }
    private string _rawFormData = "";
    public string RawFormData
    {
      get { return _rawFormData; }
      // Parsed exactly like RawRequestParameters into the same Arguments, so a form field and a
      // query argument with the same name are combined through DictionaryAppend.
      set
      {
        _rawFormData = value;
        while (value != "")
        {
          string subKey = value.Pop("&", out value).Trim();
          DictionaryAppend(Arguments,
            HttpUtility.UrlDecode(subKey.Pop("=", out subKey).Trim()),
            HttpUtility.UrlDecode(subKey.Trim()));
        }
      }
    }
    private object _bodyStreamLocker = new object();
    private HttpServerRequestBodyStream _bodyStream;
    public HttpServerRequestBodyStream BodyStream
    {
      get
      {
        lock (_bodyStreamLocker)
          return _bodyStream;
      }
      // Replacing the stream closes the old one and ignores any error from Close, so assigning
      // null is how the body is released.
      private set
      {
        lock (_bodyStreamLocker)
        {
          if (_bodyStream != null)
            try { _bodyStream.Close(); }
            catch { }
          _bodyStream = value;
        }
      }
    }
    public void SaveBodyToStream(Stream targetStream)
    {
      if (BodyStream == null)
        return;
      if (targetStream == null)
        throw new ArgumentNullException("targetStream");

      int bytesRead;
      byte[] buffer = new byte[32 * 1024];
      // The lock is re-entrant, so the BodyStream getter inside the loop does not block. The loop
      // ends on the first zero-byte Read, after a zero-length Write.
      lock (_bodyStreamLocker)
        do
        {
          bytesRead = BodyStream.Read(buffer, 0, buffer.Length);
          targetStream.Write(buffer, 0, bytesRead);
        } while (bytesRead > 0);
      // Clearing the body closes it, so a second save finds no body and writes nothing.
      BodyStream = null;
    }
    public void SaveBodyToFile(FileInfo fileInfo, FileMode fileMode, FileAccess fileAccess)
    {
      if (fileInfo == null)
        throw new ArgumentNullException("fileInfo");
      if (!fileInfo.Directory.ReallyExists())
        fileInfo.Directory.Create();
      using (FileStream fs = new FileStream(fileInfo.FullName, fileMode, fileAccess))
        SaveBodyToStream(fs);
    }
    public void SaveBodyToFile(string fqFilename, FileMode fileMode, FileAccess fileAccess)
    {
      SaveBodyToFile(new FileInfo(fqFilename), fileMode, fileAccess);
    }
    public string SaveBodyToString(System.Text.Encoding encoding, bool detectEncodingFromByteOrderMarks = false)
    {
      string result;
      if (BodyStream == null)
        return "";
      lock (_bodyStreamLocker)
        try
        {
          using (StreamReader sr = new StreamReader(BodyStream, encoding, detectEncodingFromByteOrderMarks, 32 * 1024))
            result = sr.ReadToEnd();
        }
        finally
        {
          BodyStream = null;
        }
      return result;
    }
    public string SaveBodyToString()
    {
      return SaveBodyToString(System.Text.Encoding.ASCII);
    }
    //
    // Fabricate controls
    public static void ReadFromStream(HttpServerRequest request, Stream stream, HttpVersion serverVersion, int readTimeout)
    {
      if (request == null)
        throw new ArgumentNullException("request");
      if (stream == null)
        throw new ArgumentNullException("NetworkStream");
      // Zero or a negative timeout means waiting without limit (-1).
      if (readTimeout <= 0)
        stream.ReadTimeout = -1;
      else
        stream.ReadTimeout = readTimeout;

      string msgLine = StreamReaderTool.ReadLine(stream, "\r\n");
      // Parse the Request, which we expect differently for 0.9 and 1.0
      //  HTTP/0.9 expects just "GET <uri>"
      //  HTTP/1.x expects [Method] [Request] [Version]

      string msgPart = msgLine.Pop(" ", out msgLine);
      // For "POST /a?x=1 HTTP/1.1" the first pop gives "POST" and the second gives "/a?x=1". That
      // splits into Uri "/a" and RawRequestParameters "x=1", leaving "HTTP/1.1" for the version.
      // An absent or unrecognised version parses as HTTP0_9.
      request.MethodExtension = msgPart;
      msgPart = msgLine.Pop(" ", out msgLine);
      string fab = msgPart.Pop("?", out msgPart).Trim();
      request.Uri = fab;
      request.RawRequestParameters = msgPart;

      request.Version = HttpVersionHelper.Parse(msgLine);

      // The branch follows the server's own version, not the request's. A 0.9 server accepts only
      // GET requests whose version parses as HTTP0_9.
      switch (HttpVersionHelper.MajorVersion(serverVersion))
      {
        case HttpVersionMajor.HTTP0:
          if (request.Method != HttpMethod.GET)
            throw new HttpParseException("Server (HTTP/0.9) cannot support methods other than GET.");
          // Client provides "HTTP/0.9" - or, more correctly, nothing - for Request Version
          if (request.Version != HttpVersion.HTTP0_9)
            throw new HttpParseException("Server (HTTP/0.9) cannot support message versions other than 0.9.");
          break;
        // fab still holds the URI here, so headers are read unless both the URI and the version
        // text are empty.
        case HttpVersionMajor.HTTP1:
          // Headers end at the blank line; a header with an empty value leaves msgLine empty too, but not fab
          while (msgLine != "" || fab != "")
          {
            // Read the next header
            msgLine = StreamReaderTool.ReadLine(stream, "\r\n");
            // "Name: value" splits at the colon into a URL-decoded name and value appended to
            // Headers. The closing blank line also reaches DictionaryAppend before the loop stops.
            fab = msgLine.Pop(":", out msgLine).Trim();
            // Url-Decode and append RHS to any existing values
            DictionaryAppend(request.Headers, HttpUtility.UrlDecode(fab), HttpUtility.UrlDecode(msgLine.Trim()));
          }
          // There may also be a body in the stream: of a given length, or chunked
          if ((request.ContentLength > 0) || request.TransferEncoding.Equals("chunked", StringComparison.OrdinalIgnoreCase))
          {
            if (request.TransferEncoding.Equals("chunked", StringComparison.OrdinalIgnoreCase))
            {
              // Chunked bodies need both this server and the request to be HTTP/1.1.
              if ((serverVersion != HttpVersion.HTTP1_1) || (request.Version != HttpVersion.HTTP1_1))
                throw new HttpParseException("Chunked transfers only supported for HTTP/1.1.");
              // For Chunked, the Content-Length header is ignored, because it doesn't 
              //  know the size upfront and just streams it:
              //   Transfer-Encoding: chunked
              request.BodyStream = new HttpServerRequestBodyStream(request, stream);
            }
            else
              request.BodyStream = new HttpServerRequestBodyStream(stream, request.ContentLength);
            // We'll handle form posts here
            if (request.ContentType.Pop(";").Trim().Equals("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
              // Only the media type before any ';' is compared, so a form post with ";
              // charset=utf-8" still matches. Its whole body is read as ASCII into Arguments,
              // which clears BodyStream, and ContentLength is zeroed to match.
              request.RawFormData = request.SaveBodyToString();
              request.ContentLength = 0;
            }
          }
          break;
        default:
          throw new HttpParseException("Server version must be specified.");
      }
    }
  }
}
