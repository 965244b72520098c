/*
 * Exposes an HTTP response body as a read-only Stream over a wrapped stream, in one of two modes
 * chosen by the constructor. In chunked mode it reads each chunk-size line, holds every read
 * within the current chunk, and at each chunk boundary consumes the empty line after the data and
 * then the next size line. When the size is zero it reads trailer lines into the response's
 * Headers. In fixed-length mode it stops returning data once the running total reaches the given
 * limit. Writing always throws, while seek, length, position and timeouts go straight to the
 * wrapped stream.
 */
using Alvotor.Sockets.Utilities;
using Alvotor.Utilities.Extensions;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Web;

namespace Alvotor.Sockets.TCP.HTTP.Client
{
    /// <summary>
    /// A stream that handles HTTP chunks.
    /// </summary>
    public class HttpClientResponseBodyStream : Stream
    {
        /// <summary>
        /// Response whose Headers collection receives trailer lines at the end of a chunked body.
        /// It stays null in fixed-length mode, so ReadMessageFooter would then read trailer lines
        /// and discard them.
        /// </summary>
        private HttpClientResponse _response = null;
        /// <summary>
        /// Gets the HTTP response.
        /// </summary>
        public HttpClientResponse Response
        {
            get { return _response; }
            private set { _response = value; }
        }

        /// <summary>
        /// Wrapped source of all bytes. Close sets it to null, after which every member that reads
        /// it throws.
        /// </summary>
        private Stream _ns = null;
        /// <summary>
        /// Gets the stream.
        /// </summary>
        public Stream NS
        {
            get { return _ns; }
            private set { _ns = value; }
        }

        /// <summary>
        /// Each constructor sets this, so the field default never decides the mode.
        /// </summary>
        private bool _isChunked = true;
        /// <summary>
        /// Gets if the stream has chunks.
        /// </summary>
        public bool IsChunked
        {
            get { return _isChunked; }
            private set { _isChunked = value; }
        }

        /// <summary>
        /// In chunked mode this is the size of the current chunk; in fixed-length mode it is the
        /// whole body length. Zero marks the end of the body in both modes.
        /// </summary>
        private long _limit = 0;
        /// <summary>
        /// Gets the limit for the chunk/stream.
        /// </summary>
        public long Limit
        {
            get { return _limit; }
            private set
            {
                _limit = value;
                // Negative values are clamped to zero, so a negative fixed length gives an empty
                // body that reads as 0 or -1 at once.
                if (_limit < 0)
                {
                    _limit = 0;
                }
            }
        }

        private long _bytesReadTotal = 0;
        /// <summary>
        /// Gets the total number of bytes read from stream.
        /// </summary>
        public long BytesReadTotal
        {
            get { return _bytesReadTotal; }
        }
        /// <summary>
        /// Increments the total number of bytes read from stream.
        /// </summary>
        /// <param name="value">Value to increment by.</param>
        private void IncBytesReadTotal(int value)
        {
            // Counts of zero or below are ignored, so a Read that returned 0 leaves the total
            // unchanged.
            if (value <= 0)
            {
                return;
            }
            _bytesReadTotal += value;
        }

        /// <summary>
        /// Bytes consumed from the current chunk only. It is compared against Limit to find the
        /// chunk boundary and is reset to zero before the next header is read.
        /// </summary>
        private long _bytesReadInChunk = 0;
        /// <summary>
        /// Gets the number of bytes read from stream for a given chunk.
        /// </summary>
        public long BytesReadInChunk
        {
            get { return _bytesReadInChunk; }
        }
        /// <summary>
        /// Resets the number of bytes read from stream for a given chunk.
        /// </summary>
        private void ResetBytesReadInChunk()
        {
            _bytesReadInChunk = 0;
        }
        /// <summary>
        /// Increments the number of bytes read from stream for a given chunk.
        /// </summary>
        /// <param name="value">Value to increment by.</param>
        private void IncBytesReadInChunk(int value)
        {
            if (value <= 0)
            {
                return;
            }
            _bytesReadInChunk += value;
        }

        /// <summary>
        /// Extension text from every chunk header that had some, in arrival order, including the
        /// final zero-size chunk. It is never cleared.
        /// </summary>
        private List<string> _chunkExtensions = new List<string>();
        /// <summary>
        /// Gets the list of chunk extensions.
        /// </summary>
        public List<string> ChunkExtensions
        {
            get { return _chunkExtensions; }
        }

