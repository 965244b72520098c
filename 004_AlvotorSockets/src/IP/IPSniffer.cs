using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Alvotor.Logging;

namespace Alvotor.Sockets.IP {
    /// <summary>
    /// Listens for IP packets at a local Network Interface port.
    /// </summary>
    public class IPSniffer {
        private IPAddress _localIP = IPAddress.None;

        private LogMessageSource _logSource = new LogMessageSource("ElderaSocket", "IPSniffer");
        public LogLevel _logFilter = LogLevel.Warning;

        /// <summary>
        /// Local IP address to bind to.
        /// </summary>
        public IPAddress IPAddress {
            get {
                return _localIP;
            }
            set {
                if(Active == true) {
                    throw new Exception("Cannot set address while active.");
                }
                if(System.Net.IPAddress.Any.Equals(value)) {
                    throw new ArgumentException(@"Cannot set address to ""Any"".");
                }
                _localIP = value;
            }
        }

        /// <summary>
        /// Local IP address (as string representation of IP) to bind to.
        /// </summary>
        public string Address {
            get {
                return IPAddress.ToString();
            }
            set {
                IPAddress = IPAddress.Parse(value);
            }
        }

        private bool _reuseAddress;

        /// <summary>
        /// Reuse the address? This only applies when multiple servers with different IPs bound to Port 0.
        /// </summary>
        /// <remarks>
        /// The default is False. If two servers use the same IP, the second connection will fail anyway. If reusing 
        /// the address is not valid then the first connection will stop working in favor of the second. If reusing 
        /// the address is valid and the other server is already receiving packets then there will be a "lose" of 
        /// packets for the server that successfully connected first. 
        /// </remarks>
        public bool ReuseAddress {
            get {
                return _reuseAddress;
            }
            set {
                if(Active == true) {
                    throw new Exception("Cannot set address reuse while active.");
                }
                _reuseAddress = value;
            }
        }

        public LogMessageSource LogSource {
            set {
                _logSource = value;
            }
            get {
                return _logSource;
            }
        }

        public LogLevel LogFilter {
            set {
                _logFilter = value;
            }
            get {
                return _logFilter;
            }
        }

        protected void Log(string message, LogLevel level = LogLevel.Information) {
            if(level < _logFilter) {
                return;
            }

            Logger.GetInstance().Log(new LogMessage(_logSource, message, level));
        }

        protected Socket _socket;

        /// <summary>
        /// Listen on the current <see cref="IPAddress"/> for IP packets.
        /// </summary>
        public virtual void Listen() {
            // Shutdown first
            Stop(); 

            if(IPAddress == null) {
                throw new ArgumentNullException("IPAddress");
            }
            else if(System.Net.IPAddress.None.Equals(IPAddress)) {
                throw new ArgumentException(@"IP Address cannot ne ""None""");
            }
            else if(System.Net.IPAddress.Any.Equals(IPAddress)) {
                throw new ArgumentException(@"IP Address cannot ne ""Any""");
            }
            
            try {
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.IP);
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, ReuseAddress);
                _socket.Bind(new IPEndPoint(IPAddress, 0));

                // Make the local network interface accept incoming IP datagrams... (accept connection?)
                // Only works for Windows Sockets 2 (WSAIoctl).
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AcceptConnection, true);
                
                // Make the local network intercace listen to incoming packets...
                // Only works for Windows Sockets 2 (WSAIoctl).
                byte[] inValue = { 1, 0, 0, 0 };    // Receive All (from Microsoft documentation).  
                byte[] outValue = { 0, 0, 0, 0 };   // WSAIoctl requires this one too?
                _socket.IOControl(IOControlCode.ReceiveAll, inValue, outValue);

                // Receive all datagrams in separate thread, to avoid blocking main UI
                _reader = new Thread(new ParameterizedThreadStart(ReadMessage));
                _reader.Name = @"IP Sniffer (" + IPAddress.ToString() + ")";
                _reader.IsBackground = true;    // Mark thread as background, so exit of main application will end thread.
                _reader.Start(_socket);

                Log("Listening on " + IPAddress.ToString());
            }
            catch(SocketException ex) {
                Log("Unable to listen on " + IPAddress.ToString() + " (" + ex.Message + ")", LogLevel.Error);
                if(_socket != null) {
                    _socket.Close();
                }
                _socket = null;
                throw ex;
            }
        }

        public bool Active {
            get {
                return (_reader != null);
            }
            set {
                if(value == true) {
                    Listen();
                }
                else {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Close the current socket and enter the stopped state. No more packets will be received. 
        /// </summary>
        public virtual void Stop() {
            _reader = null;
            if(_socket != null) {
                _socket.Close();
            }
            _socket = null;

            Log("Stopped listening on " + IPAddress);
        }

        protected Thread _reader;

        /// <summary>
        /// Reads the packets and puts it into the buffer. 
        /// </summary> 
        protected void ReadMessage(object obj) {
            Socket capturingSocket = (Socket)obj;

            try {
                while(_reader == Thread.CurrentThread) {
                    byte[] payload = new byte[10240];    // Don't use MTU size to determine buffer size. Just use "Max" theoretical size?
                    // Use blocking call on a separate thread...
                    capturingSocket.Receive(payload, 0, payload.Length, SocketFlags.None);
                    Console.WriteLine("Received packet");
                }
            }
            catch(ObjectDisposedException) {
                // Socket was closed by Stop.
            }
            catch(SocketException) {
                Log("Stopped listening on " + IPAddress.ToString());
            }
        }

        /// <summary>
        /// Do something with the message.
        /// </summary>
        /// <param name="message">Raw IP message</param>
        protected void ProcessMessage(byte[] message) {
        }

        /// <summary>
        /// Simple demo. 
        /// </summary>
        public static void demo() {
            byte[] byteBuffer = new byte[2 * 1024 * 1024];
            Socket capturingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.IP);
            capturingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            capturingSocket.Bind(new IPEndPoint(IPAddress.Parse("192.168.1.3"), 0));
            capturingSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AcceptConnection, true);
            byte[] inValue = { 1, 0, 0, 0 };
            byte[] outValue = { 0, 0, 0, 0 };
            capturingSocket.IOControl(IOControlCode.ReceiveAll, inValue, outValue);
            while(true) {
                capturingSocket.Receive(byteBuffer, 0, byteBuffer.Length, SocketFlags.None);
                Console.WriteLine("Received data!");
            }
        }
    }
}
