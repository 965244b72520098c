/*
 * Serves HTTP on top of the TCP accept loop; each accepted client runs ProcessRequest on a pool
 * thread. That method repeatedly reads a request, raises OnRequestAvailable with a response preset
 * to 404, and writes the response back. It then either keeps the connection for the next request
 * or closes it. A request that fails to parse on a live connection is answered with 400 plus the
 * error text. One userData object lives for the whole connection and is passed by reference to
 * every handler call, so handlers can carry state across keep-alive requests.
 */
using Alvotor.Logging;

using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using Alvotor.Sockets.TCP.HTTP;

namespace Alvotor.Sockets.TCP.HTTP.Server
{
	/// <summary>
	/// A basic implementation of a HTTP server.
	/// </summary>
	public class HttpServer : TcpServer
	{
        #region Properties

		private HttpVersion _version = HttpVersion.HTTP1_1;
		/// <summary>
		/// Gets or sets the version of HTTP.
		/// </summary>
		public HttpVersion Version
		{
			get { return _version; }
			set
			{
				_version= value;
				// Undefined is not kept; it falls back to HTTP/1.1.
				if (_version == HttpVersion.Undefined)
				{
					_version = HttpVersion.HTTP1_1;
				}
			}
		}

        private int _readTimeout = 10000;
        /// <summary>
        /// Gets or sets the reading timeout for the HTTP server.
        /// </summary>
        public int ReadTimeout
        {
            get { return _readTimeout; }
            set
            {
                _readTimeout = value;
                // Zero or negative values become 1, so a positive timeout is always passed to
                // ReadFromStream.
                if (_readTimeout <= 0)
                {
                    _readTimeout = 1;
                }
            }
        }

        private int _writeTimeout = 10000;
        /// <summary>
        /// Gets or sets the writing timeout for the HTTP server.
        /// </summary>
        public int WriteTimeout
        {
            get { return _writeTimeout; }
            set
            {
                _writeTimeout = value;
                // Same clamping as ReadTimeout; the result is passed to WriteToStream.
                if (_writeTimeout <= 0)
                {
                    _writeTimeout = 1;
                }
            }
        }

		#endregion

		#region Events

		/// <summary>
		/// Prototype for receiving notifications of HTTP requests.
		/// </summary>
        /// <param name="sender">The server that triggerred the event.</param>
		/// <param name="request">The HTTP request.</param>
		/// <param name="response">The HTTP response.</param>
		/// <param name="userData">Custom data produced by user.</param>
		public delegate void RequestAvailableDelegate(
            HttpServer sender,
            HttpServerRequest request,
            HttpServerResponse response,
            ref object userData
            );
        /// <summary>
        /// Handles events when receiveing an HTTP request.
        /// </summary>
        protected RequestAvailableDelegate _onRequestAvailable;
        /// <summary>
        /// Event that triggers when receiveing an HTTP request.
        /// </summary>
        public event RequestAvailableDelegate OnRequestAvailable
        {
            add
            {
                lock (EventLocker)
                {
                    _onRequestAvailable += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value == null)
                    {
                        _onRequestAvailable = null;
                    }
                    else
                    {
                        _onRequestAvailable -= value;
                    }
                }
            }
        }
        /// <summary>
        /// Raises a <code>OnRequestAvailable</code> event.
        /// </summary>
		/// <param name="request">The HTTP request.</param>
		/// <param name="response">The HTTP response.</param>
		/// <param name="userData">Custom data produced by user.</param>
        protected virtual void NotifyOnRequestAvailable(HttpServerRequest request, HttpServerResponse response, ref object userData)
        {
            if (request == null)
            {
                return;
            }
            if (response == null)
            {
                return;
            }

            // Server and Date are set before handlers run, so a handler can overwrite either of
            // them.
            response.Server = this.LogSource.Process;
            response.Date = DateTime.Now;

            RequestAvailableDelegate onRequestAvailable=null;
            lock (EventLocker)
            {
                onRequestAvailable = _onRequestAvailable;
            }
            if (onRequestAvailable != null)
            {
                // Handlers fill in the response in place. Any object they assign to userData is
                // seen by the next request on the same connection.
                onRequestAvailable(this, request, response, ref userData);
            }
        }

		#endregion

