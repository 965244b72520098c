/*
 * Accepts TCP connections on a configurable local endpoint and hands each one to the thread pool.
 * Listen creates a TcpListener and a background thread running ReadMessage, which blocks in
 * AcceptTcpClient and queues ProcessRequest for every client. The base ProcessRequest only raises
 * OnConnectionAvailable; subclasses override it to speak a protocol. Active is derived from
 * whether the reader thread reference is set, and the endpoint and reuse settings refuse changes
 * while it is set. SSL settings are kept as plain properties, and remote-certificate validation
 * goes through an event with a default rule.
 */
using Alvotor.Logging;

using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Alvotor.Sockets.TCP
{
	/// <summary>
	/// The basic TCP server class.
	/// </summary>
	public class TcpServer
	{
		#region Properties

        /// <summary>
        /// Defaults to any address, port 0. The IPAddress, Address and Port setters change this
        /// same object rather than replacing it.
        /// </summary>
        private IPEndPoint _localEP = new IPEndPoint(IPAddress.Any, 0);
        /// <summary>
        /// Gets or sets the local end point where the TCP server will be running.
        /// </summary>
        public IPEndPoint LocalEP
        {
            get { return _localEP; }
            set
            {
                // A null endpoint is ignored, and the previous one is kept.
                if (value == null)
                {
                    return;
                }
                // Changes while listening throw, because the running listener was built from the
                // current endpoint.
                if (this.Active == true)
                {
                    throw new Exception("Cannot set endpoint while active.");
                }
                _localEP = value;
            }
        }
        /// <summary>
        /// Gets or sets the IP address on which the TCP server will run.
        /// </summary>
        public IPAddress IPAddress
        {
            get { return _localEP.Address; }
            set
            {
                if (this.Active == true)
                {
                    throw new Exception("Cannot set address while active.");
                }
                _localEP.Address = value;
            }
        }
        /// <summary>
        /// Gets or sets the IP address in string format on which the TCP server will run.
        /// </summary>
        public string Address
        {
            get { return _localEP.Address.ToString(); }
            set
            {
                if (value == null)
                {
                    return;
                }
                if (this.Active == true)
                {
                    throw new Exception("Cannot set address while active.");
                }
                // IPAddress.Parse throws FormatException for text that is not an IP address.
                _localEP.Address = IPAddress.Parse(value);
            }
        }
        /// <summary>
        /// Gets or sets the port on which the TCP server will run.
        /// </summary>
        public int Port
        {
            get { return _localEP.Port; }
            set
            {
                if (this.Active == true)
                {
                    throw new Exception("Cannot set port while active.");
                }
                // IPEndPoint.Port throws ArgumentOutOfRangeException outside 0 to 65535. Port 0
                // lets the system choose a free port.
                _localEP.Port = value;
            }
        }

        /// <summary>
        /// Applied in Listen as the inverse of ExclusiveAddressUse, so true lets other sockets bind
        /// the same endpoint.
        /// </summary>
        private bool _reuseAddress = false;
        /// <summary>
        /// Gets or sets whether to allow reusing the current local endpoint.
        /// </summary>
        public bool ReuseAddress
        {
            get { return _reuseAddress; }
            set
            {
                if (this.Active == true)
                {
                    throw new Exception("Cannot set address reuse while active.");
                }
                _reuseAddress = value;
            }
        }

        private X509Certificate _sslCertificate;
        /// <summary>
        /// Gets or sets the SSL certificate to use for HTTPS connection.
        /// </summary>
        public X509Certificate SSLCertificate
        {
            get { return _sslCertificate; }
            set { _sslCertificate = value; }
        }

        private SslProtocols _sslProtocol = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;
        /// <summary>
        /// Gets or sets the SSL protocols to use for HTTPS connection.
        /// </summary>
        public SslProtocols SSLProtocol
        {
            get { return _sslProtocol; }
            set { _sslProtocol = value; }
        }

        private bool _sslRequireClientCertificate;
        /// <summary>
        /// Gets or sets whether to require client certificate for HTTPS connection.
        /// </summary>
        public bool SSLRequireClientCertificate
        {
            get { return _sslRequireClientCertificate; }
            set { _sslRequireClientCertificate = value; }
        }

        private bool _sslCheckCertificateRevocation;
        /// <summary>
        /// Gets or sets whether to check revocation of client certificates for HTTPS connection.
        /// </summary>
        public bool SSLCheckCertificateRevocation
        {
            get { return _sslCheckCertificateRevocation; }
            set { _sslCheckCertificateRevocation = value; }
        }

		#endregion

		#region Events

        /// <summary>
        /// Guards every add, remove and read of the event delegates in this class and its
        /// subclasses. The getter below recreates the lock object if it is ever null.
        /// </summary>
        private object _eventLocker = new object();
        /// <summary>
        /// Lazy loads and returns the event locker.
        /// </summary>
        protected object EventLocker
        {
            get
            {
                if (this._eventLocker == null)
                {
                    this._eventLocker = new object();
                }
                return this._eventLocker;
            }
        }

		/// <summary>
		/// Prototype for receiving notifications of client connections.
		/// </summary>
        /// <param name="tcpServer">TCP server.</param>
        /// <param name="tcpClient">TCP client of interest</param>
        public delegate void ConnectionAvailableDelegate(TcpServer tcpServer, TcpClient tcpClient);
        /// <summary>
        /// Handles events when a connection is pending.
        /// </summary>
        protected ConnectionAvailableDelegate _onConnectionAvailable;
        /// <summary>
        /// Event that triggers when a conenction is pending.
        /// </summary>
        public event ConnectionAvailableDelegate OnConnectionAvailable
        {
            add
            {
                lock (EventLocker)
                {
                    _onConnectionAvailable += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    // Removing null clears every handler at once rather than doing nothing.
                    if (value == null)
                    {
                        _onConnectionAvailable = null;
                    }
                    else
                    {
                        _onConnectionAvailable -= value;
                    }
                }
            }
        }
        /// <summary>
        /// Raises a <code>OnConnectionAvailable</code> event.
        /// </summary>
        /// <param name="tcpClient">TCP client of interest</param>
        protected virtual void NotifyOnConnectionAvailable(TcpClient tcpClient)
        {
            // A null client raises no event.
            if (tcpClient == null)
            {
                return;
            }

            ConnectionAvailableDelegate onConnectionAvailable;

            // The delegate is copied under the lock and invoked outside it. Handlers can then
            // subscribe or unsubscribe without blocking other threads, and a concurrent removal
            // cannot null the copy between the check and the call.
            lock (EventLocker)
            {
                onConnectionAvailable = _onConnectionAvailable;
            }

            if (onConnectionAvailable != null)
            {
                // Runs on the pool thread that picked up the client. When handlers exist, closing
                // the client is left to them.
                onConnectionAvailable(this, tcpClient);
            }
            else
            {
                tcpClient.Close();
            }
        }

        /// <summary>
        /// Prototype for receiving notifications of HTTPS remote certificate validation.
        /// </summary>
        /// <param name="sender">Object of interest.</param>
        /// <param name="certificate">X509 certificate.</param>
        /// <param name="chain">X509 certificate chain.</param>
        /// <param name="sslPolicyErrors">SSL policy error.</param>
        public delegate bool SSLRemoteCertificateValidationDelegate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors);
        /// <summary>
        /// Handles events when validating an HTTPS remote certifiacte.
        /// </summary>
        protected SSLRemoteCertificateValidationDelegate _onSSLRemoteCertificateValidation;
        /// <summary>
        /// Event that triggers when validating an HTTPS remote certifiacte.
        /// </summary>
        public event SSLRemoteCertificateValidationDelegate OnSSLRemoteCertificateValidation
        {
            add
            {
                lock (EventLocker)
                {
                    _onSSLRemoteCertificateValidation += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value == null)
                    {
                        _onSSLRemoteCertificateValidation = null;
                    }
                    else
                    {
                        _onSSLRemoteCertificateValidation -= value;
                    }
                }
            }
        }
        /// <summary>
        /// Raises a <code>OnSSLRemoteCertificateValidation</code> event.
        /// </summary>
        /// <param name="certificate">X509 certificate.</param>
        /// <param name="chain">X509 certificate chain.</param>
        /// <param name="sslPolicyErrors">SSL policy error.</param>
        /// <param name="sender">Object of interest.</param>
        /// <returns>Is remote certificate valid?</returns>
        protected virtual bool NotifyOnSSLRemoteCertificateValidation(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            SSLRemoteCertificateValidationDelegate onSSLRemoteCertificateValidation;

            lock (EventLocker)
            {
                onSSLRemoteCertificateValidation = _onSSLRemoteCertificateValidation;
            }

            // With no handler attached, a certificate is accepted only when there were no policy
            // errors.
            if (onSSLRemoteCertificateValidation == null)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            }
            return onSSLRemoteCertificateValidation(sender, certificate, chain, sslPolicyErrors);
        }

        #endregion
    
        #region Logging

        private LogMessageSource _logSource = new LogMessageSource("ElderaSocket", "TcpServer");
        /// <summary>
        /// Gets or sets the log message source for the TCP server.
        /// </summary>
        public LogMessageSource LogSource
        {
            get { return _logSource; }
            set { _logSource = value; }
        }

        /// <summary>
        /// Log drops messages whose level compares below this value.
        /// </summary>
        public LogLevel _logFilter = LogLevel.Info;
        /// <summary>
        /// Gets or sets the log message filter for the TCP server.
        /// </summary>
        public LogLevel LogFilter
        {
            get { return _logFilter; }
            set { _logFilter = value; }
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="level">Log level</param>
        protected void Log(string message, LogLevel level = LogLevel.Normal)
        {
            // LogLevel values are compared in enum order, so any message whose level sorts below
            // the filter is discarded before a LogMessage is built.
            if (level < _logFilter)
            {
                return;
            }
            Logger.GetInstance(-1).Log(new LogMessage(_logSource, message, level));
        }

        #endregion

        /// <summary>
        /// Initialises an instance of an <code>TcpServer</code>.
        /// </summary>
		public TcpServer()
		{
		}

        /// <summary>
        /// Both fields are shared with subclasses. Stop nulls them, and ReadMessage checks _reader
        /// to decide whether to keep accepting.
        /// </summary>
        protected TcpListener _socket = null;
        protected Thread _reader = null;
        /// <summary>
        /// This method starts the server (sets it to listen)
        /// </summary>
        public virtual void Listen()
        {
            // Any previous listener is stopped first, so calling Listen twice restarts on the
            // current endpoint.
            this.Stop();

            // Both checks run before any socket is created, so a bad endpoint leaves the server
            // inactive.
            if (this.LocalEP == null)
            {
                throw new ArgumentNullException("LocalEP");
            }
            if (this.LocalEP.Address == null)
            {
                throw new ArgumentNullException("LocalEP.Address");
            }

            try
            {
                _socket = new TcpListener(this.LocalEP);
                // ReuseAddress true turns off exclusive use of the endpoint.
                _socket.ExclusiveAddressUse = !this.ReuseAddress;
                _socket.Start();
                _reader = new Thread(new ParameterizedThreadStart(ReadMessage));
                _reader.Name = "TCP Server (" + this.LocalEP.ToString() + ")";
                // A background thread does not keep the process alive when it exits.
                _reader.IsBackground = true;
                // The listener is passed as the thread argument, so the accept loop keeps its own
                // reference after Stop nulls _socket.
                _reader.Start(_socket);

                this.Log("Listening on " + this.LocalEP.ToString(), LogLevel.Normal);
            }
            catch (SocketException err)
            {
                // The failure is logged as a warning and passed on to the caller. When Start
                // fails, the reader thread is never started, so Active stays false.
                this.Log("Unable to listen on " + this.LocalEP.ToString() + " (" + err.Message + ")", LogLevel.Warning);
                throw err;
            }
        }

        /// <summary>
        /// Gets or sets whether to listen to the current local endpoint.
        /// </summary>
        public bool Active
        {
            // True from a successful Listen until Stop. It reflects the reader reference, not the
            // listener's own state.
            get { return _reader != null; }
            set
            {
                if (value == true)
                {
                    // Setting true calls Listen, which restarts the listener even when it is
                    // already active.
                    this.Listen();
                }
                else
                {
                    this.Stop();
                }
            }
        }

        /// <summary>
        /// This method stops the server (stops listening)
        /// </summary>
        public virtual void Stop()
        {
            //Properly stop reader thread
            _reader = null;

            //Stop connection from listening
            if (_socket != null)
            {
                // Stopping the listener makes the blocked AcceptTcpClient in ReadMessage throw
                // SocketException, which ends the accept loop.
                _socket.Stop();
            }

            _socket = null;
        }

        /// <summary>
        /// Handles the message. This is a threaded method.
        /// </summary>
        protected void ReadMessage(object obj)
        {
            TcpListener server = (TcpListener)obj;
            try
            {
                // _reader is checked before each accept. After Stop, the pending accept fails and
                // the loop exits through the catch below.
                while (_reader == Thread.CurrentThread)
                {
                    // Each accepted client goes to a thread-pool work item, so the accept loop
                    // never waits for a request to finish.
                    System.Threading.ThreadPool.QueueUserWorkItem(
                        delegate(object threadContext)
                        {
                            ProcessRequest(threadContext as TcpClient);
                        }, server.AcceptTcpClient());
                }
            }
            catch (SocketException)
            {
                // Any SocketException, including the one caused by Stop, is logged as a normal
                // stop.
                this.Log("Stopped listening on " + this.LocalEP.ToString(), LogLevel.Normal);
            }
            catch (InvalidOperationException)
            {
                // Accepting on a listener that was already stopped also ends the loop.
                this.Log("Stopped listening on " + this.LocalEP.ToString(), LogLevel.Normal);
            }
        }

        /// <summary>
        /// Processes a request.
        /// </summary>
        /// <param name="tcpClient">TCP client of interest</param>
        protected virtual void ProcessRequest(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                return;
            }
            // Subclasses override this method to read from and answer the client instead of
            // raising the event.
            this.NotifyOnConnectionAvailable(tcpClient);
        }

        /// <summary>
        /// Validates the HTTPS remote certificate.
        /// <param name="sender">Object of interest.</param>
        /// <param name="certificate">X509 certificate.</param>
        /// <param name="chain">X509 certificate chain.</param>
        /// <param name="sslPolicyErrors">SSL policy error.</param>
        /// <returns>Is remote certificate valid?</returns>
        /// </summary>
        public virtual bool HandleSSLRemoteCertificateValidation(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Its signature matches RemoteCertificateValidationCallback, so it can be handed to an
            // SslStream. It defers to the event, or to the no-policy-errors rule when no handler
            // is attached.
            return this.NotifyOnSSLRemoteCertificateValidation(sender, certificate, chain, sslPolicyErrors);
        }
	}
}
