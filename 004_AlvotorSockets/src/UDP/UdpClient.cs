using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Alvotor.Logging;

namespace Alvotor.Sockets.UDP
{
    /// <summary>
    /// Describes the exception thrown when failing in joining a multicast group.
    /// </summary>
    public class MulticastJoinException : SocketException
    {
        private IPAddress _group;
        private IPAddress _address;


        /// <summary>
        /// Gets the multicast group address that couldn't be joined.
        /// </summary>
        public IPAddress Group
        {
            get { return _group; }
        }


        /// <summary>
        /// Gets the IP address of the interface (ie adapter) used when joining the multicast group.
        /// </summary>
        public IPAddress Address
        {
            get { return _address; }
        }


        /// <summary>
        /// Creates a new instance of the <see cref="MulticastJoinException" /> class.
        /// </summary>
        public MulticastJoinException()
            : base()
        {
        }


        /// <summary>
        /// Creates a new instance of the <see cref="MulticastJoinException" /> class.
        /// </summary>
        /// <param name="errorCode">Error number issued by the socket class.</param>
        /// <param name="group">IP address of the multicast group the failure is occuring in.</param>
        /// <param name="address">IP address of the interface in which the multicast group couldn't be joined.</param>
        public MulticastJoinException(int errorCode, IPAddress group = null, IPAddress address = null)
            : base(errorCode)
        {
            _group = group;
            _address = address;
        }
        
        
        /// <summary>
        /// Gets the error message.
        /// </summary>
        public override string Message
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("Unable to join multicast group (");
                if (Group != null)
                {
                    sb.Append(Group.ToString());
                }
                sb.Append(") on address (");
                if (Address != null)
                {
                    sb.Append(Address.ToString());
                }
                sb.Append("). ");
                sb.Append(base.Message);
                return sb.ToString();
            }
        }
    }
    
    
    /// <summary>
    /// Describes the message exchanged with the <see cref="UdpServer"/> class.
    /// </summary>
    public class UdpMessage
    {
        #region FIELDS
        private IPEndPoint _address;
        private byte[] _data;
        #endregion


        #region PROPERTIES
        /// <summary>
        /// IP endpoint of the datagram.
        /// </summary>
        public IPEndPoint Address
        {
            get { return _address; }
        }


        /// <summary>
        /// Datagram content.
        /// </summary>
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }


        /// <summary>
        /// Message in string format.
        /// Decodes Data using Ascii encoding.
        /// </summary>
        public string Message
        {
            get
            {
                if (_data != null)
                {
                    return Encoding.ASCII.GetString(_data, 0, _data.Length);
                }
                return "";
            }

            set
            {
                _data = Encoding.ASCII.GetBytes(value);
            }
        }
        #endregion


        #region CONSTRUCTORS
        /// <summary>
        /// Creates a new UDP datagram.
        /// </summary>
        /// <param name="address">IP address.</param>
        public UdpMessage(IPEndPoint address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            _address = address;
        }


        /// <summary>
        /// Creates a new UDP datagram.
        /// </summary>
        /// <param name="address">IP address.</param>
        /// <param name="data">Datagram data.</param>
        public UdpMessage(IPEndPoint address, byte[] data)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            _address = address;
            _data = data;
        }


        /// <summary>
        /// Creates a new UDP datagram.
        /// </summary>
        /// <param name="address">IP address.</param>
        /// <param name="message">Datagram message.</param>
        public UdpMessage(IPEndPoint address, string message)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            _address = address;
            Message = message;
        }
        #endregion


        /// <summary>
        /// Return UDP packet in readable format.
        /// </summary>
        /// <returns>UDP packet in readable format.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();

            if (_address == null)
            {
                sb.Append("<no address>");
            }
            else
            {
                sb.Append(_address.ToString());
            }

            sb.Append(" - ");

            if (_data == null)
            {
                sb.Append("<no data>");
            }
            else
            {
                sb.Append(Message);
            }

            return sb.ToString();
        }
    }


    /// <summary>
    /// Provides a simple implementation of a UDP server.
    /// </summary>
    public class UdpServer
    {
        #region DELEGATES
        /// <summary>
        /// Register this delegate to easily manage UDP packet reception.
        /// </summary>
        /// <param name="message">Message that has arrived.</param>
        public delegate void PacketReceivedDelegate(UdpMessage message);
        #endregion


        #region FIELDS
        private IPEndPoint _localEP = new IPEndPoint(IPAddress.Any, 0);
        private bool _reuseAddress;
        protected PacketReceivedDelegate _onPacketReceived;
        #endregion


        #region PROPERTIES
        /// <summary>
        /// Gets aor sets the local endpoint.
        /// </summary>
        public IPEndPoint LocalEP
        {
            get
            {
                return _localEP;
            }

            set
            {
                if (Active)
                {
                    throw(new Exception("Cannot set endpoint while active."));
                }

                _localEP = value;
            }
        }


        /// <summary>
        /// Gets or sets the server IP address.
        /// </summary>
        public IPAddress IPAddress
        {
            get { return _localEP.Address; }

            set
            {
                if (Active)
                {
                    throw (new Exception("Cannot set address while active."));
                }
                _localEP.Address = value;
            }
        }


        /// <summary>
        /// Gets or sets the server IP address in string format.
        /// </summary>
        public string Address
        {
            get { return _localEP.Address.ToString(); }

            set
            {
                if (Active)
                {
                    throw (new Exception("Cannot set address while active."));
                }
                _localEP.Address = IPAddress.Parse(value);
            }
        }


        /// <summary>
        /// Gets or sets the local port in which the internal UDP client will be looking for datagrams.
        /// </summary>
        public int Port
        {
            get { return _localEP.Port; }

            set
            {
                if (Active)
                {
                    throw (new Exception("Cannot set port while active."));
                }

                _localEP.Port = value;
            }
        }


        /// <summary>
        /// Gets or sets the whether the server share the address with other UDP clients/servers.
        /// </summary>
        public bool ReuseAddress
        {
            get { return _reuseAddress; }

            set
            {
                if (Active)
                {
                    throw (new Exception("Cannot set address reuse while active."));
                }

                _reuseAddress = value;
            }
        }
        #endregion


        #region LOGGING
        private LogMessageSource _logSource = new LogMessageSource("ElderaSocket", "UdpServer");
        public LogLevel _logFilter = LogLevel.Info;


        /// <summary>
        /// Defines the source name that will be used when reporting.
        /// </summary>
        public LogMessageSource LogSource
        {
            get { return _logSource; }
            set { _logSource = value; }
        }


        /// <summary>
        /// Defines the minimum <see cref="LogLevel"/> to report.
        /// </summary>
        public LogLevel LogFilter
        {
            get { return _logFilter; }
            set { _logFilter = value; }
        }


        /// <summary>
        /// Log a message.
        /// </summary>
        /// <param name="message">Message to be logged.</param>
        /// <param name="level">Message <see cref="LogLevel"/>.</param>
        protected void Log(string message, LogLevel level = LogLevel.Debug)
        {
            if (level < _logFilter)
            {
                return;
            }

            var lm = new LogMessage(_logSource, message, level, -1);
            Logger.GetInstance(-1).Log(lm);
        }
        #endregion


        #region INTERNALS
        protected object _eventLocker = new object();
        protected UdpClient _socket;
        protected Thread _reader;
        #endregion


        /// <summary>
        /// Occurs when a datagram has been received.
        /// </summary>
        public event PacketReceivedDelegate OnPacketReceived
        {
            add
            {
                lock (_eventLocker)
                {
                    _onPacketReceived += value;
                }
            }

            remove
            {
                lock (_eventLocker)
                {
                    if (value != null)
                    {
                        _onPacketReceived -= value;
                    }
                    else
                    {
                        _onPacketReceived = null;
                    }
                }
            }
        }


        /// <summary>
        /// Notifies any listener to the <see cref="OnPacketReceived"/> event.
        /// </summary>
        /// <param name="message">Datagram.</param>
        protected virtual void NotifyOnPacketReceived(UdpMessage message)
        {
            PacketReceivedDelegate tmp;
            lock (_eventLocker)
            {
                tmp = _onPacketReceived;
            }

            if (tmp != null)
            {
                tmp(message);
            }
        }


        /// <summary>
        /// Bind the ClientServerUdp to its LocalEP endpoint and start listening.
        /// </summary>
        public virtual void Listen()
        {
            Stop();

            // Make sure a local endpoint is defined
            if (LocalEP == null)
            {
                throw(new ArgumentNullException("LocalEP"));
            }

            if (LocalEP.Address == null)
            {
                throw(new ArgumentNullException("LocalEP.Address"));
            }

            try
            {
                _socket = new UdpClient();
                _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, ReuseAddress);
                _socket.Client.Bind(LocalEP);

                // This UDP server will use a background thread.
                _reader = new Thread(new ParameterizedThreadStart(ReadMessage));
                _reader.Name = "UDP Server (" + LocalEP.ToString() + ")";
                _reader.IsBackground = true;
                _reader.Start(_socket);

                Log("Listening on " + LocalEP.ToString());
            }
            catch (SocketException ex)
            {
                Log("Unable to listen on " + LocalEP.ToString() + " (" + ex.Message + ")", LogLevel.Error);
                Stop();
                throw ex;
            }
        }


        /// <summary>
        /// Gets or sets the state of the server.
        /// </summary>
        public bool Active
        {
            get
            {
                return !(_reader == null);
            }

            set
            {
                if (value)
                {
                    Listen();
                }
                else
                {
                    Stop();
                }
            }
        }


        /// <summary>
        /// Stops listening.
        /// </summary>
        public virtual void Stop()
        {
            _reader = null;

            if (_socket != null)
            {
                _socket.Close();
            }

            _socket = null;
        }


        /// <summary>
        /// Listens to UDP datagrams.
        /// </summary>
        /// <param name="obj">ip udp client.</param>
        protected void ReadMessage(object obj)
        {
            UdpClient server = (UdpClient)obj;

            try
            {
                // Stay in the loop while intitial server didn't resetted its isListening state.
                while(_reader == Thread.CurrentThread)
                {
                    var remoteEP = new IPEndPoint(IPAddress.Any, 0);
                    byte[] bytes = new byte[2048];
                    bytes = server.Receive(ref remoteEP);
                    ProcessMessage(new UdpMessage(remoteEP, bytes));
                }
            }
            catch (SocketException)
            {
                Log("Stopped listening on " + LocalEP.ToString());
            }
            catch (ObjectDisposedException)
            {
                Log("Stopped listening on " + LocalEP.ToString());
            }
        }


        /// <summary>
        /// Processes a received datagram.
        /// </summary>
        /// <param name="message">Datagram.</param>
        protected void ProcessMessage(UdpMessage message)
        {
            if (message != null)
            {
                NotifyOnPacketReceived(message);
            }
        }


        /// <summary>
        /// Sends a datagram.
        /// </summary>
        /// <param name="udpMessage">Message to send.</param>
        /// <returns>Number of bytes sent.</returns>
        public virtual int Send(UdpMessage udpMessage)
        {
            if (_socket == null)
            {
                return 0;
            }

            if (udpMessage == null)
            {
                throw new ArgumentNullException("udpMessage");
            }

            if (udpMessage.Data == null)
            {
                throw new ArgumentNullException("udpMessage.Data");
            }

            var target = udpMessage.Address;

            if (target == null)
            {
                throw new ArgumentNullException("udpMessage.Address");
            }

            if (target.Address == null)
            {
                throw new ArgumentNullException("udpMessage.Address.Address");
            }

            if (target.Address.ToString() == IPAddress.Broadcast.ToString())
            {
                _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            }
            else
            {
                // If no broadcast option is sent, an exception is raised if address is Broadcast address
                // Refer to : http://social.msdn.microsoft.com/forums/en-US/csharpgeneral/thread/788c9830-2545-416b-8d1d-833df53e3e66/.
                _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, false);
            }

            return _socket.Send(udpMessage.Data, udpMessage.Data.Length, target);
        }
    }



    /// <summary>
    /// Revised UDP server which will trigger notifications on provided dispatcher thread.
    /// </summary>
    public class UdpServerDispatched : UdpServer
    {
        protected override void NotifyOnPacketReceived(UdpMessage message)
        {
            PacketReceivedDelegate tmp;
            lock (_eventLocker)
            {
                tmp = _onPacketReceived;
            }

            if ((_dispatcher != null) && (tmp != null))
            {
                _dispatcher.BeginInvoke(tmp, DispatcherPriority.Normal, message);
            }
        }


        public UdpServerDispatched(Dispatcher dispatcher)
            : base()
        {
            _dispatcher = dispatcher;
            LogSource = new LogMessageSource("ElderaSockect", "UdpServerDispatched");
        }

        Dispatcher _dispatcher;
    }
}