		/// <summary>
		/// Initialises an instance of an <code>HttpServer</code>.
		/// </summary>
		public HttpServer()
		{
			// Defaults to port 80 on all local addresses.
			this.LocalEP = new IPEndPoint(IPAddress.Any, 80);
            this.LogSource = new LogMessageSource("ElderaSocket", "HttpServer");
		}

        /// <summary>
        /// Processes a request.
        /// </summary>
        /// <param name="tcpClient">TCP client of interest</param>
        protected override void ProcessRequest(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                return;
            }
            this.Log("HTTP thread \"" + Thread.CurrentThread.Name + "\" started", LogLevel.Normal);

            // One network stream is shared by every request on this connection.
            Stream ns = tcpClient.GetStream();
            object userData = null;

            try
            {
                while (tcpClient.Connected)
                {
                    HttpServerRequest request = null;
                    HttpServerResponse response = null;

                    this.Log("Reading HTTP request...", LogLevel.Normal);

                    request = new HttpServerRequest(tcpClient);
                    try
                    {
                        HttpServerRequest.ReadFromStream(request, ns, this.Version, this.ReadTimeout);
                        // The default is 404 with the request's version, so a request no handler
                        // answers gets Not Found.
                        response = new HttpServerResponse(tcpClient, request.Version, 404, "");
                    }
                    catch (Exception err)
                    {
                        if (tcpClient.Connected == true)
                        {
                            // For a parse failure the message becomes, for example, "Bad Request
                            // (" plus the error text plus ")".
                            response = new HttpServerResponse(this.Version, 400, "");
                            response.Msg = HttpResponseCodes.GetMessage(response.Code)
                                + " (" + err.Message + ")";
                        }
                        else
                        {
                            // When the connection dropped and MethodExtension is empty, the client
                            // is treated as having closed between requests. That is raised as
                            // IOException, which the outer catch logs only at Info.
                            if (string.IsNullOrEmpty(request.MethodExtension))
                            {
                                throw new IOException("Connection closed waiting for request.");
                            }
                            throw new Exception("Connection lost while reading request.", err);
                        }
                    }

                    this.Log("Processing HTTP request...", LogLevel.Normal);

                    this.NotifyOnRequestAvailable(request, response, ref userData);

                    //Clear unread bytes
                    if (ns is NetworkStream)
                    {
                        // Bytes the handler left unread are discarded so they are not parsed as
                        // the next request. Only bytes already received are drained.
                        while ((ns as NetworkStream).DataAvailable)
                        {
                            (ns as NetworkStream).ReadByte();
                        }
                    }

                    // Writing the body resets ContentLength, so whether it had one is read first.
                    bool lengthUnknown = response.ContentLength < 0;
                    try
                    {
                        this.Log("Returning HTTP response...", LogLevel.Normal);

                        HttpServerResponse.WriteToStream(response, ns, this.WriteTimeout);
                    }
                    catch (Exception err)
                    {
                        throw new Exception("Connection lost while writing response.", err);
                    }

                    bool closeConnection = true;
                    // Keep-alive needs HTTP/1.1 on both the server and the response, plus a
                    // keep-alive Connection header in any letter case. A negative ContentLength
                    // forces a close regardless.
                    if (this.Version == HttpVersion.HTTP1_1 &&
                        response.Version == HttpVersion.HTTP1_1 &&
                        request.Connection.Equals("keep-alive", StringComparison.OrdinalIgnoreCase))
                    {
                        closeConnection = false;
                    }
                    if (lengthUnknown)
                    {
                        closeConnection = true;
                    }

                    if (closeConnection == true)
                    {
                        this.Log("Closing HTTP connection", LogLevel.Normal);

                        ns.Close();
                        tcpClient.Close();
                    }

                    this.Log("HTTP request completed", LogLevel.Normal);
                }
            }
            catch (Exception err)
            {
                // IOException is treated as an ordinary disconnect and logged at Info; anything
                // else is logged as a Warning.
                if (err is IOException)
                {
                    this.Log(err.Message, LogLevel.Info);
                }
                else
                {
                    this.Log(err.Message, LogLevel.Warning);
                }
            }
            finally
            {
                // The finally block closes the stream and the client on every exit path, including
                // after a normal keep-alive end.
                if (ns != null)
                {
                    ns.Close();
                }
                tcpClient.Close();
            }

            this.Log("HTTP thread finished", LogLevel.Normal);
        }
	}
}