        /// <summary>
        /// Chunked-mode constructor. It reads the first size line at once, so construction blocks
        /// until that line arrives and throws if the size is not valid hex.
        /// </summary>
        public HttpClientResponseBodyStream(HttpClientResponse response, Stream stream)
        {
            if (response == null)
            {
                throw new ArgumentNullException("HttpClientResponse is required.");
            }
            this.Response = response;

            if (stream == null)
            {
                throw new ArgumentNullException("Stream is required.");
            }
            this.NS = stream;

            this.IsChunked = true;
            string extension;
            this.Limit = this.ReadChunkHeader(out extension);
            if (!string.IsNullOrEmpty(extension))
            {
                this.ChunkExtensions.Add(extension);
            }
            // A zero-size first chunk means an empty body. The trailer is consumed here so that
            // the first Read returns 0 without touching the stream.
            if (this.Limit == 0)
            {
                this.ReadMessageFooter();
            }
        }

        /// <summary>
        /// Fixed-length mode. No header is parsed and Response stays null, so trailers can never be
        /// stored.
        /// </summary>
        public HttpClientResponseBodyStream(Stream stream, long limit)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("Stream is required.");
            }
            this.NS = stream;

            this.Limit = limit;
            this.IsChunked = false;
        }

        #region Reading

        public override bool CanRead
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.CanRead;
            }
        }

        /// <summary>
        /// Gets whether data is available to be read from the stream.
        /// </summary>
        public bool DataAvailable
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");

                // Only a NetworkStream can report pending bytes. For any other stream, readability
                // is reported instead.
                if (_ns is System.Net.Sockets.NetworkStream)
                {
                    return (_ns as System.Net.Sockets.NetworkStream).DataAvailable;
                }

                return this.CanRead;
            }
        }

        public override int Read(byte[] buffer, int offset, int size)
        {
            if (_ns == null) throw new Exception("Stream is required, but missing");

            if (this.IsChunked)
            {
                if (this.Limit == 0)
                {
                    return 0;
                }
                // The request is capped at the bytes left in the current chunk, so one call never
                // crosses a chunk boundary. For example, with Limit 10, 7 already read and size 8,
                // size becomes 3.
                if (size > this.Limit - this.BytesReadInChunk)
                {
                    size = (int)(this.Limit - this.BytesReadInChunk);
                }
                int count = _ns.Read(buffer, offset, size);
                this.IncBytesReadTotal(count);
                this.IncBytesReadInChunk(count);

                // When the chunk is exhausted, its empty footer line, the next size line and, for
                // size zero, the trailer are all consumed before returning. The next call
                // therefore starts on fresh chunk data.
                if (this.BytesReadInChunk >= this.Limit)
                {
                    this.ReadChunkFooter();
                    this.ResetBytesReadInChunk();
                    string extension;
                    this.Limit = this.ReadChunkHeader(out extension);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        this.ChunkExtensions.Add(extension);
                    }
                    if (this.Limit == 0)
                    {
                        this.ReadMessageFooter();
                    }
                }

                return count;
            }
            else
            {
                if (this.Limit == 0)
                {
                    return 0;
                }
                // Reading stops once the running total reaches Limit; until then the caller's size
                // is capped at the bytes left in the body.
                if (this.BytesReadTotal >= this.Limit)
                {
                    return 0;
                }
                if (size > this.Limit - this.BytesReadTotal)
                {
                    size = (int)(this.Limit - this.BytesReadTotal);
                }
                int count = _ns.Read(buffer, offset, size);
                this.IncBytesReadTotal(count);
                return count;
            }
        }

        /// <summary>
        /// Byte-at-a-time counterpart of Read with the same chunk boundary handling. It returns -1
        /// when the body has ended.
        /// </summary>
        public override int ReadByte()
        {
            if (_ns == null) throw new Exception("Stream is required, but missing");

            if (this.IsChunked)
            {
                if (this.Limit == 0)
                {
                    return -1;
                }
                if (this.BytesReadInChunk >= this.Limit)
                {
                    return -1;
                }
                int count = _ns.ReadByte();
                if (count < 0)
                {
                    return -1;
                }
                this.IncBytesReadTotal(1);
                this.IncBytesReadInChunk(1);

                if (this.BytesReadInChunk >= this.Limit)
                {
                    this.ReadChunkFooter();
                    this.ResetBytesReadInChunk();
                    string extension;
                    this.Limit = this.ReadChunkHeader(out extension);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        this.ChunkExtensions.Add(extension);
                    }
                    if (this.Limit == 0)
                    {
                        this.ReadMessageFooter();
                    }
                }

                return count;
            }
            else
            {
                if (this.Limit == 0)
                {
                    return -1;
                }
                if (this.BytesReadTotal >= this.Limit)
                {
                    return -1;
                }
                int count = _ns.ReadByte();
                // Only a real byte counts toward the total; -1 at end of stream leaves it
                // unchanged.
                if (count > -1)
                {
                    this.IncBytesReadTotal(1);
                }
                return count;
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Always false; every write entry point below throws InvalidOperationException.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Not authorised.
        /// </summary>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int size, AsyncCallback callback, object state)
        {
            throw new InvalidOperationException("Read-Only stream cannot be written to.");
        }

        /// <summary>
        /// Not authorised.
        /// </summary>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new InvalidOperationException("Read-Only stream cannot be written to.");
        }

        /// <summary>
        /// Not authorised.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int size)
        {
            throw new InvalidOperationException("Read-Only stream cannot be written to.");
        }

        /// <summary>
        /// Not authorised.
        /// </summary>
        public override void WriteByte(byte value)
        {
            throw new InvalidOperationException("Read-Only stream cannot be written to.");
        }

        /// <summary>
        /// No need to do anything.
        /// </summary>
        public override void Flush()
        {
        }

        #endregion

        #region Others

        public override bool CanSeek
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.CanSeek;
            }
        }

        /// <summary>
        /// Moves the wrapped stream without touching BytesReadTotal, BytesReadInChunk or Limit.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (_ns == null) throw new Exception("Stream is required, but missing");
            return _ns.Seek(offset, origin);
        }

        public override long Position
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.Position;
            }
            set
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                _ns.Position = value;
            }
        }

        /// <summary>
        /// Reports the wrapped stream's length, not the body length. A NetworkStream throws
        /// NotSupportedException here.
        /// </summary>
        public override long Length
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.Length;
            }
        }

        public override void SetLength(long value)
        {
            if (_ns == null) throw new Exception("Stream is required, but missing");
            _ns.SetLength(value);
        }

        public override bool CanTimeout
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.CanTimeout;
            }
        }

        public override int ReadTimeout
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.ReadTimeout;
            }
            set
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                _ns.ReadTimeout = value;
            }
        }

        public override int WriteTimeout
        {
            get
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                return _ns.WriteTimeout;
            }
            set
            {
                if (_ns == null) throw new Exception("Stream is required, but missing");
                _ns.WriteTimeout = value;
            }
        }

        /// <summary>
        /// Only drops the reference to the wrapped stream; that stream is neither closed nor
        /// disposed here, and later calls on this object throw.
        /// </summary>
        public override void Close()
        {
            this._ns = null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads one CRLF-terminated line and uses Pop to split off the size text, with the
        /// remainder becoming the extension. AllowHexSpecifier parses hex without a 0x prefix: "1a"
        /// gives 26. Text that is not hex throws FormatException.
        /// </summary>
        private long ReadChunkHeader(out string extension)
        {
            string line = StreamReaderTool.ReadLine(this._ns, "\r\n");
            string size = line.Pop(";", out line, StringComparison.Ordinal).Trim();
            extension = line.Trim();
            long sizeLong = long.Parse(size, NumberStyles.AllowHexSpecifier);
            return sizeLong;
        }
        /// <summary>
        /// The data of each chunk must be followed by an empty line. Anything else throws, so a
        /// wrong chunk size surfaces here.
        /// </summary>
        private void ReadChunkFooter()
        {
            string line = StreamReaderTool.ReadLine(this._ns, "\r\n");
            if (line != "")
            {
                throw new Exception("Chunk footer defective");
            }
        }
        /// <summary>
        /// Reads trailer lines until the first empty line, which ends the message. Each non-empty
        /// line is split at the colon and appended as a trimmed name and value.
        /// </summary>
        private void ReadMessageFooter()
        {
            string header = "";
            do
            {
                header = StreamReaderTool.ReadLine(this._ns, "\r\n");
                if ((this._response != null) && !string.IsNullOrEmpty(header))
                {
                    // The text before the colon becomes the header name, and the remainder becomes
                    // the value.
                    string value;
                    string name = header.Pop(":", out value, StringComparison.Ordinal);

                    HttpMessageBase.DictionaryAppend(this._response.Headers,
                        name.Trim(),
                        value.Trim()
                        );
                }
            } while (header != "");
        }

        #endregion
    }
}
