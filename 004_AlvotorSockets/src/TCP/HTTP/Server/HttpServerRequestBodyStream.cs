using System.IO;
using System.Net.Sockets;
using Alvotor.Sockets.Utilities;
using Alvotor.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace Alvotor.Sockets.TCP.HTTP.Server
{
  // A stream for Request bodies, one that will handle chunked transfers, if applicable
  //  as well as hiding things like chunk boundaries and the like. 
  public class HttpServerRequestBodyStream : Stream
  {
    //
    // Constructions
    public HttpServerRequestBodyStream(HttpServerRequest request, Stream stream)
    {
      if (request == null)
        throw new ArgumentNullException("HttpServerRequest is required.");
      Request = request;

      if (stream == null)
        throw new ArgumentNullException("Stream is required.");
      NS = stream;

      IsChunked = true;
      // Since it's a chunked stream, we need to pull the first [size] from the
      //  stream to prepare for the first read
      string ext;
      Limit = ReadChunkHeader(out ext);
      if (!String.IsNullOrEmpty(ext))
        ChunkExtensions.Add(ext);
      // We'll also handle the special case where a chunked stream is empty
      if (Limit == 0)
        ReadMessageFooter();
    }
    public HttpServerRequestBodyStream(Stream stream, Int64 limit)
    {
      if (stream == null)
        throw new ArgumentNullException("Stream is required.");
      NS = stream;

      Limit = limit;
      IsChunked = false;
    }
    //
    // Properties
    //
    private HttpServerRequest _request;
    public HttpServerRequest Request
    {
      get { return _request; }
      private set { _request = value; }
    }
    private Stream _ns;
    public Stream NS
    {
      get { return _ns; }
      private set { _ns = value; }
    }
    private bool _isChunked = true;
    public bool IsChunked
    {
      get { return _isChunked; }
      private set { _isChunked = value; }
    }
    private Int64 _limit;
    public Int64 Limit
    {
      get { return _limit; }
      private set
      {
        _limit = value;
        if (_limit < 0)
          _limit = 0;
      }
    }
    private Int64 _bytesReadTotal;
    public Int64 BytesReadTotal
    {
      get { return _bytesReadTotal; }
    }
    private void IncBytesReadTotal(int value)
    {
      if (value <= 0)
        return;
      _bytesReadTotal += value;
    }
    private Int64 _bytesReadInChunk;
    public Int64 BytesReadInChunk
    {
      get { return _bytesReadInChunk; }
    }
    private void ResetBytesReadInChunk()
    {
      _bytesReadInChunk = 0;
    }
    private void IncBytesReadInChunk(int value)
    {
      if (value <= 0)
        return;
      _bytesReadInChunk += value;
    }
    private List<String> _chunkExtensions = new List<string>();
    public List<String> ChunkExtensions
    {
      get { return _chunkExtensions; }
    }
    //
    //  
    public override bool CanRead
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.CanRead;
      }
    }
    public bool DataAvailable
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        if (_ns is NetworkStream)
          return ((NetworkStream)_ns).DataAvailable;
        return CanRead;
      }
    }
    public override int Read(byte[] buffer, int offset, int size)
    {
      // Prepare for what might be a call while the stream is handling
      // internal Chunk stuff
      if (_ns == null)
        throw new Exception("Stream is required, but missing");
      if (IsChunked)
      {
        if (Limit == 0)
          return 0;

        // Ensure we only read until the end of the current chunk 
        if (size > (Limit - BytesReadInChunk))
          size = (int) (Limit - BytesReadInChunk);

        int bytesRead = _ns.Read(buffer, offset, size);
        IncBytesReadTotal(bytesRead);
        IncBytesReadInChunk(bytesRead);

        if (BytesReadInChunk >= Limit)
        {
          // We've reached the end of the current chunk, so need to read the new 
          //  chunk we've fabricated 
          ReadChunkFooter();
          ResetBytesReadInChunk();
          string ext;
          Limit = ReadChunkHeader(out ext);
          if (!String.IsNullOrEmpty(ext))
            ChunkExtensions.Add(ext);
          if (Limit == 0)
            ReadMessageFooter();
        }
        // If we've finished reading, we also need to consume all available 
        // headers, writing them back to the request's headers.

        return bytesRead;
      }

      // Not chunked 
      if (Limit == 0)
        return 0;

      if (BytesReadTotal >= Limit)
        return 0;

      if (size > (Limit - BytesReadTotal))
        size = (int) (Limit - BytesReadTotal);

      int bytes = _ns.Read(buffer, offset, size);
      IncBytesReadTotal(bytes);
      return bytes;
    }
    public override int ReadByte()
    {
      // Prepare for what might be a call while the stream is handling
      // internal Chunk stuff
      if (_ns == null)
        throw new Exception("Stream is required, but missing");
      if (IsChunked)
      {
        if (Limit == 0)
          return -1;
        if (BytesReadInChunk >= Limit)
          return -1;

        int bt = _ns.ReadByte();
        if (bt == -1)
          return -1;

        IncBytesReadTotal(1);
        IncBytesReadInChunk(1);

        if (BytesReadInChunk >= Limit)
        {
          // We've reached the end of the current chunk, so need to read the new 
          //  chunk we've fabricated 
          ReadChunkFooter();
          ResetBytesReadInChunk();
          string ext;
          Limit = ReadChunkHeader(out ext);
          if (!String.IsNullOrEmpty(ext))
            ChunkExtensions.Add(ext);
          if (Limit == 0)
            ReadMessageFooter();

          // If we've finished reading, we also need to consume all available 
          // headers, writing them back to the request's headers.
        }
        return bt;
      }

      // Not chunked 
      if (Limit == 0)
        return -1;
      if (BytesReadTotal >= Limit)
        return -1;

      int b = _ns.ReadByte();
      if (b > -1)
        IncBytesReadTotal(1);
      return b;
    }
    public override bool CanWrite
    {
      get { return false; }
    }
    public override IAsyncResult BeginWrite(byte[] buffer, int offset, int size, AsyncCallback callback, object state)
    {
      throw new InvalidOperationException("Read-Only stream cannot be written to.");
    }
    public override void EndWrite(IAsyncResult asyncResult)
    {
      throw new InvalidOperationException("Read-Only stream cannot be written to.");
    }
    public override void Write(byte[] buffer, int offset, int size)
    {
      throw new InvalidOperationException("Read-Only stream cannot be written to.");
    }
    public override void WriteByte(byte value)
    {
      throw new InvalidOperationException("Read-Only stream cannot be written to.");
    }
    public override void Flush()
    {
      // Nothing to do
    }
    public override bool CanSeek
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.CanSeek;
      }
    }
    public override long Seek(long offset, SeekOrigin origin)
    {
      if (_ns == null)
        throw new Exception("Stream is required, but missing");
      return _ns.Seek(offset, origin);
    }
    public override Int64 Position
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.Position;
      }
      set
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        _ns.Position = value;
      }
    }
    public override Int64 Length
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.Length;
      }
    }
    public override void SetLength(Int64 value)
    {
      if (_ns == null)
        throw new Exception("Stream is required, but missing");
      _ns.SetLength(value);
    }
    public override bool CanTimeout
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.CanTimeout;
      }
    }
    public override int ReadTimeout
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.ReadTimeout;
      }
      set
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        _ns.ReadTimeout = value;
      }
    }
    public override int WriteTimeout
    {
      get
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        return _ns.WriteTimeout;
      }
      set
      {
        if (_ns == null)
          throw new Exception("Stream is required, but missing");
        _ns.WriteTimeout = value;
      }
    }
    public override void Close()
    {
      _ns = null;
    }
    //
    //  Work out what Chunking is all about
    private Int64 ReadChunkHeader(out string extension)
    {
      string chunkPart = StreamReaderTool.ReadLine(_ns, "\r\n");
      // The size of the chunk is the non-white-space characters before
      // the first white-space character, or the extension
      int extStart = chunkPart.IndexOf(';');
      if (extStart >= 0)
        chunkPart = chunkPart.Insert(extStart, " ");
      string lenPart = chunkPart.Pop(" ", out chunkPart).Trim();
      extension = chunkPart.Trim();
      return Int64.Parse(lenPart, NumberStyles.AllowHexSpecifier);
    }
    private void ReadChunkFooter()
    {
      string chunkPart = StreamReaderTool.ReadLine(_ns, "\r\n");
      if (chunkPart != "")
        throw new Exception("Chunk footer defective");
    }
    private void ReadMessageFooter()
    {
      // Deal with the special case where a chunked transfer has finished with a header
      //  so we're looking for the next endochunk (size 0), followed by the message headers
      string chunkPart = "";
      do
      {
        chunkPart = StreamReaderTool.ReadLine(_ns, "\r\n");
        if (_request != null && !String.IsNullOrEmpty(chunkPart))
        {
          string headerValue;
          HttpMessageBase.DictionaryAppend(_request.Headers, chunkPart.Pop(":", out headerValue).Trim(),
            headerValue.Trim());
        }
      } while (chunkPart != "");
    }
  }
}
