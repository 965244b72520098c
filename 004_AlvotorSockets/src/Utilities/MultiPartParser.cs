namespace Alvotor.Sockets.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Linq;
    using Alvotor.Utilities.Extensions;

    /// <summary>
    /// Parsing multiparts as defined in RFC 1867.
    /// </summary>
    public class MultiPartParser
    {
        /// <summary>
        /// Warn the recipient when a new file has been uploaded.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="fieldName">Input's name.</param>
        /// <param name="fieldFilename">File's filename.</param>
        /// <param name="contentType">File's content type (if any).</param>
        /// <param name="bodyStream">The recipient can chose to return its own <seealso cref="Stream"/> if needed.-
        /// Otherwise no <c>bodyStream</c> should be returned as it will be provided by the sender. The stream is usually
        /// a temporary file streamer.</param>
        /// <param name="disposeStream">If a <c>bodyStream</c> is returned instead of using a provided one...</param>
        public delegate void FormFileAvailableDelegate(object sender, string fieldName, string fieldFilename, string contentType, ref Stream bodyStream, ref bool disposeStream);
        
        
        /// <summary>
        /// Warn the recipient of a new part header has been read. The recipient can specify what stream will be dropped the part body in
        /// by providing it through the <paramref name="bodyStream"/> argument.
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="partNumber">Part number (0-based).</param>
        /// <param name="headers">Header fields of each part defined as a collection of Key/Value pairs where the key is the header fieldname without the trailing
        /// colon, and the value is the header field's value in its raw format.</param>
        /// <param name="bodyStream">If the recipient returns its own <c>Stream</c>, the part's body is streamed directly to it.
        /// Returning <c>null</c> means the body will be sent as strings throught the <see cref="OnPartBody"/> event.
        /// Note : this defines the behaviour in case the part is a multipart too.</param>
        /// <param name="disposeStream">Specifies if the returned Stream must be disposed by this objet or not.</param>
        public delegate void PartHeaderDelegate(object sender, int partNumber, Dictionary<string, string> headers, ref Stream bodyStream, ref bool disposeStream);


        /// <summary>
        /// Warn the recipient of a new part body.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="partNumber">Part number (0-based).</param>
        /// <param name="headers">Header fields of each part defined as a collection of Key/Value pairs where the key is the header fieldname without the trailing
        /// colon, and the value is the header field's value in its raw format.</param>
        /// <param name="bodyAsString">Only populated if no <c>bodyAsStream</c> is provided for this part. It contains the part's body as a collection of strings,
        /// one per body line.</param>
        /// <param name="bodyAsStream">This is an alternative to getting the part's body using <c>stringBody</c> if the user provided a <c>Stream</c> object through
        /// the <see cref="OnPartHeader"/> event which will consequently be the same instance.</param>
        public delegate void PartBodyDelegate(object sender, int partNumber, Dictionary<string, string> headers, List<string> bodyAsString, Stream bodyAsStream);

        
        
        /// <summary>
        /// Warns the recipient of any form field in the part body.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="fieldName">Input's name.</param>
        /// <param name="fieldValue">Input's value.</param>
        public delegate void FormFieldDelegate(object sender, string fieldName, string fieldValue);


        /// <summary>
        /// Warns the recipient that the part contains an uploaded file.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="fieldName">Field's name.</param>
        /// <param name="fieldFilename">Field's filename.</param>
        /// <param name="contentType">Field's content type (if any).</param>
        /// <param name="fileStream">Stream containg the uploaded file contents.</param>
        public delegate void FormFileDelegate(object sender, string fieldName, string fieldFilename, string contentType, Stream fileStream);


        #region EVENTS
        private int _partNumber;
        /// <summary>
        /// Occurs when a new Multipart header has been read.
        /// </summary>
        protected PartHeaderDelegate _onPartHeader;


        /// <summary>
        /// Occurs when a new Multipart has been read.
        /// </summary>
        protected PartBodyDelegate _onPartBody;

        
        /// <summary>
        /// Occurs when a Multipart of form type has been read.
        /// </summary>
        protected FormFieldDelegate _onFormField;


        /// <summary>
        /// Occurs when a form file is read.
        /// </summary>
        protected FormFileAvailableDelegate _onFormFileAvailable;
        
        
        /// <summary>
        /// Occurs when a Multipart with uploaded file has been read.
        /// </summary>
        protected FormFileDelegate _onFormFile;
        #endregion


        #region PROPERTIES
        /// <summary>
        /// Defines the Part that is currently being parsed.
        /// </summary>
        public int PartNumber
        {
            get { return _partNumber; }
            private set { _partNumber = value; }
        }
        #endregion


        #region EVENTS


        private object _eventLocker = new object();

        #region ON_PART_HEADER
        /// <summary>
        /// Gets the object used to lock access to callbacks.
        /// </summary>
        protected object EventLocker
        {
            get
            {
                if (_eventLocker == null)
                {
                    _eventLocker = new object();
                }

                return _eventLocker;
            }
        }
        
        
        /// <summary>
        /// Occurs when a new part header has been read. The recipient can specify what stream will be dropped the part body in by
        /// providing it through the <paramref name="bodyStream"/> argument.
        /// </summary>
        public event PartHeaderDelegate OnPartHeader
        {
            add
            {
                lock (EventLocker)
                {
                    _onPartHeader += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value != null)
                    {
                        _onPartHeader -= value;
                    }
                    else
                    {
                        _onPartHeader = null;
                    }
                }
            }
        }

        
        /// <summary>
        /// Notify any callback registered for the new part header event.
        /// </summary>
        /// <param name="partNumber">Part number (0-based).</param>
        /// <param name="headers">Header fields of each part defined as a collection of Key/Value pairs where the key is the header fieldname without the trailing
        /// colon, and the value is the header field's value in its raw format.</param>
        /// <param name="bodyStream">If the recipient returns its own <c>Stream</c>, the part's body is streamed directly to it.
        /// Returning <c>null</c> means the body will be sent as strings throught the <see cref="OnPartBody"/> event.
        /// Note : this defines the behaviour in case the part is a multipart too.</param>
        /// <param name="disposeStream">Specifies if the stream object must be Disposed by this instance or not.</param>
        protected virtual void NotifyOnPartHeader(int partNumber, Dictionary<string, string> headers, ref Stream bodyStream, ref bool disposeStream)
        {
            // Set output value to null in case there is no callback attached.
            bodyStream = null;
            PartHeaderDelegate tmp;

            lock (EventLocker)
            {
                tmp = _onPartHeader;
            }

            if (tmp != null)
            {
                tmp(this, partNumber, headers, ref bodyStream, ref disposeStream);
            }
        }
        #endregion

        
        #region ON_PART_BODY
        /// <summary>
        /// Occurs when a new part body has been read.
        /// </summary>
        public event PartBodyDelegate OnPartBody
        {
            add
            {
                lock (EventLocker)
                {
                    _onPartBody += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value != null)
                    {
                        _onPartBody -= value;
                    }
                    else
                    {
                        _onPartBody = null;
                    }
                }
            }
        }

        
        /// <summary>
        /// Notify any callback registered for the new part body event.
        /// </summary>
        /// <param name="partNumber">Part number (0-based).</param>
        /// <param name="headers">Header fields of each part defined as a collection of Key/Value pairs where the key is the header fieldname without the trailing
        /// colon, and the value is the header field's value in its raw format.</param>
        /// <param name="bodyAsString">Only populated if no <c>bodyAsStream</c> is provided for this part. It contains the part's body as a collection of strings,
        /// one per body line.</param>
        /// <param name="bodyAsStream">This is an alternative to getting the part's body using <c>stringBody</c> if the user provided a <c>Stream</c> object through the
        /// <seealso cref="OnPartHeader"/> event which will consequently be the same instance.</param>
        protected virtual void NotifyOnPartBody(int partNumber, Dictionary<string, string> headers, List<string> bodyAsString, Stream bodyAsStream)
        {
            PartBodyDelegate tmp;

            lock (EventLocker)
            {
                tmp = _onPartBody;
            }

            if (tmp != null)
            {
                tmp(this, partNumber, headers, bodyAsString, bodyAsStream);
            }
        }
        #endregion


        #region ON_FORM_FIELD
        /// <summary>
        /// Occurs when a form field is found in a part.
        /// </summary>
        public event FormFieldDelegate OnFormField
        {
            add
            {
                lock (EventLocker)
                {
                    _onFormField += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value != null)
                    {
                        _onFormField -= value;
                    }
                    else
                    {
                        _onFormField = null;
                    }
                }
            }
        }


        /// <summary>
        /// Notify any listener to the <seealso cref="OnFormField"/> event.
        /// </summary>
        /// <param name="fieldName">Define the form's field name in case of a Multipart of type 'form/data'.</param>
        /// <param name="fieldValue">Define the form's value in case of a Multipart of type 'form/data'.</param>
        protected virtual void NotifyOnFormField(string fieldName, string fieldValue)
        {
            FormFieldDelegate tmp;

            lock (EventLocker)
            {
                tmp = _onFormField;
            }

            if (tmp != null)
            {
                tmp(this, fieldName, fieldValue);
            }
        }
        #endregion


        #region ON_FORM_FILE_AVAILABLE
        /// <summary>
        /// Occurs when a form file is found in a part.
        /// </summary>
        public event FormFileAvailableDelegate OnFormFileAvailable
        {
            add
            {
                lock (EventLocker)
                {
                    _onFormFileAvailable += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value != null)
                    {
                        _onFormFileAvailable -= value;
                    }
                    else
                    {
                        _onFormFileAvailable = null;
                    }
                }
            }
        }


        /// <summary>
        /// Notify any listener to the <see cref="OnFormFileAvailable"/> event.
        /// </summary>
        /// <param name="fieldName">Input's name.</param>
        /// <param name="fieldFilename">File's filename.</param>
        /// <param name="contentType">File's content type (if any).</param>
        /// <param name="fileStream">If the listener wants to define its own Stream it must provide it through this parameter.</param>
        /// <param name="disposeStream">Specifies if the object must be Disposed by this instance or not.</param>
        protected virtual void NotifyOnFormFileAvailable(string fieldName, string fieldFilename, string contentType, ref Stream fileStream, ref bool disposeStream)
        {
            FormFileAvailableDelegate tmp;

            lock (EventLocker)
            {
                tmp = _onFormFileAvailable;
            }

            if (tmp != null)
            {
                tmp(this, fieldName, fieldFilename, contentType, ref fileStream, ref disposeStream);
            }
        }
        #endregion
        

        #region ON_FORM_FILE
        /// <summary>
        /// Occurs when a form file is found in a part.
        /// </summary>
        public event FormFileDelegate OnFormFile
        {
            add
            {
                lock (EventLocker)
                {
                    _onFormFile += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value != null)
                    {
                        _onFormFile -= value;
                    }
                    else
                    {
                        _onFormFile = null;
                    }
                }
            }
        }


        /// <summary>
        /// Notify any listener to the <seealso cref="OnFormFile"/> event.
        /// </summary>
        /// <param name="fieldName">Input's name.</param>
        /// <param name="fieldFilename">File's filename.</param>
        /// <param name="contentType">File's content type (if any).</param>
        /// <param name="fileStream">Stream containg the uploaded file contents.</param>
        protected virtual void NotifyOnFormFile(string fieldName, string fieldFilename, string contentType, Stream fileStream)
        {
            FormFileDelegate tmp;

            lock (EventLocker)
            {
                tmp = _onFormFile;
            }

            if (tmp != null)
            {
                tmp(this, fieldName, fieldFilename, contentType, fileStream);
            }
        }
        #endregion
        #endregion


        #region REQUEST_PARSING
        /// <summary>
        /// Parse a stream according to RFC 1344 and RFC 1867.
        /// </summary>
        /// <param name="stream">Stream to process.</param>
        /// <param name="boundary">Boundary (as defined in RFC 1344). Raise ArgumentException if the stream  at its current position
        /// doesn't begin by calling Parse.</param>
        public void Parse(Stream stream, string boundary)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (!stream.CanSeek)
            {
                throw new ArgumentException("Stream must be seekable");
            }

            // If a MemoryStream was provided and if its position is at the end of the stream
            // then set position to 0 so parsing can work.
            if ((stream is MemoryStream) && (stream.Position == stream.Length))
            {
                stream.Position = 0;
            }

            if (string.IsNullOrEmpty(boundary))
            {
                throw new ArgumentNullException("boundary");
            }

            if (boundary.StartsWith("multipart/form-data"))
            {
                // Socket.NetTcpClient.HttpRequest2.ContentType property returns the entire boundary we need
                // to extract the boundary code from it.
                int pos = boundary.IndexOf("boundary=");
                if (pos > -1)
                {
                    boundary = boundary.SafeSubstring(pos + 9, boundary.Length, "").Trim().Trim('"');
                }
            }

            const string crlf = "\r\n";
            
            // Define part boundaries
            string partBoundary = "--" + boundary;
            string lastPartBoundary = "--" + boundary + "--";
            bool dispose;
            
            // Process the first Part
            string tmpString = StreamReaderTool.ReadLine(stream, crlf);
            if (!tmpString.Equals(partBoundary))
            {
                throw new ArgumentException("Stream must begin with first Part .");
            }

            // Step until the end of the stream is reached.
            while (stream.Position < stream.Length)
            {
                // Reading headers until an empty line is encountered
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                do
                {
                    tmpString = StreamReaderTool.ReadLine(stream, crlf);
                    if (!string.IsNullOrEmpty(tmpString))
                    {
                        int pos = tmpString.IndexOf(':');
                        if (pos > -1)
                        {
                            string hd = tmpString.Substring(0, pos).Trim();
                            string hv = tmpString.SafeSubstring(pos + 1, tmpString.Length, "").Trim();
                            headers.Add(hd, hv);
                        }
                    }
                }
                while (stream.Position < stream.Length && !string.IsNullOrEmpty(tmpString));

                // Define fileStream so we can listen to form file event.
                Stream fileStream = null;
                dispose = false;
                NotifyOnPartHeader(PartNumber, headers, ref fileStream, ref dispose);

                // Check for file form field existence so we can broadcast the appropriate event.
                // at this stage it is expected that the content disposition header exists.
                if (headers.ContainsKey("Content-Disposition"))
                {
                    string pfieldName = GetFormFieldName(headers["Content-Disposition"]);
                    string pfieldFilename = GetFormFieldFilename(headers["Content-Disposition"]);
                    string contentType = "";
                    if (headers.ContainsKey("Content-Type"))
                    {
                        contentType = headers["Content-Type"];
                    }

                    if (!string.IsNullOrEmpty(pfieldFilename))
                    {
                        NotifyOnFormFileAvailable(pfieldName, pfieldFilename, contentType, ref fileStream, ref dispose);
                    }
                }

                List<string> bodyStrings = new List<string>();
                if (fileStream != null)
                {
                    // Save body positions just in case something goes wrong.
                    long savePos = stream.Position;
                    long saveFilePos = fileStream.Position;
                    if (!StreamReaderTool.ReadLine(stream, fileStream, crlf + partBoundary + crlf))
                    {
                        stream.Position = savePos;
                        fileStream.Position = saveFilePos;
                        StreamReaderTool.ReadLine(stream, fileStream, crlf + lastPartBoundary + crlf);
                    }
                }
                else
                {
                    do
                    {
                        tmpString = StreamReaderTool.ReadLine(stream, crlf);
                        // There is not need to drop boundaries into the output
                        if (tmpString.Equals(partBoundary) || tmpString.Equals(lastPartBoundary))
                        {
                            break;
                        }

                        bodyStrings.Add(tmpString);
                    }
                    while (stream.Position < stream.Length);
                }

                // Notify
                NotifyOnPartBody(PartNumber, headers, bodyStrings, fileStream);

                // Check for form field existence
                if (headers.ContainsKey("Content-Disposition"))
                {
                    string fieldName = GetFormFieldName(headers["Content-Disposition"]);
                    string fieldValue = GetFormFieldValue(bodyStrings);
                    string fieldFilename = GetFormFieldFilename(headers["Content-Disposition"]);
                    string contentType = "";
                    if (headers.ContainsKey("Content-Type"))
                    {
                        contentType = headers["Content-Type"];
                    }

                    // Notify listeners for the OnFormField event.
                    if (fileStream == null)
                    {
                        NotifyOnFormField(fieldName, fieldValue);
                    }
                    else
                    {
                        NotifyOnFormFile(fieldName, fieldFilename, contentType, fileStream);
                    }
                }

                // Dispose fileStream if some value were given
                if (fileStream != null)
                {
                    if (dispose)
                    {
                        fileStream.Dispose();
                    }
                }

                PartNumber++;
            }
        }

        
        /// <summary>
        /// Retrieves the form field name from the content disposition header.
        /// </summary>
        /// <param name="contentDisposition">Contents of the part's 'Content-Disposition'.</param>
        /// <returns>Name of the form field the contents refers to.</returns>
        private static string GetFormFieldName(string contentDisposition)
        {
            if (string.IsNullOrEmpty(contentDisposition))
            {
                return null;
            }

            string[] nameValues = contentDisposition.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (nameValues.Count() > 0)
            {
                if (nameValues[0].Equals("form-data"))
                {
                    for (int i = 1; i < nameValues.Count(); i++)
                    {
                        string nametoken = nameValues[i];
                        int pos = nametoken.IndexOf('=');
                        if (pos > -1)
                        {
                            // Isloate and remove double quotes from name.
                            string name = nametoken.Substring(0, pos).Trim();
                            while (name.StartsWith("\"")) name = name.Substring(1);
                            while (name.EndsWith("\"")) name = name.Substring(0, name.Length - 1);

                            // Isloate and remove double quotes from value.
                            string value = nametoken.SafeSubstring(pos + 1, nametoken.Length, "").Trim();
                            while (value.StartsWith("\"")) value = value.Substring(1);
                            while (value.EndsWith("\"")) value = value.Substring(0, value.Length - 1);

                            if (name.Equals("name"))
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Retrieves the filename from the content disposition header.
        /// </summary>
        /// <param name="contentDisposition">Contents of the part's 'Content-Disposition'.</param>
        /// <returns>Name of the form field's file name.</returns>
        private static string GetFormFieldFilename(string contentDisposition)
        {
            if (string.IsNullOrEmpty(contentDisposition))
            {
                return null;
            }

            string[] nameValues = contentDisposition.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (nameValues.Count() > 0)
            {
                if (nameValues[0].Equals("form-data"))
                {
                    // Look for a filename.
                    for (int i = 1; i < nameValues.Count(); i++)
                    {
                        string nametoken = nameValues[i];
                        int pos = nametoken.IndexOf('=');
                        if (pos > -1)
                        {
                            // Isloate and remove double quotes from name.
                            string name = nametoken.Substring(0, pos).Trim();
                            while (name.StartsWith("\"")) name = name.Substring(1);
                            while (name.EndsWith("\"")) name = name.Substring(0, name.Length - 1);

                            // Isloate and remove double quotes from value.
                            string value = nametoken.SafeSubstring(pos + 1, nametoken.Length, "").Trim();
                            while (value.StartsWith("\"")) value = value.Substring(1);
                            while (value.EndsWith("\"")) value = value.Substring(0, value.Length - 1);

                            if (name.Equals("filename"))
                            {
                                return value;
                            }
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Retrieves the form field value.
        /// </summary>
        /// <param name="bodyStrings">Collection of body lines.</param>
        /// <returns>Value of the form field.</returns>
        private static string GetFormFieldValue(List<string> bodyStrings)
        {
            if (bodyStrings == null)
            {
                return null;
            }

            if (bodyStrings.Count <= 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            foreach (var line in bodyStrings)
            {
                sb.Append(line).Append("\r\n");
            }
            
            return sb.ToString(0, sb.Length - 2);
        }
        #endregion
    }
}
